/*
 * Puts a 64 KB read cache in front of another stream. _cacheBoundary is the offset in the inner
 * stream where the cache begins, _cachePointer is the offset inside the cache, and _cacheCount is
 * how many bytes the last fill got, so Position is boundary plus pointer. Reads are served from
 * the cache and refill it from the inner stream when it runs out. Setting Position inside the
 * cached span only moves the pointer, while other targets move the inner stream and refill. Write,
 * SetLength and Flush go straight to the inner stream and leave the cache as it is.
 */
using System;
using System.IO;


using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfCachedStream : PdfStream
	{
		private Stream _stream;

		private byte[] _cache;

		private int _cacheCount;

		private int _cachePointer;

		private long _cacheBoundary;

		internal PdfCachedStream(Stream stream)
		{
			_stream = stream;
			_cachePointer = 0;
			// The cache starts at the inner stream's current position, not at 0, so construction
			// reads the first block from there.
			_cacheBoundary = stream.Position;
			_cache = new byte[65536];
			_cacheCount = stream.Read(_cache, 0, _cache.Length);
		}

		public override long Length
		{
			get
			{
				return _stream.Length;
			}
		}

		public override long Position
		{
			get
			{
				return _cacheBoundary + _cachePointer;
			}

			set
			{
				// Example: with boundary 1000 and count 65536, setting 5000 only moves the pointer
				// to 4000, while setting 900 or 70000 moves the inner stream and reloads the
				// cache.
				if (value != Position)
				{
					if (value == _cacheBoundary)
					{
						_cachePointer = 0;
					}
					else if (value < _cacheBoundary)
					{
						_stream.Position = value;

						_cacheBoundary = _stream.Position;
						_cachePointer = 0;
						_cacheCount = _stream.Read(_cache, 0, _cache.Length);
					}
					else if (value - _cacheBoundary < _cacheCount)
					{
						_cachePointer = (int)(value - _cacheBoundary);
					}
					else
					{
						_stream.Position = value;

						_cacheBoundary = _stream.Position;
						_cachePointer = 0;
						_cacheCount = _stream.Read(_cache, 0, _cache.Length);
					}
				}
			}
		}

		public override bool CanRead
		{
			get
			{
				return _stream.CanRead;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return _stream.CanWrite;
			}
		}


		public override bool CanSeek
		{
			get
			{
				return _stream.CanSeek;
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Serves what the cache holds first; the rest comes straight from the inner stream,
			// and the cache is then refilled from where that read stopped.
			int myCount = count < (_cacheCount - _cachePointer) ? count : (_cacheCount - _cachePointer);
			Array.Copy(_cache, _cachePointer, buffer, offset, myCount);
			_cachePointer += myCount;

			count -= myCount;
			offset += myCount;

			bool setNewCache = false;

			if (count > 0)
			{
				myCount += _stream.Read(buffer, offset, count);
				setNewCache = true;
			}
			else if (_cachePointer == _cacheCount)
			{
				// The cache was used up exactly, so the inner stream is moved to the cache end
				// before the refill and the next block follows on.
				_stream.Position = _cacheBoundary + _cacheCount;
				setNewCache = true;
			}

			if (setNewCache)
			{
				_cacheBoundary = _stream.Position;
				_cachePointer = 0;
				_cacheCount = _stream.Read(_cache, 0, _cache.Length);
			}

			return myCount;
		}

		public override int ReadByte()
		{
			// Once the cache is used up, the next block starts right after it, so the boundary
			// moves forward by the bytes just consumed. At end of stream the refill gets 0 bytes
			// and -1 is returned.
			if (_cachePointer == _cacheCount)
			{
				_cacheBoundary += _cacheCount;
				_stream.Position = _cacheBoundary;
				_cachePointer = 0;
				_cacheCount = _stream.Read(_cache, 0, _cache.Length);
			}

			if (_cachePointer < _cacheCount)
			{
				return _cache[_cachePointer++];
			}
			else
			{
				return -1;
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_stream.Write(buffer, offset, count);
		}

		public override void WriteByte(byte value)
		{
			_stream.WriteByte(value);
		}

		public override void SetLength(long value)
		{
			_stream.SetLength(value);
		}

		public override void Flush()
		{
			_stream.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					Position = offset;
					break;

				case SeekOrigin.Current:
					Position = Position + offset;
					break;

				case SeekOrigin.End:
					Position = _stream.Length + offset;
					break;
			}

			return Position;
		}

		/// <summary>
		/// Like PdfBlockStream.ReadLine, but stops once buffer.Length bytes are stored.
		/// </summary>
		internal int ReadLine(byte[] buffer)
		{
			int counter = 0;

			// Stops when the buffer is full, so the result can lack a line end; if a CR is
			// followed by an LF that doesn't fit, the LF stays unread.
			for (int i = 0; i != -1 && counter < buffer.Length; )
			{
				i = ReadByte();
				buffer[counter] = (byte)i;
				counter++;

				if (i == 0x0D) // Carriage return
				{
					i = Peek();

					if (i == 0x0A && counter < buffer.Length) // Line feed
					{
						i = ReadByte();
						buffer[counter] = (byte)i;
						counter++;
					}
					else
					{
						i = 0x0A;
					}
				}

				if (i == 0x0A) // Line feed
				{
					break;
				}
			}

			return counter;
		}

		public override int Peek()
		{
			int i = -1;

			// Past the cache, reads one byte from the inner stream and puts its position back; the
			// cache is not refilled here.
			if (_cachePointer < _cacheCount)
			{
				i = _cache[_cachePointer];
			}
			else
			{
				long position = _stream.Position;
				i = _stream.ReadByte();

				if (i != -1)
				{
					_stream.Position = position;
				}
			}
			return i;
		}
	}
}
