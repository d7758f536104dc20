/*
 * Turns a PFM font metrics file into an AfmFontMetrics object. Parse reads the header from the
 * current position, then seeks to the absolute offsets it gives for the extended metrics, the font
 * name and the width table. The stream therefore has to be seekable, with the header at position
 * 0. When the file holds no name, one is cut from the path given to the constructor. Most values
 * are copied, while the bounding box, fixed-pitch flag, italic angle and space width are derived.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    class PfmParser
    {


        /// <summary>
        /// Used only as the source of the fallback font name.
        /// </summary>
        protected string fileName;
        internal PfmParser(string fileName)
        {
            this.fileName = fileName;
        }


        internal AfmFontMetrics Parse(Stream stream)
        {
            LittleEndianReader docuStream = new LittleEndianReader(stream);
            PfmHeader soCtrlArea = ReadHeader(docuStream);
            PfmExtendedMetrics soScrlArea = ReadExtendedMetrics(docuStream, (long)soCtrlArea.extMetricsOffset);

            string fileName = ReadFontName(docuStream, (long)soCtrlArea.driverInfo);

            // The fallback takes the text after the last backslash and before the last dot, so
            // C:\fonts\demo.pfm gives demo; without a dot it runs to the end of the path.
            if (fileName == "")
            {
                int temp = this.fileName.LastIndexOf("\\");
                temp = temp == -1 ? 0 : temp + 1;
                int temp2 = this.fileName.LastIndexOf(".");
                temp2 = temp2 == -1 ? this.fileName.Length : temp2;
                fileName = this.fileName.Substring(temp, temp2 - temp);
            }

            int[] intFontArray =
                ReadWidths(docuStream
                    , (long)soCtrlArea.extentTable
                    , soCtrlArea.firstChar
                    , soCtrlArea.lastChar);

            AfmFontMetrics retStat = new AfmFontMetrics();
            retStat.FontName = fileName;
            // Fixed pitch when bit 0 of pitchAndFamily is set, or when the average and maximum
            // widths are equal.
            retStat.IsFixedPitch = (soCtrlArea.pitchAndFamily & 1) == 1 || soCtrlArea.avgWidth == soCtrlArea.maxWidth;


            retStat.Ascender = soCtrlArea.ascent;
            retStat.CapHeight = soScrlArea.capHeight;
            retStat.Descender = soScrlArea.lowerCaseDescent;
            // The box is estimated rather than read: left is -20 for fixed pitch or -100
            // otherwise, bottom is 5 below the descent, right is 10 past the widest glyph and top
            // is 5 above the ascent. Descent 210, maxWidth 1000 and ascent 900 give -100 -215 1010
            // 905.
            retStat.FontBBox = new double[] {
                    retStat.IsFixedPitch ? -20 : -100
                ,   -(soScrlArea.lowerCaseDescent + 5)
                ,   soCtrlArea.maxWidth + 10
                ,   soCtrlArea.ascent + 5
            };


            // slant is divided by ten, so -120 becomes -12; StdVW is a constant, not read from the
            // file.
            retStat.ItalicAngle = soScrlArea.slant / 10.0f;
            retStat.StdVW = 80;
            retStat.XHeight = soScrlArea.xHeight;
            retStat.FirstChar = soCtrlArea.firstChar;
            retStat.LastChar = soCtrlArea.lastChar;
            double tmpsum = 0;
            // Copies each width to its character code, so retStat.Widths must already have at
            // least lastChar + 1 entries. The width of code 32 becomes SpaceWidth, which stays 0
            // when 32 is outside the range.
            for (int i = soCtrlArea.firstChar; i <= soCtrlArea.lastChar; i++)
            {
                retStat.Widths[i] = intFontArray[(i - soCtrlArea.firstChar)];
                if (i == 32)
                {
                    tmpsum = intFontArray[(i - soCtrlArea.firstChar)];
                }
            }

            retStat.SpaceWidth = tmpsum;
            return retStat;
        }

        /// <summary>
        /// Reads every header field strictly in sequence from the current position without seeking,
        /// so it has to run while the stream is still at the file start.
        /// </summary>
        private PfmHeader ReadHeader(BinaryStreamReader reader)
        {
            PfmHeader retStat = new PfmHeader();
            retStat.version = reader.ReadUInt16();
            retStat.size = reader.ReadUInt32();
            retStat.copyright = reader.ReadBytes(60);
            retStat.type = reader.ReadUInt16();
            retStat.points = reader.ReadUInt16();
            retStat.vertRes = reader.ReadUInt16();
            retStat.horizRes = reader.ReadUInt16();
            retStat.ascent = reader.ReadUInt16();
            retStat.internalLeading = reader.ReadUInt16();
            retStat.externalLeading = reader.ReadUInt16();
            retStat.italic = (byte)reader.ReadByte();
            retStat.underline = (byte)reader.ReadByte();
            retStat.strikeOut = (byte)reader.ReadByte();
            retStat.weight = reader.ReadUInt16();
            retStat.charSet = (byte)reader.ReadByte();
            retStat.pixWidth = reader.ReadUInt16();
            retStat.pixHeight = reader.ReadUInt16();
            retStat.pitchAndFamily = (byte)reader.ReadByte();
            retStat.avgWidth = reader.ReadUInt16();
            retStat.maxWidth = reader.ReadUInt16();
            retStat.firstChar = (byte)reader.ReadByte();
            retStat.lastChar = (byte)reader.ReadByte();
            retStat.defaultChar = (byte)reader.ReadByte();
            retStat.breakChar = (byte)reader.ReadByte();
            retStat.widthBytes = reader.ReadUInt16();
            retStat.device = reader.ReadUInt32();
            retStat.face = reader.ReadUInt32();
            retStat.bitsPointer = reader.ReadUInt32();
            retStat.bitsOffset = reader.ReadUInt32();
            retStat.sizeFields = reader.ReadUInt16();
            retStat.extMetricsOffset = reader.ReadUInt32();
            retStat.extentTable = reader.ReadUInt32();
            retStat.originTable = reader.ReadUInt32();
            retStat.pairKernTable = reader.ReadUInt32();
            retStat.trackKernTable = reader.ReadUInt32();
            retStat.driverInfo = reader.ReadUInt32();
            return retStat;
        }

        /// <summary>
        /// Seeks to the absolute offset first, so it does not depend on where the header read
        /// stopped; the 12 scaling bytes are kept raw.
        /// </summary>
        private PfmExtendedMetrics ReadExtendedMetrics(BinaryStreamReader reader, long offset)
        {
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            PfmExtendedMetrics retStat = new PfmExtendedMetrics();
            retStat.size = reader.ReadUInt16();
            retStat.scaling = reader.ReadBytes(12);
            retStat.capHeight = reader.ReadUInt16();
            retStat.xHeight = reader.ReadUInt16();
            retStat.lowerCaseAscent = reader.ReadUInt16();
            retStat.lowerCaseDescent = reader.ReadUInt16();
            retStat.slant = reader.ReadInt16();
            retStat.superScript = reader.ReadInt16();
            retStat.subScript = reader.ReadInt16();
            retStat.superScriptSize = reader.ReadInt16();
            retStat.subScriptSize = reader.ReadInt16();
            retStat.underlineOffset = reader.ReadInt16();
            retStat.underlineWidth = reader.ReadInt16();
            return retStat;
        }

        /// <summary>
        /// Reads a fixed 256-byte block and decodes it with WinAnsi up to the first zero byte, or
        /// all 256 bytes when there is none. A zero first byte yields the empty string that makes
        /// Parse fall back to the path.
        /// </summary>
        private string ReadFontName(BinaryStreamReader reader, long offset)
        {
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            byte[] filename = reader.ReadBytes(256);

            int i;
            for (i = 0; i < 256; i++)
            {
                if (filename[i] == 0x00)
                    break;
            }

            string str = PdfWinAnsiEncoding.Instance.Decode(filename, 0, i);
            return str;
        }

        /// <summary>
        /// Reads one 16-bit width for each of lastIndex - startIndex + 1 codes, starting at the
        /// extent table. For codes 32 to 255 that is 224 entries, and entry 0 is code 32.
        /// </summary>
        private int[] ReadWidths(BinaryStreamReader reader, long startPosition, byte startIndex, byte lastIndex)
        {
            int[] retStat = new int[lastIndex - startIndex + 1];

            reader.BaseStream.Seek(startPosition, SeekOrigin.Begin);

            for (int i = 0; i < retStat.Length; i++)
            {
                retStat[i] = reader.ReadUInt16();
            }

            return retStat;
        }

    }
}
