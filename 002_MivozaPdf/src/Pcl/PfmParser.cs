using System;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    class PfmParser
    {


        protected string valueList;
        internal PfmParser(string theValueList)
        {
            this.valueList = theValueList;
        }


        internal AfmFontMetrics DisconnectWindow(Stream syncObject)
        {
            LittleEndianReader docuStream = new LittleEndianReader(syncObject);
            PfmHeader soCtrlArea = ReadHeader(docuStream);
            PfmExtendedMetrics soScrlArea = ReadExtendedMetrics(docuStream, (long)soCtrlArea.extMetricsOffset);

            string fileName = ReadFontName(docuStream, (long)soCtrlArea.driverInfo);

            if (fileName == "")
            {
                int temp = this.valueList.LastIndexOf("\\");
                temp = temp == -1 ? 0 : temp + 1;
                int temp2 = this.valueList.LastIndexOf(".");
                temp2 = temp2 == -1 ? this.valueList.Length : temp2;
                fileName = this.valueList.Substring(temp, temp2 - temp);
            }

            int[] intFontArray =
                ReadWidths(docuStream
                    , (long)soCtrlArea.extentTable
                    , soCtrlArea.firstChar
                    , soCtrlArea.lastChar);

            AfmFontMetrics retStat = new AfmFontMetrics();
            retStat.FontName = fileName;
            retStat.IsFixedPitch = (soCtrlArea.pitchAndFamily & 1) == 1 || soCtrlArea.avgWidth == soCtrlArea.maxWidth;


            retStat.Ascender = soCtrlArea.ascent;
            retStat.CapHeight = soScrlArea.capHeight;
            retStat.Descender = soScrlArea.lowerCaseDescent;
            retStat.FontBBox = new double[] {
                    retStat.IsFixedPitch ? -20 : -100
                ,   -(soScrlArea.lowerCaseDescent + 5)
                ,   soCtrlArea.maxWidth + 10
                ,   soCtrlArea.ascent + 5
            };


            retStat.ItalicAngle = soScrlArea.slant / 10.0f;
            retStat.StdVW = 80;
            retStat.XHeight = soScrlArea.xHeight;
            retStat.FirstChar = soCtrlArea.firstChar;
            retStat.LastChar = soCtrlArea.lastChar;
            double tmpsum = 0;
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

        private PfmHeader ReadHeader(BinaryStreamReader posnStream)
        {
            PfmHeader retStat = new PfmHeader();
            retStat.version = posnStream.ReadUInt16();
            retStat.size = posnStream.ReadUInt32();
            retStat.copyright = posnStream.ReadBytes(60);
            retStat.type = posnStream.ReadUInt16();
            retStat.points = posnStream.ReadUInt16();
            retStat.vertRes = posnStream.ReadUInt16();
            retStat.horizRes = posnStream.ReadUInt16();
            retStat.ascent = posnStream.ReadUInt16();
            retStat.internalLeading = posnStream.ReadUInt16();
            retStat.externalLeading = posnStream.ReadUInt16();
            retStat.italic = (byte)posnStream.ReadByte();
            retStat.underline = (byte)posnStream.ReadByte();
            retStat.strikeOut = (byte)posnStream.ReadByte();
            retStat.weight = posnStream.ReadUInt16();
            retStat.charSet = (byte)posnStream.ReadByte();
            retStat.pixWidth = posnStream.ReadUInt16();
            retStat.pixHeight = posnStream.ReadUInt16();
            retStat.pitchAndFamily = (byte)posnStream.ReadByte();
            retStat.avgWidth = posnStream.ReadUInt16();
            retStat.maxWidth = posnStream.ReadUInt16();
            retStat.firstChar = (byte)posnStream.ReadByte();
            retStat.lastChar = (byte)posnStream.ReadByte();
            retStat.defaultChar = (byte)posnStream.ReadByte();
            retStat.breakChar = (byte)posnStream.ReadByte();
            retStat.widthBytes = posnStream.ReadUInt16();
            retStat.device = posnStream.ReadUInt32();
            retStat.face = posnStream.ReadUInt32();
            retStat.bitsPointer = posnStream.ReadUInt32();
            retStat.bitsOffset = posnStream.ReadUInt32();
            retStat.sizeFields = posnStream.ReadUInt16();
            retStat.extMetricsOffset = posnStream.ReadUInt32();
            retStat.extentTable = posnStream.ReadUInt32();
            retStat.originTable = posnStream.ReadUInt32();
            retStat.pairKernTable = posnStream.ReadUInt32();
            retStat.trackKernTable = posnStream.ReadUInt32();
            retStat.driverInfo = posnStream.ReadUInt32();
            return retStat;
        }

        private PfmExtendedMetrics ReadExtendedMetrics(BinaryStreamReader posnStream, long theoffset)
        {
            posnStream.BaseStream.Seek(theoffset, SeekOrigin.Begin);
            PfmExtendedMetrics retStat = new PfmExtendedMetrics();
            retStat.size = posnStream.ReadUInt16();
            retStat.scaling = posnStream.ReadBytes(12);
            retStat.capHeight = posnStream.ReadUInt16();
            retStat.xHeight = posnStream.ReadUInt16();
            retStat.lowerCaseAscent = posnStream.ReadUInt16();
            retStat.lowerCaseDescent = posnStream.ReadUInt16();
            retStat.slant = posnStream.ReadInt16();
            retStat.superScript = posnStream.ReadInt16();
            retStat.subScript = posnStream.ReadInt16();
            retStat.superScriptSize = posnStream.ReadInt16();
            retStat.subScriptSize = posnStream.ReadInt16();
            retStat.underlineOffset = posnStream.ReadInt16();
            retStat.underlineWidth = posnStream.ReadInt16();
            return retStat;
        }

        private string ReadFontName(BinaryStreamReader posnStream, long theoffset)
        {
            posnStream.BaseStream.Seek(theoffset, SeekOrigin.Begin);
            byte[] filename = posnStream.ReadBytes(256);

            int i;
            for (i = 0; i < 256; i++)
            {
                if (filename[i] == 0x00)
                    break;
            }

            string str = PdfWinAnsiEncoding.Instance.Decode(filename, 0, i);
            return str;
        }

        private int[] ReadWidths(BinaryStreamReader posnStream, long startPosition, byte startIndex, byte vector)
        {
            int[] retStat = new int[vector - startIndex + 1];

            posnStream.BaseStream.Seek(startPosition, SeekOrigin.Begin);

            for (int i = 0; i < retStat.Length; i++)
            {
                retStat[i] = posnStream.ReadUInt16();
            }

            return retStat;
        }

    }
}
