using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Sdcb.SimdCodecs.Jbig2;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The JBIG2Decode filter, handed on to the Sdcb.SimdCodecs.Jbig2 decoder. The image size is
    /// read from the page information segment; the output is rows of packed bits, each row
    /// starting on a byte, with black as 0 (the image's default decode).
    /// </summary>
    internal class Jbig2Filter
    {
        private readonly byte[] globals;

        internal Jbig2Filter(PdfCosDictionary parameters)
        {
            PdfCosStream globalsStream = parameters != null ? parameters["/JBIG2Globals"] as PdfCosStream : null;
            globals = globalsStream != null ? ReadAll(globalsStream.DecodedStream) : new byte[0];
        }

        private static byte[] ReadAll(Stream stream)
        {
            MemoryStream buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return buffer.ToArray();
        }

        internal void Decode(Stream input, Stream output)
        {
            byte[] embedded = ReadAll(input);

            int width, height;
            if (!FindPageSize(globals, out width, out height))
            {
                FindPageSize(embedded, out width, out height);
            }

            Jbig2Image image = Jbig2Decoder.Decode(embedded, globals, width, height, default);
            ReadOnlySpan<byte> bits = image.Bits;

            int rowBytes = (image.Width + 7) / 8;
            byte[] row = new byte[rowBytes];
            for (int y = 0; y < image.Height; y++)
            {
                Array.Clear(row, 0, rowBytes);
                for (int x = 0; x < image.Width; x++)
                {
                    // JBIG2 marks black with 1; the decoded image data marks it with 0.
                    if (bits[y * image.Width + x] == 0)
                    {
                        row[x >> 3] |= (byte)(0x80 >> (x & 7));
                    }
                }
                output.Write(row, 0, rowBytes);
            }
        }

        /// <summary>
        /// Walks the segment headers (T.88 7.2) for the page information segment (type 48), whose
        /// data begins with the page width and height.
        /// </summary>
        private static bool FindPageSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            int p = 0;
            while (p + 11 <= data.Length)
            {
                uint number = ReadUInt32(data, p);
                int flags = data[p + 4];
                p += 5;

                int referred = data[p] >> 5;
                if (referred == 7)
                {
                    referred = (int)(ReadUInt32(data, p) & 0x1FFFFFFF);
                    p += 4 + (referred + 8) / 8;
                }
                else
                {
                    p += 1;
                }
                p += referred * (number <= 256 ? 1 : number <= 65536 ? 2 : 4);
                p += (flags & 0x40) != 0 ? 4 : 1;
                if (p + 4 > data.Length)
                {
                    return false;
                }

                uint length = ReadUInt32(data, p);
                p += 4;
                if ((flags & 0x3F) == 48 && p + 8 <= data.Length)
                {
                    width = (int)ReadUInt32(data, p);
                    uint h = ReadUInt32(data, p + 4);
                    height = h == 0xFFFFFFFF ? 0 : (int)h;
                    return true;
                }
                if (length == 0xFFFFFFFF)
                {
                    return false;
                }
                p += (int)length;
            }
            return false;
        }

        private static uint ReadUInt32(byte[] data, int p)
        {
            return (uint)(data[p] << 24 | data[p + 1] << 16 | data[p + 2] << 8 | data[p + 3]);
        }
    }
}
