/*
 * Extracts the font program from a PFB file by dropping its segment headers. It reads three
 * segments in the order text, binary, text. Each segment starts with a 0x80 marker, a type byte
 * and a four-byte little-endian length. Their data is appended in order to one block stream, and
 * the declared lengths are returned through sectionLengths.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    class PfbReader
    {
        public PfbReader() { }

        static internal Core.PdfBlockStream ReadFontProgram(Stream stream, out int[] sectionLengths)
        {
            int fontLength = (int)stream.Length;

            Core.PdfBlockStream output = new Core.PdfBlockStream();

            sectionLengths = new int[3];

            byte[] csectionTypes = new byte[] { 0x01, 0x02, 0x01 };

            int length1 = 0;

            for (int idx = 0; idx < 3; idx++)
            {
                if (stream.ReadByte() != 0x80) throw new Exception(string.Format("Section {0} identifier is invalid in PDF stream", idx));
                if (stream.ReadByte() != csectionTypes[idx]) throw new Exception(string.Format("Section {0} type is invalid in PFB stream", idx));

                length1 = stream.ReadByte();
                length1 += (int)(stream.ReadByte() << 8);
                length1 += (int)(stream.ReadByte() << 16);
                length1 += (int)(stream.ReadByte() << 24);
                sectionLengths[idx] = length1;

                // The last segment's length is instead taken from what is left of the file: the
                // total size minus three six-byte headers (0x12) minus the first two segments. A
                // 12018-byte file with segments of 2000 and 9000 gives 1000, while sectionLengths
                // keeps the declared value.
                if (idx == 2)
                    length1 = fontLength - 0x12 - sectionLengths[0] - sectionLengths[1];

                if (length1 < 0 || length1 > fontLength - stream.Position)
                    throw new Exception(string.Format("Section {0} length is invalid in PFB stream", idx));

                byte[] cdBuffer = new byte[length1];
                int strLengthBytes = stream.Read(cdBuffer, 0, cdBuffer.Length);

                output.Write(cdBuffer, 0, length1);

            }

            return output;

        }


    }
}
