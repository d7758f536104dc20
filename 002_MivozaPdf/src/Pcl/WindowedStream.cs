/*
 * Presents a fixed-length slice of another stream, starting where that stream stood when the
 * wrapper was built. The window keeps its own position, and reads rely on the wrapped stream
 * staying at the start plus that position. Writes pass straight through.
 */
using System.IO;

namespace Mivoza.Pdf.Pcl
{
	internal class WindowedStream : Stream
	{
		private long size;
		private long position;
		private long length;
		private Stream stream;

		internal WindowedStream(Stream stream, long length)
		{
			this.stream = stream;
			this.length = length;
			this.position = 0;
			// Records the window's start offset in the wrapped stream.
			this.size = stream.Position;
		}

		public override long Length
		{
			get { return this.length; }
		}

		public override long Position
		{
			get { return this.position; }
			set
			{
				// A target at or past the window length is ignored, and the position stays where
				// it was.
				if (value != this.Position && value < this.length)
				{
					this.position = value;
					this.stream.Seek(this.size + position, SeekOrigin.Begin);
				}
			}
		}

		public override bool CanRead
		{
			get { return this.stream.CanRead; }
		}

		public override bool CanWrite
		{
			get { return this.stream.CanWrite; }
		}

		public override bool CanSeek
		{
			get { return this.stream.CanSeek; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// At position 8 of length 10, count 5 is cut to 2.
			if (this.position + count > length)
			{
				count = (int)(this.length - this.position);
			}

			int size = this.stream.Read(buffer, offset, count);
			this.position += size;
			return size;
		}

		public override int ReadByte()
		{
			if (this.position < this.length)
			{
				this.position++;
				return this.stream.ReadByte();
			}
			else
			{
				return -1;
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			this.stream.Write(buffer, offset, count);
		}

		public override void WriteByte(byte value)
		{
			this.stream.WriteByte(value);
		}

		public override void SetLength(long value)
		{
			// Only the window's length changes; the wrapped stream is left untouched.
			this.length = value;
		}

		public override void Flush()
		{
			this.stream.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin: this.Position = offset; break;
				case SeekOrigin.Current: this.Position += offset; break;
				// An offset of -3 on a 10-byte window gives Position 7, and the wrapped stream
				// seeks to start plus 7.
				case SeekOrigin.End: this.Position = this.length + offset; break;
			}

			return this.Position;
		}
	}
}
