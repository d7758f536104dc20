using System;
using System.IO;
using System.IO.Compression;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A zlib (RFC 1950) stream that the data is pushed through: in compress mode the bytes given to Process
    /// are deflated into the output, in decompress mode they are inflated into it. Hands the work on to
    /// System.IO.Compression.
    /// </summary>
    internal class ZlibCodec
    {
        private Stream output;
        private ZlibCodecMode mode;
        private CompressionLevel level;

        // Compress mode.
        private ZLibStream deflater;

        // Decompress mode: the pushed input waits in a queue that the decompressor reads from.
        private InputQueue input;
        private Stream inflater;
        private byte[] outputBuffer;
        private uint adler = 1;
        private bool finished;

        internal ZlibCodec(Stream output, ZlibCodecMode mode, ZlibCompressionLevel level)
        {
            this.output = output;
            this.mode = mode;
            int value = (int)level;
            this.level = value == 0 ? CompressionLevel.NoCompression : (value <= 3 ? CompressionLevel.Fastest : (value >= 9 ? CompressionLevel.SmallestSize : CompressionLevel.Optimal));
        }

        /// <summary>
        /// Pushes count bytes of buffer through the stream. In decompress mode gives, once the compressed data
        /// has ended inside these bytes, how many of them lie past its end; otherwise 0.
        /// </summary>
        internal int Process(byte[] buffer, int offset, int count)
        {
            if (mode == ZlibCodecMode.syncObjectAvailable)
            {
                if (deflater == null)
                {
                    deflater = new ZLibStream(output, level, true);
                }
                deflater.Write(buffer, offset, count);
                return 0;
            }

            if (finished || count <= 0)
            {
                return finished ? count : 0;
            }
            if (input == null)
            {
                input = new InputQueue();
                // Some writers leave out the two-byte zlib header; their data is read as raw deflate.
                bool zlibHeader = count < 2 || ((buffer[offset] & 0x0F) == 8 && ((buffer[offset] << 8) | buffer[offset + 1]) % 31 == 0);
                inflater = zlibHeader ? new ZLibStream(input, CompressionMode.Decompress) : new DeflateStream(input, CompressionMode.Decompress);
                outputBuffer = new byte[16384];
            }
            input.Push(buffer, offset, count);
            int read;
            while ((read = inflater.Read(outputBuffer, 0, outputBuffer.Length)) > 0)
            {
                output.Write(outputBuffer, 0, read);
                UpdateAdler(outputBuffer, read);
            }
            return FindEnd(count);
        }

        /// <summary>
        /// Flushes the compressed data written so far to the output.
        /// </summary>
        internal void Flush()
        {
            if (deflater != null)
            {
                deflater.Flush();
            }
        }

        /// <summary>
        /// Ends the stream: in compress mode writes the end of the compressed data and its checksum.
        /// </summary>
        internal void Finish()
        {
            if (mode == ZlibCodecMode.syncObjectAvailable && deflater == null)
            {
                deflater = new ZLibStream(output, level, true);
            }
            if (deflater != null)
            {
                deflater.Dispose();
                deflater = null;
            }
            if (inflater != null)
            {
                inflater.Dispose();
                inflater = null;
            }
        }

        /// <summary>
        /// The zlib data ends with the Adler-32 checksum of the inflated bytes; once that checksum follows the
        /// data, the bytes after it are not part of the stream.
        /// </summary>
        private int FindEnd(int lastCount)
        {
            byte[] data = input.Data;
            int length = input.Count;
            byte b0 = (byte)(adler >> 24), b1 = (byte)(adler >> 16), b2 = (byte)(adler >> 8), b3 = (byte)adler;
            for (int p = (int)Math.Max(2 - input.Dropped, length - lastCount - 3); p <= length - 4; p++)
            {
                if (data[p] == b0 && data[p + 1] == b1 && data[p + 2] == b2 && data[p + 3] == b3)
                {
                    finished = true;
                    return length - (p + 4);
                }
            }
            return 0;
        }

        private void UpdateAdler(byte[] data, int count)
        {
            uint a = adler & 0xFFFF, b = adler >> 16;
            for (int i = 0; i < count; i++)
            {
                a = (a + data[i]) % 65521;
                b = (b + a) % 65521;
            }
            adler = (b << 16) | a;
        }

        /// <summary>
        /// The bytes pushed so far, read by the decompressor in order.
        /// </summary>
        private class InputQueue : Stream
        {
            private byte[] data = new byte[4096];
            private int length;
            private int readPosition;
            private long dropped;

            internal byte[] Data
            {
                get { return data; }
            }

            internal int Count
            {
                get { return length; }
            }

            /// <summary>
            /// How many read bytes were dropped from the front of Data.
            /// </summary>
            internal long Dropped
            {
                get { return dropped; }
            }

            internal void Push(byte[] buffer, int offset, int count)
            {
                // Bytes already read are dropped, all but the last three that a checksum may start in.
                if (readPosition == length && length > 65536)
                {
                    Buffer.BlockCopy(data, length - 3, data, 0, 3);
                    dropped += length - 3;
                    length = readPosition = 3;
                }
                if (length + count > data.Length)
                {
                    Array.Resize(ref data, Math.Max(data.Length * 2, length + count));
                }
                Buffer.BlockCopy(buffer, offset, data, length, count);
                length += count;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int n = Math.Min(count, length - readPosition);
                Buffer.BlockCopy(data, readPosition, buffer, offset, n);
                readPosition += n;
                return n;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { return dropped + length; } }
            public override long Position { get { return dropped + readPosition; } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
