/*
 * Keeps a growable in-memory byte stream as a list of fixed 1024-byte blocks, so writing past the
 * end appends zero-filled blocks instead of copying one large array. A byte position maps to a
 * block by dividing by the block size and to an offset inside it by the remainder. _length counts
 * the bytes that hold data and can be less than the block capacity. Read, Seek and Peek stop at
 * _length while Write and WriteByte push it forward, and WriteTo, ToArray and CopyToArray walk the
 * blocks in order up to _length.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.Core
{
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfBlockStream : PdfStream
	{
		internal const int BLOCK_SIZE = 1024;

		/// <summary>
		/// Starts with one empty block; capacity is _data.Count * BLOCK_SIZE, which can exceed
		/// _length.
		/// </summary>
		private List<byte[]> _data;

		private long _length;

		private long _pointer;

		public PdfBlockStream() :
			base()
		{
			_data = new List<byte[]>();
			_data.Add(new byte[BLOCK_SIZE]);
			_pointer = 0;
			_length = 0;
		}

		internal List<byte[]> Blocks
		{
			get
			{
				return _data;
			}
		}

		public override long Length
		{
			get
			{
				return _length;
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
				// While the stream is empty the setter is ignored and the position stays 0;
				// otherwise values beyond _length are cut to _length.
				if (_length > 0)
				{
					_pointer = value > _length ? _length : value;
				}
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
			if (_length == 0 || _pointer == _length)
			{
				return 0;
			}

			// Example: pointer 2050 gives block 2 and offset 2 (2050 - 2048).
			int blockIndex = (int)(_pointer / BLOCK_SIZE);
			int index = (int)(_pointer - (blockIndex * BLOCK_SIZE));

			int length = (int)Math.Min(_length - _pointer, count);

			// The whole range fits in the current block. Otherwise the first copy takes the
			// block's tail and the loop copies from the following blocks, so offset 1000 with
			// length 100 copies 24 bytes, then 76 from the next block.
			if (length <= (BLOCK_SIZE - index))
			{
				Array.Copy(_data[blockIndex], index, buffer, offset, length);
			}
			else
			{
				Array.Copy(_data[blockIndex], index, buffer, offset, BLOCK_SIZE - index);

				offset = offset + (BLOCK_SIZE - index);
				blockIndex = blockIndex + 1;

				int counter = length - (BLOCK_SIZE - index);

				while (counter > 0)
				{
					int tmp = Math.Min(counter, BLOCK_SIZE);
					Array.Copy(_data[blockIndex], 0, buffer, offset, tmp);
					offset += tmp;
					blockIndex += 1;
					counter -= tmp;
				}
			}

			_pointer += length;
			return length;
		}

		public override int ReadByte()
		{
			if (_pointer == _length)
			{
				return -1;
			}

			int blockIndex = (int)(_pointer / BLOCK_SIZE);
			int index = (int)(_pointer - (blockIndex * BLOCK_SIZE));

			_pointer++;

			return _data[blockIndex][index];
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (count <= 0)
			{
				return;
			}

			// Grows capacity before copying by the bytes needed beyond it, rounded up to whole
			// blocks: with 1 block, pointer 1000 and count 100, the 76 extra bytes need 1 new
			// block.
			if ((_pointer + count) > (_data.Count * BLOCK_SIZE))
			{
				long additionalBytes = (_pointer + count - (_data.Count * BLOCK_SIZE));
				long additionalBlocks = (additionalBytes + BLOCK_SIZE - 1) / BLOCK_SIZE;

				for (int i = 0; i < additionalBlocks; i++)
				{
					_data.Add(new byte[BLOCK_SIZE]);
				}
			}

			int blockIndex = (int)(_pointer / BLOCK_SIZE);
			int index = (int)(_pointer - (blockIndex * BLOCK_SIZE));

			if (count <= (BLOCK_SIZE - index))
			{
				Array.Copy(buffer, offset, _data[blockIndex], index, count);
			}
			else
			{
				Array.Copy(buffer, offset, _data[blockIndex], index, (BLOCK_SIZE - index));

				offset = offset + (BLOCK_SIZE - index);
				blockIndex = blockIndex + 1;

				int counter = count - (BLOCK_SIZE - index);

				while (counter > 0)
				{
					int tmp = Math.Min(counter, BLOCK_SIZE);
					Array.Copy(buffer, offset, _data[blockIndex], 0, tmp);
					offset += tmp;
					blockIndex += 1;
					counter -= tmp;
				}
			}

			_pointer += count;

			// Overwriting inside existing data keeps the length; only writing past it extends
			// _length.
			if (_pointer > _length)
			{
				_length = _pointer;
			}
		}

		public override void WriteByte(byte value)
		{
			// A pointer exactly at capacity means every block is full, so a new block is added
			// with the byte at index 0.
			if (_pointer == (_data.Count * BLOCK_SIZE))
			{
				byte[] block = new byte[BLOCK_SIZE];
				block[0] = value;
				_data.Add(block);
			}
			else
			{
				int blockIndex = (int)(_pointer / BLOCK_SIZE);
				int index = (int)(_pointer - (blockIndex * BLOCK_SIZE));
				this._data[blockIndex][index] = value;
			}

			_pointer++;

			if (_pointer > _length)
			{
				_length = _pointer;
			}
		}

		public override void SetLength(long value)
		{
			// Rounds up to whole blocks: 1025 bytes need 2 blocks and 0 bytes need none, so extra
			// blocks are removed and missing ones are added as zeroed arrays.
			long totalBlocks = (value + BLOCK_SIZE - 1) / BLOCK_SIZE;

			if (totalBlocks >= _data.Count)
			{
				totalBlocks = totalBlocks - _data.Count;

				for (int i = 0; i < totalBlocks; i++)
				{
					_data.Add(new byte[BLOCK_SIZE]);
				}
			}
			else
			{
				for (int i = _data.Count - 1; i >= totalBlocks; i--)
				{
					_data.RemoveAt(i);
				}
			}

			_length = value;

			if (_pointer > _length)
			{
				_pointer = _length;
			}
		}

		/// <summary>
		/// With truncate false only the logical length and the pointer change and the block list is
		/// left as it is; with true this is SetLength(value).
		/// </summary>
		public void SetLength(long value, bool truncate)
		{
			if (truncate)
			{
				SetLength(value);
			}
			else
			{
				_length = value;

				if (_pointer > _length)
				{
					_pointer = _length;
				}
			}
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
					// Offset is added to Length, as Stream.Seek counts it.
					_pointer = _length + offset;
					break;
			}

			if (_pointer < 0)
			{
				_pointer = 0;
			}

			if (_pointer > _length)
			{
				_pointer = _length;
			}

			return _pointer;
		}

		public override int Peek()
		{
			if (_pointer == _length)
			{
				return -1;
			}

			int blockIndex = (int)(_pointer / BLOCK_SIZE);
			int index = (int)(_pointer - (blockIndex * BLOCK_SIZE));
			return this._data[blockIndex][index];
		}

		public override void WriteTo(Stream stream)
		{
			int blockIndex = 0;
			long length = _length;

			while (length > 0)
			{
				int count = (int)Math.Min(length, BLOCK_SIZE);
				stream.Write(_data[blockIndex], 0, count);
				blockIndex++;
				length -= count;
			}
		}

		public override PdfStream Clone()
		{
			PdfBlockStream newStream = new PdfBlockStream();
			// The clone shares the block list, so a write through either stream reaches the same
			// bytes; only the position is separate.
			newStream._data = _data;
			newStream._length = _length;
			newStream._pointer = 0;

			return newStream;
		}

		internal byte[] ToArray()
		{
			// Copies exactly _length bytes block by block; the last block gives only its used
			// part.
			byte[] data = new byte[_length];
			int offset = 0;
			int blockIndex = 0;
			long length = _length;

			while (length > 0)
			{
				int count = (int)Math.Min(length, BLOCK_SIZE);
				Array.Copy(_data[blockIndex], 0, data, offset, count);
				offset += count;
				length -= count;
				blockIndex++;
			}

			return data;
		}

		/// <summary>
		/// Copies min(Length, buffer.Length) bytes to the start of buffer.
		/// </summary>
		internal void CopyToArray(byte[] buffer)
		{
			int offset = 0;
			int blockIndex = 0;
			long length = Math.Min(_length, buffer.Length);

			while (length > 0)
			{
				int count = (int)Math.Min(length, BLOCK_SIZE);
				Array.Copy(_data[blockIndex], 0, buffer, offset, count);
				offset += count;
				length -= count;
				blockIndex++;
			}
		}

		internal int ReadLine(byte[] buffer)
		{
			int counter = 0;

			// Reads up to and including a line end, which is LF alone, CR alone, or CR followed by
			// LF, and then takes the LF too. Returns the count of bytes stored, which is 0 only at
			// end of stream. The buffer must be big enough for the whole line with its end bytes.
			for (int i = ReadByte(); i != -1; i = ReadByte())
			{
				buffer[counter++] = (byte)i;

				if (i == 0x0D) // Carriage return
				{
					i = Peek();

					if (i == 0x0A) // Line feed
					{
						i = ReadByte();
						buffer[counter++] = (byte)i;
					}

					// After a CR, i is set to LF so the check below ends the line whether or not
					// an LF followed.
					i = 0x0A;
				}

				if (i == 0x0A) // Line feed
				{
					break;
				}
			}

			return counter;
		}
	}
}
