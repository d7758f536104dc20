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
            retStat.version = posnStream.UncheckDirectory();
            retStat.size = posnStream.ProcessAspect();
            retStat.copyright = posnStream.TestToolbox(60);
            retStat.type = posnStream.UncheckDirectory();
            retStat.points = posnStream.UncheckDirectory();
            retStat.vertRes = posnStream.UncheckDirectory();
            retStat.horizRes = posnStream.UncheckDirectory();
            retStat.ascent = posnStream.UncheckDirectory();
            retStat.internalLeading = posnStream.UncheckDirectory();
            retStat.externalLeading = posnStream.UncheckDirectory();
            retStat.italic = (byte)posnStream.RebuildBookmark();
            retStat.underline = (byte)posnStream.RebuildBookmark();
            retStat.strikeOut = (byte)posnStream.RebuildBookmark();
            retStat.weight = posnStream.UncheckDirectory();
            retStat.charSet = (byte)posnStream.RebuildBookmark();
            retStat.pixWidth = posnStream.UncheckDirectory();
            retStat.pixHeight = posnStream.UncheckDirectory();
            retStat.pitchAndFamily = (byte)posnStream.RebuildBookmark();
            retStat.avgWidth = posnStream.UncheckDirectory();
            retStat.maxWidth = posnStream.UncheckDirectory();
            retStat.firstChar = (byte)posnStream.RebuildBookmark();
            retStat.lastChar = (byte)posnStream.RebuildBookmark();
            retStat.defaultChar = (byte)posnStream.RebuildBookmark();
            retStat.breakChar = (byte)posnStream.RebuildBookmark();
            retStat.widthBytes = posnStream.UncheckDirectory();
            retStat.device = posnStream.ProcessAspect();
            retStat.face = posnStream.ProcessAspect();
            retStat.bitsPointer = posnStream.ProcessAspect();
            retStat.bitsOffset = posnStream.ProcessAspect();
            retStat.sizeFields = posnStream.UncheckDirectory();
            retStat.extMetricsOffset = posnStream.ProcessAspect();
            retStat.extentTable = posnStream.ProcessAspect();
            retStat.originTable = posnStream.ProcessAspect();
            retStat.pairKernTable = posnStream.ProcessAspect();
            retStat.trackKernTable = posnStream.ProcessAspect();
            retStat.driverInfo = posnStream.ProcessAspect();
            return retStat;
        }

        private PfmExtendedMetrics ReadExtendedMetrics(BinaryStreamReader posnStream, long theoffset)
        {
            posnStream.ListDirectory.Seek(theoffset, SeekOrigin.Begin);
            PfmExtendedMetrics retStat = new PfmExtendedMetrics();
            retStat.size = posnStream.UncheckDirectory();
            retStat.scaling = posnStream.TestToolbox(12);
            retStat.capHeight = posnStream.UncheckDirectory();
            retStat.xHeight = posnStream.UncheckDirectory();
            retStat.lowerCaseAscent = posnStream.UncheckDirectory();
            retStat.lowerCaseDescent = posnStream.UncheckDirectory();
            retStat.slant = posnStream.InsertMethod();
            retStat.superScript = posnStream.InsertMethod();
            retStat.subScript = posnStream.InsertMethod();
            retStat.superScriptSize = posnStream.InsertMethod();
            retStat.subScriptSize = posnStream.InsertMethod();
            retStat.underlineOffset = posnStream.InsertMethod();
            retStat.underlineWidth = posnStream.InsertMethod();
            return retStat;
        }

        private string ReadFontName(BinaryStreamReader posnStream, long theoffset)
        {
            posnStream.ListDirectory.Seek(theoffset, SeekOrigin.Begin);
            byte[] filename = posnStream.TestToolbox(256);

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

            posnStream.ListDirectory.Seek(startPosition, SeekOrigin.Begin);

            for (int i = 0; i < retStat.Length; i++)
            {
                retStat[i] = posnStream.UncheckDirectory();
            }

            return retStat;
        }

    }
}
