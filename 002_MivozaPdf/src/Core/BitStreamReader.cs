using System.IO;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Represents a type of object that allows reading individual bits from <see cref="Stream"/>.
	/// </summary>
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	public class BitStreamReader
	{
		protected Stream stream;

		private int m_bitsAvailable;

		private int m_buffer;

		internal BitStreamReader()
		{
		}

		public BitStreamReader(Stream stream)
		{
			this.stream = stream;
		}

		internal long BitsLeft
		{
			get
			{
				// Unread bits: the bytes left in the stream times 8, plus the bits still buffered.
				return (stream.Length - stream.Position) * 8 + m_bitsAvailable;
			}
		}

		public bool NoMoreData
		{
			get
			{
				// Judged from the buffered byte only. -1 there means the last fetch hit the end of
				// the stream.
				return m_bitsAvailable == 0 || m_buffer == -1;
			}
		}

		public bool MoreData
		{
			get
			{
				return m_bitsAvailable != 0 && m_buffer != -1;
			}
		}

		internal virtual void SetStream(Stream source)
		{
			stream = source;
		}

		/// <summary>
		/// Bits come out most significant first. A request may span the buffered byte, whole bytes
		/// and part of one more byte. For example, with 3 buffered bits 101, ReadBits(5) returns
		/// 101 followed by the top 2 bits of the next byte.
		/// </summary>
		public virtual int ReadBits(int bitCount)
		{
			int resultValue;

			if (bitCount <= m_bitsAvailable) // we can read bits to value from currently available bits
			{
				// read bits to value
				m_bitsAvailable -= bitCount; // number of bits unread from current buffer
				resultValue = (m_buffer >> m_bitsAvailable) & ((1 << bitCount) - 1);
			}
			else // not enought bits remains in current buffer
			{
				// read bits to value
				resultValue = m_buffer & ((1 << m_bitsAvailable) - 1); // read remaining bits
				bitCount -= m_bitsAvailable;
				m_bitsAvailable = 0;

				// read remaning bits
				for (; bitCount > 8; bitCount -= 8)
				{
					// Only runs while more than 8 bits remain. Exactly 8 go through the
					// partial-byte path below, so a byte stays buffered.
					resultValue = (resultValue << 8) | ((byte)stream.ReadByte());
				}

				if (bitCount > 0) // remaning bits in last byte
				{
					m_buffer = stream.ReadByte();
					// The low bits of this byte stay buffered for the next call.
					m_bitsAvailable = 8 - bitCount; // number of bits unread from current buffer
					resultValue = (resultValue << bitCount) | (m_buffer >> m_bitsAvailable);
				}
			}

			return resultValue;
		}
	}
}
