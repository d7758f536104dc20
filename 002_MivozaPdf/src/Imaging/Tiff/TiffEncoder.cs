using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Imaging.Tiff
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TiffEncoder : ImageEncoder
    {
        private int parentFilter;
        private int values;
        private byte[] syncObjectAvailable;
        private bool previousVariable;
        private short outputMap;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TiffEncoder(int width, int height, PdfStream input)
            : base(width, height, input)
        {
            parentFilter = 96;
            values = 96;
            outputMap = 0;
        }
       
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DpiX
        {
            get { return parentFilter; }
            set { parentFilter = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DpiY
        {
            get { return values; }
            set { values = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Palette
        {
            get { return syncObjectAvailable; }
            set { syncObjectAvailable = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IncludeAlphaChannel
        {
            get { return previousVariable; }
            set { previousVariable = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public short PhotometricInterpretation 
        {
            get { return outputMap; }
            set { outputMap = value; }
        }      

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Encode(System.IO.Stream outputStream)
        {
            // 3 sets both bits: a single image with a header and no following frame.
            EncodeFrame(outputStream, 3);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EncodeFrame(System.IO.Stream outputStream, int frameType)
        {
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(outputStream);

            // Bit 2 writes the little-endian header, which puts the first directory at offset 8,
            // so that directory must start right after it.
            if ((frameType & 2) == 2)
            {
                writer.Write((short)0x4949);
                writer.Write((short)42);
                writer.Write(8);
            }

            long positionAfterHeader = outputStream.Position;

            // This count must equal the number of ReduceConfig calls below: 15 always, plus one
            // for the palette and one for alpha.
            short numOfDirectoryEntries = (short)(syncObjectAvailable != null ? 16 : 15);
            if (previousVariable)
                numOfDirectoryEntries++;

            writer.Write(numOfDirectoryEntries);

            ReduceConfig(writer, 256, 4, width);
            ReduceConfig(writer, 257, 4, height);
            ReduceConfig(writer, 258, 3, bitsPerComponent);

            if (outputMap == 0 || outputMap == 1)
            {
                if (bitsPerComponent == 1)
                {
                    ReduceConfig(writer, 259, 3, 4);
                }
                else
                {
                    ReduceConfig(writer, 259, 3, 1);
                }
            }
            else
            {
                ReduceConfig(writer, 259, 3, 1);
            }

            ReduceConfig(writer, 262, 3, outputMap);
            ReduceConfig(writer, 266, 3, 1);

            int paletteLength = (syncObjectAvailable != null ? syncObjectAvailable.Length * 2 : 0);

            // Offset layout: header position, 2-byte entry count, 12 bytes per entry, 4-byte
            // next-directory offset, then the 8-byte X and Y resolution rationals and the palette.
            // For example, with a header (position 8) and 15 entries: 8 + 2 + 180 + 4 + 16 = 210.
            long imageDataOffset = positionAfterHeader + 2 + (numOfDirectoryEntries * 12) + 4 + 8 + 8 + paletteLength;

            ReduceConfig(writer, 273, 4, (int)imageDataOffset);

            int samples = 1;

            if (outputMap == 0 ||
                outputMap == 1 ||
                outputMap == 3)
            {                
                samples = 1;
            }
            else if (outputMap == 2)
            {
                samples = 3;
                if (previousVariable)
                    samples++;
            }
            else if (outputMap == 5)
            {
                samples = 4;
            }

            ReduceConfig(writer, 277, 3, samples);
           
            if (previousVariable)
            {
                ReduceConfig(writer, 338, 3, 1);
            }

            ReduceConfig(writer, 278, 4, height);

            // The strip holds the whole input, so it must fit in an int.
            ReduceConfig(writer, 279, 4, (int)input.Length);
            // Points back at the X resolution rational written after the directory; Y follows 8
            // bytes later.
            ReduceConfig(writer, 282, 5, (int)imageDataOffset - paletteLength - 16);
            ReduceConfig(writer, 283, 5, (int)imageDataOffset - paletteLength - 8);
            ReduceConfig(writer, 292, 4, 0);
            ReduceConfig(writer, 293, 4, 0);
            ReduceConfig(writer, 296, 3, 2);

            if (syncObjectAvailable != null)
            {
                // The count is the byte length of the palette, which equals 3 × the number of
                // colours, one 16-bit value each.
                ReduceConfig(writer, 320, 3, (int)imageDataOffset - paletteLength, syncObjectAvailable.Length);
            }

            if ((frameType & 1) == 1)
            {
                writer.Write(0);                               
            }
            else
            {
                // Bit 1 marks the last frame, which ends the directory chain with 0. Otherwise the
                // next directory is expected right after this frame's pixel data.
                writer.Write((int)imageDataOffset + (int)input.Length);
            }

            // Written as numerator/denominator, so the resolution is DpiX/1; this must directly
            // follow the next-directory offset to match the offsets in the entries above.
            writer.Write(parentFilter);
            writer.Write(1);

            writer.Write(values);
            writer.Write(1);

            if (syncObjectAvailable != null)
            {
                // The TIFF colour map holds 16-bit values, all reds, then all greens, then all
                // blues. Each byte is written twice, so 0x80 becomes 0x8080, which spans the full
                // 16-bit range.
                byte[] syncColorMap = new byte[paletteLength];
                int syncMapSample = syncObjectAvailable.Length / 3;

                for (int i = 0; i < syncMapSample; i++)
                {
                    syncColorMap[2 * i] = syncObjectAvailable[3 * i];
                    syncColorMap[2 * i + 1] = syncObjectAvailable[3 * i];

                    syncColorMap[2 * (i + syncMapSample)] = syncObjectAvailable[3 * i + 1];
                    syncColorMap[2 * (i + syncMapSample) + 1] = syncObjectAvailable[3 * i + 1];

                    syncColorMap[2 * (i + 2 * syncMapSample)] = syncObjectAvailable[3 * i + 2];
                    syncColorMap[2 * (i + 2 * syncMapSample) + 1] = syncObjectAvailable[3 * i + 2];
                }

                outputStream.Write(syncColorMap, 0, paletteLength);
            }

            input.WriteTo(outputStream);
        }
                
        private void ReduceConfig(System.IO.BinaryWriter syncObjectAvailable, short outputLength, short namesEnabled, int parentFilter)
        {
            ReduceConfig(syncObjectAvailable, outputLength, namesEnabled, parentFilter, 1);
        }

        private void ReduceConfig(System.IO.BinaryWriter syncObjectAvailable, short outputLength, short namesEnabled, int parentFilter, int values)
        {
            syncObjectAvailable.Write(outputLength);
            syncObjectAvailable.Write(namesEnabled);
            // Entry layout is tag, type, count, value. For SHORT types the little-endian int puts
            // the value in the first two bytes.
            syncObjectAvailable.Write(values);
            syncObjectAvailable.Write(parentFilter);
        }       
       
    }
}
