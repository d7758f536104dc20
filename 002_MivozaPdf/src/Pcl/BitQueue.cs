using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents a class that handles byte queue.
	/// </summary>
	internal sealed class BitQueue
	{
		private const int DefaultSize = 32;
		private int bitCount; // number of bits actually added to array carefully maintained.
		/// <summary>
		/// Bits are stored most significant first: bit i is in byte i &gt;&gt; 3 at shift 7 - (i
		/// &amp; 7).
		/// </summary>
		private byte[] bytes; // last byte may be less then eight bit.

		/// <summary>
		/// Represents a class that handles byte queue.
		/// </summary>
		internal BitQueue()
		{
			this.bitCount = 0;
			this.bytes = new byte[BitQueue.DefaultSize];
		}

		/// <summary>
		/// Gets a module (bit) at selected position.
		/// </summary>
		/// <returns>0 or 1.</returns>
		internal int GetBit(int index)
		{
			if (index < 0 || index >= this.bitCount)
			{
				throw new IndexOutOfRangeException("index");
			}
			int value = this.bytes[index >> 3] & 0xFF;
			return (value >> (7 - (index & 0x7))) & 0x1;
		}

		/// <summary>
		/// Gets a size the queue.
		/// </summary>
		/// <returns>Bits in the queue.</returns>
		internal int GetSize()
		{
			return this.bitCount;
		}

		internal int GetSizeInBytes()
		{
			// Rounds up, so 9 bits occupy 2 bytes.
			return (this.bitCount + 7) >> 3;
		}

		/// <summary>
		/// Adds a bit.
		/// </summary>
		internal void AddBit(int bit)
		{
			if (bit != 0 && bit != 1)
			{
				throw new ArgumentOutOfRangeException("bit");
			}
			// At a byte boundary AddByte appends a zero byte, growing the array if needed,
			// and adds 8. The count is pulled back before the write so it advances by exactly one.
			int bitOffset = this.bitCount & 0x07; // last byte offset if 0 - may need extra byte
			if (bitOffset == 0)
			{
				this.AddByte(0);
				this.bitCount -= 8;
			}
			this.bytes[this.bitCount >> 3] |= (byte)(bit << (7 - bitOffset));
			this.bitCount++;
		}

		/// <summary>
		/// Adds a number of bits with selected value.
		/// </summary>
		internal void AddBits(int value, int numberOfBits)
		{
			// Accepts 0..32 bits, taken from the top of the requested width down. For example,
			// value 0x1A5 with 9 bits on a byte boundary writes byte 0xD2 whole, then the single
			// bit 1.
			if (numberOfBits < 0 || numberOfBits > BitQueue.DefaultSize)
			{
				throw new ArgumentOutOfRangeException("numberOfBits");
			}
			int startIndex = numberOfBits;
			while (startIndex > 0)
			{
				if ((this.bitCount & 0x07) == 0 && startIndex >= 8)
				{
					int nextByte = (value >> (startIndex - 8)) & 0xFF;
					AddByte(nextByte);
					startIndex -= 8;
				}
				else
				{
					int nextBit = (value >> (startIndex - 1)) & 0x01;
					AddBit(nextBit);
					startIndex--;
				}
			}
		}

		/// <summary>
		/// Adds queue to the queue.
		/// </summary>
		internal void AddQueue(BitQueue other)
		{
			int queueSize = other.GetSize();
			for (int i = 0; i < queueSize; i++)
			{
				this.AddBit(other.GetBit(i));
			}
		}

		/// <summary>
		/// Combines the queue with another queue by XOR.
		/// </summary>
		internal void Xor(BitQueue other)
		{			
			// Covers this queue's used bytes; other must have at least that many bytes in its
			// array.
			int arraySize = (this.bitCount + 7) >> 3;
			for (int i = 0; i < arraySize; i++)
			{
				bytes[i] ^= other.bytes[i];
			}
		}

		/// <summary>
		/// Converts the queue to string representation.
		/// </summary>
		public string ToBitString()
		{
			var result = new StringBuilder(this.bitCount);

			for (int i = 0; i < this.bitCount; i++)
			{
				if (GetBit(i) == 0)
				{
					result.Append('0');
				}
				else if (GetBit(i) == 1)
				{
					result.Append('1');
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Gets a native stored array.
		/// </summary>
		/// <returns>Array of bytes stored by queue.</returns>
		internal byte[] GetArray()
		{
			// This is the internal array, not a copy. Its length is the capacity, so GetSizeInBytes
			// gives the used byte count.
			return this.bytes;
		}

		private void AddByte(int value)
		{
			if (this.bitCount >> 3 == this.bytes.Length)
			{
				// Doubles the capacity, for example 32 to 64, keeping existing bytes.
				byte[] newArray = new byte[this.bytes.Length << 1];
				Array.Copy(this.bytes, 0, newArray, 0, this.bytes.Length);
				this.bytes = newArray;
			}
			this.bytes[this.bitCount >> 3] = (byte)value;
			this.bitCount += 8;
		}
	}
}
