using System;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents a class that handles byte (byte) buffer.
	/// </summary>
	internal sealed class ByteBuffer
	{
		private const int MinimumCapacity = 32;
		private byte[] buffer;
		private int size;

		/// <summary>
		/// Represents a class that handles byte (byte) buffer.
		/// </summary>
		internal ByteBuffer()
		{
			this.buffer = null;
			this.size = 0;
		}

		/// <summary>
		/// Represents a class that handles byte (byte) buffer.
		/// </summary>
		internal ByteBuffer(int size)
		{
			this.buffer = new byte[size];
			this.size = size;
		}

		/// <summary>
		/// Represents a class that handles byte (byte) buffer.
		/// </summary>
		internal ByteBuffer(byte[] buffer)
		{
			// Wraps the given array without copying, so size equals its full length.
			this.buffer = buffer;
			this.size = this.buffer.Length;
		}

		/// <summary>
		/// Get a byte at selected location. Value is from [0, 255].
		/// </summary>
		internal int GetByte(int index)
		{
			// The mask yields 0..255 regardless of the byte's sign.
			return this.buffer[index] & 0xFF;
		}

		internal void SetByte(int index, int value)
		{
			this.buffer[index] = (byte)value;
		}

		internal int GetSize()
		{
			return this.size;
		}

		internal bool IsEmpty()
		{
			return this.size == 0;
		}

		internal void Append(int value)
		{
			// Grows when empty or full to max(32, 2 * size), so 40 becomes 80. EnsureCapacity keeps a
			// buffer that is already large enough.
			if (this.size == 0 || this.size >= this.buffer.Length)
			{
				var newCapacity = Math.Max(ByteBuffer.MinimumCapacity, size << 1);
				this.EnsureCapacity(newCapacity);
			}
			this.buffer[size] = (byte)value;
			size++;
		}

		// ensures that the buffer is large enough
		internal void EnsureCapacity(int capacity)
		{	
			// buffer is null or small trying to create a new bigger array
			if (this.buffer == null || this.buffer.Length < capacity)
			{
				// The buffer never shrinks, and old contents are copied over.
				var tmp = new byte[capacity];
				if (this.buffer != null)
				{ // use old data
					Array.Copy(this.buffer, 0, tmp, 0, this.buffer.Length);
				}
				this.buffer = tmp;
			}
		}

		internal void CopyFrom(byte[] source, int offset, int count)
		{
			// Replaces the buffer with a copy of count bytes from source at offset; prior contents
			// are dropped.
			this.buffer = new byte[count];
			this.size = count;
			for (int i = 0; i < count; i++)
			{
				this.buffer[i] = source[offset + i];
			}
		}
	}
}
