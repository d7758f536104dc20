/*
 * Wraps a Stream: the base class passes single bytes and byte arrays straight through, and
 * BigEndianReader overrides the integer readers to build 16- and 32-bit values most significant
 * byte first. Both read from the one protected stream field, so every call advances the same
 * stream position.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    internal class BinaryStreamReader
    {
        protected Stream stream;

        internal BinaryStreamReader(Stream stream)
        {
            this.stream = stream;
        }

        internal Stream BaseStream
        {
            get { return stream; }
        }

        internal virtual int ReadByte()
        {
            return stream.ReadByte();
        }

        internal byte[] ReadBytes(int length)
        {
            byte[] buffer = new byte[length];
            // A single Read call is made. Zero or fewer bytes read, including a request for length
            // 0, yields null. A short read is trimmed, e.g. 6 of 10 bytes gives a 6-byte array.
            int dataRead = stream.Read(buffer, 0, buffer.Length);

            if (dataRead <= 0)
                return null;

            if (dataRead != length)
            {
                byte[] tmp = new byte[dataRead];
                Buffer.BlockCopy(buffer, 0, tmp, 0, dataRead);
                buffer = tmp;
            }

            return buffer;
        }

        /// <summary>
        /// The base class has no byte order, so it returns fixed values; BigEndianReader overrides
        /// these methods.
        /// </summary>
        internal virtual short ReadInt16()
        {
            return -1;
        }

        internal virtual ushort ReadUInt16()
        {
            return 0;
        }

        internal virtual int ReadInt32()
        {
            return -1;
        }

        internal virtual uint ReadUInt32()
        {
            return 0;
        }
    }

    internal class BigEndianReader : BinaryStreamReader
    {
        private byte[] buffer;

        internal BigEndianReader(Stream stream)
            : base(stream)
        {
            buffer = new byte[8];
        }

        internal override short ReadInt16()
        {
            stream.Read(buffer, 0, 2);

            // Bytes 0x01 0x02 give 258, and the cast to short turns 0xFF 0xFE into -2.
            return (short)(buffer[1] + buffer[0] * 256);
        }

        internal override ushort ReadUInt16()
        {
            stream.Read(buffer, 0, 2);

            return (ushort)(buffer[1] + buffer[0] * 256);
        }

        internal override int ReadInt32()
        {
            stream.Read(buffer, 0, 4);

            // The int sum wraps in the default unchecked context, so 0xFF 0xFF 0xFF 0xFE gives -2.
            return (buffer[3] + buffer[2] * 256 + buffer[1] * 256 * 256 + buffer[0] * 256 * 256 * 256);
        }

        internal override uint ReadUInt32()
        {
            stream.Read(buffer, 0, 4);

            // This is the same sum reinterpreted as unsigned, so those bytes give 4294967294.
            return (uint)(buffer[3] + buffer[2] * 256 + buffer[1] * 256 * 256 + buffer[0] * 256 * 256 * 256);
        }
    }
}
