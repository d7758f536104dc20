using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Bit reader that continues from a queued follow-on stream once the current one runs out.
	/// </summary>
	internal class ChainedBitStreamReader : BitStreamReader
	{
		private Stream m_backStream;

		/// <summary>
		/// These hide the base class fields, so the bit state here is separate from the base
		/// reader's.
		/// </summary>
		private int m_bitsAvailable;

		private int m_buffer;

		internal ChainedBitStreamReader()
			: base()
		{
		}

		public ChainedBitStreamReader(Stream stream)
			: base(stream)
		{
		}

		/// <summary>
		/// The first stream given becomes current. Later ones are queued as the follow-on,
		/// replacing any stream queued before.
		/// </summary>
		internal override void SetStream(Stream source)
		{
			if (stream == null)
			{
				stream = source;
				m_backStream = null;
			}
			else
			{
				m_backStream = source;
			}
		}

		public override int ReadBits(int bitCount)
		{
			int readValue;

			if (bitCount <= m_bitsAvailable) // we can read bits to value from currently available bits
			{
				// read bits to value
				m_bitsAvailable -= bitCount; // number of bits unread from current buffer
				readValue = (m_buffer >> m_bitsAvailable) & ((1 << bitCount) - 1);
			}
			else
			{
				long remainingData = (stream.Length - stream.Position) * 8 + m_bitsAvailable; // number of bits unread from current stream

				// Returns -1 without consuming anything when the current stream can't cover the
				// request and nothing is queued.
				if (bitCount > remainingData && m_backStream == null)
				{
					readValue = -1;
				}
				else
				{
					// read bits to value
					readValue = m_buffer & ((1 << m_bitsAvailable) - 1); // read remainig bits
					bitCount -= m_bitsAvailable; // remaning bits to read
					m_bitsAvailable = 0; // current buffer has no bits left

					// read remaning bits
					for (; bitCount > 8; bitCount -= 8)
					{
						int byteValue = stream.ReadByte();

						if (byteValue == -1) // end of current stream
						{
							// switch to next stream
							stream = m_backStream;
							m_backStream = null;
							byteValue = stream.ReadByte();
						}

						readValue = (readValue << 8) | ((byte)byteValue);
					}

					if (bitCount > 0) // remaning bits in last byte
					{
						m_buffer = stream.ReadByte();

						if (m_buffer == -1) // end ot current stream
						{
							// switch to next stream
							stream = m_backStream;
							m_backStream = null;
							m_buffer = stream.ReadByte();
						}

						m_bitsAvailable = 8 - bitCount; // number of bits unread from current buffer
						readValue = readValue << bitCount | m_buffer >> m_bitsAvailable; // concatenate
					}
				}
			}

			return readValue;
		}
	}
}
