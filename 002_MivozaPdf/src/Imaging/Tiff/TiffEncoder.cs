/*
 * Writes an already-encoded image as a little-endian TIFF frame: an optional 8-byte header, then
 * one image file directory, two resolution rationals, an optional 16-bit color map and the image
 * bytes from the input stream. The properties configure the frame before EncodeFrame runs, and
 * their values decide which tags are written and how many. The tag values and offsets come from
 * the TIFF format, and each data offset is computed ahead from the stream position, so the byte
 * layout written after the directory must match those sums exactly.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Imaging.Tiff
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TiffEncoder : ImageEncoder
    {
        private int dpiX;
        private int dpiY;
        /// <summary>
        /// Interleaved 8-bit RGB triples, three bytes per color, which EncodeFrame turns into a
        /// TIFF ColorMap.
        /// </summary>
        private byte[] palette;
        private bool includeAlphaChannel;
        /// <summary>
        /// TIFF PhotometricInterpretation code; it selects the compression tag and the
        /// SamplesPerPixel value.
        /// </summary>
        private short photometricInterpretation;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TiffEncoder(int width, int height, PdfStream input)
            : base(width, height, input)
        {
            dpiX = 96;
            dpiY = 96;
            photometricInterpretation = 0;
        }
       
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DpiX
        {
            get { return dpiX; }
            set { dpiX = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DpiY
        {
            get { return dpiY; }
            set { dpiY = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Palette
        {
            get { return palette; }
            set { palette = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IncludeAlphaChannel
        {
            get { return includeAlphaChannel; }
            set { includeAlphaChannel = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public short PhotometricInterpretation 
        {
            get { return photometricInterpretation; }
            set { photometricInterpretation = value; }
        }      

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Encode(System.IO.Stream outputStream)
        {
            // Frame type 3 sets both flags, so a single-frame file gets its header and a zero
            // next-directory offset.
            EncodeFrame(outputStream, 3);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EncodeFrame(System.IO.Stream outputStream, int frameType)
        {
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(outputStream);

            // Bit 2 writes the header: "II" byte order, magic 42, and first directory offset 8,
            // directly after these 8 bytes.
            if ((frameType & 2) == 2)
            {
                writer.Write((short)0x4949);
                writer.Write((short)42);
                writer.Write(8);
            }

            // The directory starts here, and every later offset is derived from this position.
            long positionAfterHeader = outputStream.Position;

            // This count must equal the number of WriteDirectoryEntry calls below: 15 always, plus one
            // for the palette and one for alpha.
            short numOfDirectoryEntries = (short)(palette != null ? 16 : 15);
            if (includeAlphaChannel)
                numOfDirectoryEntries++;

            writer.Write(numOfDirectoryEntries);

            // TIFF tags ImageWidth, ImageLength and BitsPerSample; types 3, 4 and 5 are SHORT,
            // LONG and RATIONAL.
            WriteDirectoryEntry(writer, 256, 4, width);
            WriteDirectoryEntry(writer, 257, 4, height);
            WriteDirectoryEntry(writer, 258, 3, bitsPerComponent);

            if (photometricInterpretation == 0 || photometricInterpretation == 1)
            {
                if (bitsPerComponent == 1)
                {
                    // Compression 4 (CCITT Group 4) applies only to 1-bit gray images; all others
                    // are written as 1, uncompressed.
                    WriteDirectoryEntry(writer, 259, 3, 4);
                }
                else
                {
                    WriteDirectoryEntry(writer, 259, 3, 1);
                }
            }
            else
            {
                WriteDirectoryEntry(writer, 259, 3, 1);
            }

            WriteDirectoryEntry(writer, 262, 3, photometricInterpretation);
            WriteDirectoryEntry(writer, 266, 3, 1);

            int paletteLength = (palette != null ? palette.Length * 2 : 0);

            // Data follows the 2-byte count, 12-byte entries, 4-byte next offset, two 8-byte
            // rationals and the palette; for example, at position 8 with 15 entries and no
            // palette: 8+2+180+4+16 = 210.
            long imageDataOffset = positionAfterHeader + 2 + (numOfDirectoryEntries * 12) + 4 + 8 + 8 + paletteLength;

            WriteDirectoryEntry(writer, 273, 4, (int)imageDataOffset);

            // Codes outside 0, 1, 2, 3 and 5 keep the default of one sample.
            int samples = 1;

            if (photometricInterpretation == 0 ||
                photometricInterpretation == 1 ||
                photometricInterpretation == 3)
            {                
                samples = 1;
            }
            else if (photometricInterpretation == 2)
            {
                samples = 3;
                if (includeAlphaChannel)
                    samples++;
            }
            else if (photometricInterpretation == 5)
            {
                samples = 4;
            }

            WriteDirectoryEntry(writer, 277, 3, samples);
           
            if (includeAlphaChannel)
            {
                WriteDirectoryEntry(writer, 338, 3, 1);
            }

            // The whole image is one strip: RowsPerStrip equals the height, and the strip byte
            // count is the full input length.
            WriteDirectoryEntry(writer, 278, 4, height);

            WriteDirectoryEntry(writer, 279, 4, (int)input.Length);
            // XResolution and YResolution point at the two rationals written just before the
            // palette, 16 and 8 bytes before it.
            WriteDirectoryEntry(writer, 282, 5, (int)imageDataOffset - paletteLength - 16);
            WriteDirectoryEntry(writer, 283, 5, (int)imageDataOffset - paletteLength - 8);
            WriteDirectoryEntry(writer, 292, 4, 0);
            WriteDirectoryEntry(writer, 293, 4, 0);
            // ResolutionUnit 2 means inches, so the DPI values are stored as dpi/1.
            WriteDirectoryEntry(writer, 296, 3, 2);

            if (palette != null)
            {
                // The count is palette.Length 16-bit values, which is the three color channels
                // times the number of colors.
                WriteDirectoryEntryWithCount(writer, 320, 3, (int)imageDataOffset - paletteLength, palette.Length);
            }

            // Bit 1 marks the last frame; otherwise the next directory is expected right after
            // this frame's image data, where the next EncodeFrame call must write.
            if ((frameType & 1) == 1)
            {
                writer.Write(0);                               
            }
            else
            {
                writer.Write((int)imageDataOffset + (int)input.Length);
            }

            writer.Write(dpiX);
            writer.Write(1);

            writer.Write(dpiY);
            writer.Write(1);

            if (palette != null)
            {
                // Reorders RGB triples into all reds, then all greens, then all blues, copying
                // each byte into both halves of a 16-bit value; for example, 2 colors give 12
                // bytes, reds at 0-3, greens at 4-7 and blues at 8-11.
                byte[] syncColorMap = new byte[paletteLength];
                int syncMapSample = palette.Length / 3;

                for (int i = 0; i < syncMapSample; i++)
                {
                    syncColorMap[2 * i] = palette[3 * i];
                    syncColorMap[2 * i + 1] = palette[3 * i];

                    syncColorMap[2 * (i + syncMapSample)] = palette[3 * i + 1];
                    syncColorMap[2 * (i + syncMapSample) + 1] = palette[3 * i + 1];

                    syncColorMap[2 * (i + 2 * syncMapSample)] = palette[3 * i + 2];
                    syncColorMap[2 * (i + 2 * syncMapSample) + 1] = palette[3 * i + 2];
                }

                outputStream.Write(syncColorMap, 0, paletteLength);
            }

            input.WriteTo(outputStream);
        }
                
        private void WriteDirectoryEntry(System.IO.BinaryWriter writer, short tag, short type, int value)
        {
            WriteDirectoryEntryWithCount(writer, tag, type, value, 1);
        }

        /// <summary>
        /// The value is always written as 4 bytes; in little-endian order a SHORT value lands in
        /// the first two bytes of the field, as TIFF requires.
        /// </summary>
        private void WriteDirectoryEntryWithCount(System.IO.BinaryWriter writer, short tag, short type, int value, int count)
        {
            writer.Write(tag);
            writer.Write(type);
            writer.Write(count);
            writer.Write(value);
        }       
       
    }
}
