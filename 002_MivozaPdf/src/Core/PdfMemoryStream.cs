/*
 * Exposes one byte array as a seekable PDF stream with a fixed capacity, using a single cursor for
 * reads, writes and peeks. Writes never grow the array, so bytes past its end are dropped; only
 * SetLength swaps in a resized copy. The array passed in is stored as is, and Clone gives that
 * same array to a new instance with its own cursor.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Mivoza.Pdf.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfMemoryStream : PdfStream
	{
		private byte[] buffer;
		private long position;

		public PdfMemoryStream(int size)
		{
			// Allocates a zero-filled array, so Length equals size at once and unwritten bytes
			// read as zero.
			this.buffer = new byte[size];
			this.position = 0;
		}

		public PdfMemoryStream(byte[] data)
		{
			this.buffer = data;
			this.position = 0;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] Buffer
		{
			get { return this.buffer; }
		}

		public override long Length
		{
			get { return this.buffer.Length; }
		}

		public override long Position
		{
			get { return this.position; }
			// Values past the end clamp to Length: on 10 bytes, setting 15 gives 10.
			set { this.position = value > buffer.Length ? buffer.Length : value; }
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return true; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (this.buffer.Length == 0 || this.position == this.buffer.Length) return 0;
			// Copies only what remains: at position 8 of 10 with count 5, it copies 2 bytes and
			// returns 2.
			count = (int)Math.Min(this.buffer.Length - this.position, count);
			System.Buffer.BlockCopy(this.buffer, (int)this.position, buffer, offset, count);
			this.position += count;
			return count;
		}

		public override int ReadByte()
		{
			if (this.position == this.buffer.Length) return -1;
			return this.buffer[this.position++];
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// Truncates to the remaining capacity: at position 8 of 10, a 5-byte write stores 2
			// bytes.
			int size = (int)Math.Min(this.buffer.Length - this.position, count);
			if (size <= 0) return;
			System.Buffer.BlockCopy(buffer, offset, this.buffer, (int)this.position, size);
			this.position += size;
		}

		public override void WriteByte(byte value)
		{
			if (this.position < this.buffer.Length) this.buffer[this.position++] = value;
		}

		public override void SetLength(long value)
		{
			if (value != this.buffer.Length)
			{
				// Keeps the common prefix, then pulls the cursor back if the array shrank.
				byte[] buffer = new byte[value];
				int size = Math.Min(this.buffer.Length, buffer.Length);
				System.Buffer.BlockCopy(this.buffer, 0, buffer, 0, size);
				this.buffer = buffer;
				if (this.position > buffer.Length) this.position = buffer.Length;
			}
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin: this.position = offset; break;
				case SeekOrigin.Current: this.position += offset; break;
				// From the end, as Stream.Seek counts it: offset -3 on 10 bytes gives position 7.
				case SeekOrigin.End: this.position = buffer.Length + offset; break;
			}

			// Clamping after any origin keeps the result within 0..Length.
			if (this.position < 0) this.position = 0;
			if (this.position > buffer.Length) this.position = buffer.Length;
			return this.position;
		}

		public override int Peek()
		{
			if (this.position == this.buffer.Length) return -1;
			return this.buffer[this.position];
		}

		public override void WriteTo(Stream stream)
		{
			stream.Write(this.buffer, 0, this.buffer.Length);
		}

		public override PdfStream Clone()
		{
			return new PdfMemoryStream(buffer) { Position = 0 };
		}
	}
}
