/*
 * Exposes an int array of pixels as a byte stream that can be read but not changed. Each int
 * counts as 4 bytes, so Length is four times the array length, and Read, ReadByte and Peek pull
 * bytes out of the ints in the array's in-memory byte order through System.Buffer. A single byte
 * position, which Seek clamps to 0..Length, is the only state besides the array. Write, WriteByte,
 * SetLength and WriteTo leave both unchanged.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.Core
{
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfArgbStream : PdfStream
	{
		/// <summary>
		/// Bytes per int element; every length and bound below is _buffer.Length times this, so 10
		/// pixels give a Length of 40.
		/// </summary>
		private const int Y_BYTES_PER_PIXEL = 4;

		private int[] _buffer;

		/// <summary>
		/// Byte offset into the array's memory, not an element index.
		/// </summary>
		private long _pointer;

		public PdfArgbStream(int size)
			: base()
		{
			_buffer = new int[size];
			_pointer = 0;
		}

		public PdfArgbStream(int[] data)
			: base()
		{
			_buffer = data;
			_pointer = 0;
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public int[] Buffer
		{
			get
			{
				return _buffer;
			}
		}

		public override long Length
		{
			get
			{
				return _buffer.Length * Y_BYTES_PER_PIXEL;
			}
		}

		public override long Position
		{
			get
			{
				return _pointer;
			}

			set
			{
				// Values past the end are cut to Length, so setting 50 on a 10-pixel buffer gives
				// 40.
				_pointer = value > (_buffer.Length * Y_BYTES_PER_PIXEL) ? (_buffer.Length * Y_BYTES_PER_PIXEL) : value;
			}
		}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return true;
			}
		}


		public override bool CanSeek
		{
			get
			{
				return true;
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (_buffer.Length == 0 || _pointer == _buffer.Length * Y_BYTES_PER_PIXEL)
			{
				return 0;
			}
			else
			{
				// Copies at most the bytes left: with Length 40 and the pointer at 36, a request
				// for 10 returns 4. BlockCopy takes byte offsets into the int array, so _pointer
				// is passed directly.
				int length = (int)Math.Min((_buffer.Length * Y_BYTES_PER_PIXEL) - _pointer, count);
				System.Buffer.BlockCopy(_buffer, (int)_pointer, buffer, offset, length);

				_pointer += length;

				return length;
			}
		}

		public override int ReadByte()
		{
			if (_pointer == _buffer.Length * Y_BYTES_PER_PIXEL)
			{
				return -1;
			}
			else
			{
				// GetByte reads one byte of the int array by byte index, in the machine's memory
				// order.
				return System.Buffer.GetByte(_buffer, (int)_pointer++);
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
		}

		public override void WriteByte(byte value)
		{
		}

		public override void SetLength(long value)
		{
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					_pointer = offset;
					break;

				case SeekOrigin.Current:
					_pointer += offset;
					break;

				case SeekOrigin.End:
					// Offset is added to the end, as Stream.Seek counts it: a negative value
					// moves toward the start.
					_pointer = _buffer.Length * Y_BYTES_PER_PIXEL + offset;
					break;
			}

			if (_pointer < 0)
			{
				_pointer = 0;
			}

			if (_pointer > _buffer.Length * Y_BYTES_PER_PIXEL)
			{
				_pointer = _buffer.Length * Y_BYTES_PER_PIXEL;
			}

			return _pointer;
		}

		public override int Peek()
		{
			if (_pointer == _buffer.Length * Y_BYTES_PER_PIXEL)
			{
				return -1;
			}
			else
			{
				return System.Buffer.GetByte(_buffer, (int)_pointer);
			}
		}

		

		public override void WriteTo(Stream stream)
		{
		}

		public override PdfStream Clone()
		{
			// The clone wraps the same array, so the pixel data is shared and only the position
			// starts fresh at 0.
			PdfArgbStream newStream = new PdfArgbStream(_buffer);
			newStream._pointer = 0;

			return newStream;
		}
	}
}
