using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents a class that processes and stores bits.
	/// </summary>
	internal sealed class PackedBitArray
	{
		/// <summary>
		/// Bit i lives in word i &gt;&gt; 5 at position i &amp; 31. size is the bit count,
		/// not the word count.
		/// </summary>
		internal int[] bits;
		internal int size;

		/// <summary>
		/// Represents a class that processes and stores bits.
		/// </summary>
		internal PackedBitArray(int size)
		{
			// Sizes below 1 throw; a size of 1 is accepted.
			if (size < 1)
			{
				throw new ArgumentException("Array size must be greater than 1.");
			}
			this.size = size;
			this.bits = PackedBitArray.MakeArray(size);
		}

		internal int GetSize()
		{
			return this.size;
		}

		internal bool Get(int index)
		{
			return ((this.bits[index >> 5] & (1 << (index & 0x1F))) != 0);
		}

		internal void Set(int index)
		{
			this.bits[index >> 5] |= (1 << (index & 0x1F));
		}

		internal void Flip(int index)
		{
			this.bits[index >> 5] ^= (1 << (index & 0x1F));
		}

		internal void SetWord(int index, int value)
		{
			// Overwrites the whole 32-bit word that holds index, not a single bit.
			this.bits[index >> 5] = value;
		}

		internal void Clear()
		{
			int size = this.bits.Length;
			for (int i = 0; i < size; i++)
			{
				this.bits[i] = 0;
			}
		}

		/// <summary>
		/// Tests whether every bit in [start, end) equals value. An empty range returns true, and
		/// end &lt; start throws.
		/// </summary>
		internal bool IsRange(int start, int end, bool value)
		{
			if (end < start)
			{
				throw new ArgumentException();
			}
			if (end == start)
			{
				return true;
			}
			end--; // last bit to get

			// For example, start 30 and end 34 check bits 30-31 of word 0 and bits 0-1 of word 1.
			int firstInt = start >> 5;
			int lastInt = end >> 5;
			for (int i = firstInt; i <= lastInt; i++)
			{
				int firstBit = i > firstInt ? 0 : start & 0x1F;
				int lastBit = i < lastInt ? 31 : end & 0x1F;
				int mask;
				if (firstBit == 0 && lastBit == 31)
				{
					mask = -1;
				}
				else
				{
					mask = 0;
					for (int j = firstBit; j <= lastBit; j++)
					{
						mask |= 1 << j;
					}
				}

				// Return false if we're looking for 1s and the masked bits[i] isn't all 1s (result is not 0) or we're looking for 0s and the masked bits[i] isn't all 0s (result is not mask).
				if ((this.bits[i] & mask) != (value ? mask : 0))
				{
					return false;
				}
			}
			return true;
		}

		internal int[] GetBits()
		{
			return this.bits;
		}

		/// <summary>
		/// Reverses the order of the first size bits into a new array. Unused high bits of
		/// the last word end up 0.
		/// </summary>
		internal void Reverse()
		{
			var newBits = new int[this.bits.Length];
			int size = this.size;
			for (int i = 0; i < size; i++)
			{
				if (Get(size - i - 1))
				{
					newBits[i >> 5] |= 1 << (i & 0x1F);
				}
			}
			this.bits = newBits;
		}

		private static int[] MakeArray(int size)
		{
			int arraySize = size >> 5;
			// Rounds up, so 33 bits need 2 ints.
			if ((size & 0x1F) != 0)
			{
				arraySize++;
			}
			return new int[arraySize];
		}

		/// <summary>
		/// Builds a string representation of this object.
		/// </summary>
		public string ToBitString()
		{
			var result = new StringBuilder(this.size);
			for (int i = 0; i < this.size; i++)
			{
				// A space precedes each group of 8 bits, so the string starts with a space.
				if ((i & 0x07) == 0)
				{
					result.Append(' ');
				}
				result.Append(Get(i) ? 'X' : '.');
			}
			return result.ToString();
		}
	}
}
