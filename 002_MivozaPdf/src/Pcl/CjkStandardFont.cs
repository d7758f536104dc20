/*
 * A fixed-pitch font for a built-in set of CJK faces, written as a Type0 composite font with a
 * single CIDFontType2 descendant. The face number indexes CjkStandardFontMetrics: baseFontNames by
 * the face number itself, and every other table by the face number divided by four, so each group
 * of four consecutive faces shares one row of descriptor, width and system data. Constructors set
 * fontFace and Size, build the dictionary, then LoadMetrics reads the descriptor back into
 * PdfFontMetrics; the dictionary constructor skips the build. Characters below 256 are 500 units
 * wide and all others 1000, and text is encoded as four hex digits per UTF-16 unit.
 */
using System;
using System.Text;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class CjkStandardFont : PdfFont
    {

        #region Private Fields

        /// <summary>
        /// Selects the rows of the metric tables; changing it through FontFace rebuilds the
        /// dictionary and the metrics.
        /// </summary>
        private CjkFontFace fontFace;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CjkStandardFont" /> class.
        /// </summary>
        /// <param name="standardFontFace">The standard font face.</param>
        /// <param name="size">The size of the PDF font in points.</param>
        internal CjkStandardFont(PdfStandardFontFace standardFontFace, double size)
        {
            int fontIndex = (int)standardFontFace;
            // PdfStandardFontFace values for these faces sit 100 above the matching
            // CjkFontFace values.
            fontFace = (CjkFontFace)(fontIndex - 100);
            Size = size;
            // fontFace must be set before CreateFontDictionary reads it, and LoadMetrics reads the
            // new FontDictionary, so the order of these steps matters.
            FontDictionary = CreateFontDictionary();
            LoadMetrics();
        }

        internal CjkStandardFont(CjkFontFace genericFontFace, double size)
        {

            fontFace = genericFontFace;
            Size = size;
            FontDictionary = CreateFontDictionary();
            LoadMetrics();
        }

        /// <summary>
        /// fontFace keeps its default value here, so CapHeight reads the table row for that
        /// default face.
        /// </summary>
        internal CjkStandardFont(PdfCosDictionary fontDictionary)
        {
            // LoadMetrics expects a /DescendantFonts array whose first entry holds a
            // /FontDescriptor dictionary.
            FontDictionary = fontDictionary;
            LoadMetrics();
        }
        #endregion

        #region Internal Properties

        internal CjkFontFace FontFace
        {
            get { return fontFace; }
            // Rebuilds only when the face actually changes. The new dictionary replaces the old
            // one, so a reference to the previous FontDictionary no longer belongs to this font.
            set { if (value != fontFace) { fontFace = value; FontDictionary = CreateFontDictionary(); LoadMetrics(); } }
        }

        #endregion

        #region Internal Voids

        internal override double GetCharWidth(char character)
        {
            return GetFixedCharWidth(character);
        }

        internal double GetFixedCharWidth(char character)
        {
            return character < 256 ? 500 : 1000;
        }

        /// <summary>
        /// Builds three levels: a Type0 parent with the CMap name as /Encoding, a /DescendantFonts
        /// array holding one CIDFontType2 dictionary, and that dictionary's font descriptor. For
        /// face 5, the names come from baseFontNames[5] and all other values from row 1.
        /// </summary>
        private PdfCosDictionaryContainer CreateFontDictionary()
        {
            int genericFontId = (int)fontFace;
            int genericFontIdDiv4 = genericFontId / 4;

            PdfCosDictionary panoseDict = new PdfCosDictionary();
            // The fourth systemInfo entry of the row is stored as /Panose inside the dictionary
            // placed under /Style.
            panoseDict[PdfNames.Panose] = new PdfCosString(CjkStandardFontMetrics.systemInfo[genericFontIdDiv4][3]);

            PdfCosDictionaryContainer fontDescriptorDict = new PdfCosDictionaryContainer();
            fontDescriptorDict[PdfNames.Type] = PdfNames.FontDescriptor;
            fontDescriptorDict[PdfNames.FontName] = new PdfCosName(CjkStandardFontMetrics.baseFontNames[genericFontId]);
            fontDescriptorDict[PdfNames.Flags] = new PdfCosNumber(CjkStandardFontMetrics.flags[genericFontIdDiv4]);
            // The bounding box is stored as raw text, which LoadMetrics later splits and parses
            // back into numbers.
            fontDescriptorDict[PdfNames.FontBBox] = new PdfCosRawValue(CjkStandardFontMetrics.fontBBoxes[genericFontIdDiv4]);
            fontDescriptorDict[PdfNames.ItalicAngle] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][0]);
            fontDescriptorDict[PdfNames.Ascent] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][1]);
            fontDescriptorDict[PdfNames.Descent] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][2]);
            fontDescriptorDict[PdfNames.Leading] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][3]);
            fontDescriptorDict[PdfNames.CapHeight] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][4]);
            fontDescriptorDict[PdfNames.XHeight] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][5]);
            fontDescriptorDict[PdfNames.StemV] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][6]);
            fontDescriptorDict[PdfNames.StemH] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][7]);
            fontDescriptorDict[PdfNames.AvgWidth] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][8]);
            fontDescriptorDict[PdfNames.MaxWidth] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][9]);
            fontDescriptorDict[PdfNames.MissingWidth] = new PdfCosNumber(CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][10]);
            fontDescriptorDict[PdfNames.Style] = panoseDict;

            PdfCosDictionary cidSysInfoDict = new PdfCosDictionary();
            cidSysInfoDict[PdfNames.Registry] = new PdfCosString(CjkStandardFontMetrics.systemInfo[genericFontIdDiv4][0]);
            cidSysInfoDict[PdfNames.Ordering] = new PdfCosString(CjkStandardFontMetrics.systemInfo[genericFontIdDiv4][1]);
            cidSysInfoDict[PdfNames.Supplement] = new PdfCosRawValue(CjkStandardFontMetrics.systemInfo[genericFontIdDiv4][2]);

            PdfCosDictionaryContainer descendantFontDict = new PdfCosDictionaryContainer();
            descendantFontDict[PdfNames.Type] = PdfNames.Font;
            descendantFontDict[PdfNames.Subtype] = PdfNames.CIDFontType2;
            descendantFontDict[PdfNames.BaseFont] = new PdfCosName(CjkStandardFontMetrics.baseFontNames[genericFontId]);
            descendantFontDict[PdfNames.CIDSystemInfo] = cidSysInfoDict;
            descendantFontDict[PdfNames.FontDescriptor] = fontDescriptorDict;
            descendantFontDict[PdfNames.W] = new PdfCosRawValue(CjkStandardFontMetrics.widthArrays[genericFontIdDiv4]);
            // /DW gives width 1000 to any CID not listed in the raw /W array.
            descendantFontDict[PdfNames.DW] = new PdfCosNumber(1000);

            PdfCosDictionaryContainer parentFontDict = new PdfCosDictionaryContainer();
            parentFontDict[PdfNames.Type] = PdfNames.Font;
            parentFontDict[PdfNames.Subtype] = PdfNames.Type0;
            parentFontDict[PdfNames.Encoding] = new PdfCosName(CjkStandardFontMetrics.cmapNames[genericFontIdDiv4]);
            parentFontDict[PdfNames.BaseFont] = new PdfCosName(CjkStandardFontMetrics.baseFontNames[genericFontId]);

            PdfCosArray descendantFontArray = new PdfCosArray();
            descendantFontArray.Add(descendantFontDict);
            parentFontDict[PdfNames.DescendantFonts] = descendantFontArray;

            return parentFontDict;
        }

        /// <summary>
        /// Reads metrics back from the dictionary so built and loaded fonts go through the same
        /// path. The font name loses its leading slash and is unescaped; a missing /FontName
        /// becomes "/" and then an empty name. A /FontBBox array is used as is. Raw bounding-box
        /// text is used only if it splits into exactly four parts, and [0 0 1000 1000] is the
        /// fallback. Missing numeric entries read as 0.
        /// </summary>
        private void LoadMetrics()
        {
            var descArray = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
            var descDict = descArray[0] as PdfCosDictionary;
            var fontDescDict = descDict[PdfNames.FontDescriptor] as PdfCosDictionary;
            var fontName = PdfByteUtility.UnescapeName(fontDescDict.GetString("/FontName", "/").Substring(1));
            var fontBBox = fontDescDict[PdfNames.FontBBox] as PdfCosArray;
            var fontBBoxTextObj = fontDescDict[PdfNames.FontBBox] as PdfCosRawValue;
            if (fontBBox == null && fontBBoxTextObj != null)
            {
                var fontBBoxPartsStr = fontBBoxTextObj.Text.Split(new[] { ' ', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                if (fontBBoxPartsStr.Length == 4)
                {
                    fontBBox = new PdfCosArray();
                    double fontBBoxPartNum = 0;
                    for (int i = 0; i < fontBBoxPartsStr.Length; i++)
                    {
                        // TryParse leaves 0 in the output on failure, so an unparsable part
                        // becomes 0 rather than stopping the load.
                        double.TryParse(fontBBoxPartsStr[i], NumberStyles.Float, CultureInfo.InvariantCulture, out fontBBoxPartNum);
                        fontBBox.Add(new PdfCosNumber(fontBBoxPartNum));
                    }
                }
            }
            if (fontBBox == null)
            {
                var fontBBoxArr = new double[4] { 0, 0, 1000, 1000 };
                fontBBox = new PdfCosArray(fontBBoxArr);
            }
            var ascent = fontDescDict.GetNumber("/Ascent", 0);
            var descent = fontDescDict.GetNumber("/Descent", 0);
            var leading = fontDescDict.GetNumber("/Leading", 0);
            var capHeight = fontDescDict.GetNumber("/CapHeight", 0);
            var xHeight = fontDescDict.GetNumber("/XHeight", 0);
            var stemV = fontDescDict.GetNumber("/StemV", 0);
            var stemH = fontDescDict.GetNumber("/StemH", 0);
            var avgWidth = fontDescDict.GetNumber("/AvgWidth", 0);
            var maxWidth = fontDescDict.GetNumber("/MaxWidth", 0);
            fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, fontBBox.ToDoubleArray());
        }

        #endregion

        /// <summary>
        /// Read from the metrics table for the current face, not from the dictionary. For example,
        /// a table value of 700 at Size 12 gives 12*700/1000 = 8.4.
        /// </summary>
        internal override double CapHeight
        {
            get
            {
                int genericFontId = (int)fontFace;
                int genericFontIdDiv4 = genericFontId / 4;
                return (Size * CjkStandardFontMetrics.descriptorValues[genericFontIdDiv4][4] / (double)1000);
            }
        }

        /// <summary>
        /// The line height equals the font size.
        /// </summary>
        internal override double LineHeight
        {
            get { return Size; }
        }


        internal override bool IsSimpleFont
        {
            get { return false; }
        }

        /// <summary>
        /// Fits character by character, with no word breaks, so a line can end in the middle of a
        /// word. When a CR or LF is reached, the result is its index plus one, so the break
        /// character is consumed; of a CR LF pair, only the CR is counted. Otherwise the result is
        /// the number of characters that fit. For example, with width 20, Size 10 and 500-unit
        /// characters, "ABCDE" gives 4, "AB\nCD" gives 3, and empty text gives 0.
        /// </summary>
        protected internal override int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
        {
            int len = text.Length;
            int realTextLen = 0;
            int textLen = 0;
            int lastSpacePos = 0;
            int returnPos = -1;
            double textWidth = 0.0, charWidth = 0;
            int result = 0;

            char[] seps = { ' ', '\r', '\n' };

            for (; realTextLen < len; realTextLen++)
            {
                textLen = realTextLen;
                if (text[realTextLen] == ' ')
                {
                    lastSpacePos = realTextLen;
                }
                if (text[realTextLen] == '\r' || text[realTextLen] == '\n')
                {
                    returnPos = realTextLen;
                    break;
                }
                charWidth = GetCharWidth(text[realTextLen]) * Size / 1000;
                if (textWidth + charWidth > width)
                {
                    break;
                }
                textWidth += charWidth;
            }
            if (returnPos == realTextLen)
            {
                // latest String was last in line.
                result = returnPos + 1;
            }
            else if (textLen == realTextLen || realTextLen == len)
            {
                // latest String was last in line.
                // or all text end.
                result = realTextLen;
            }
            else if (textLen == 0)
            {
                if (lastSpacePos == 0)
                {
                    // really long text line, just cut it.
                    int returnChar = text.IndexOfAny(seps, lastSpacePos);
                    if (returnChar == -1)
                    {
                        result = text.Length;
                    }
                    else
                    {
                        result = returnChar + 1;
                    }
                }
                else
                {
                    result = lastSpacePos + 1;
                }
            }
            else
            {
                result = textLen + 1;
            }

            return result;
        }


        internal override byte[] EncodeTextOperand(string text)
        {
            var result = new StringBuilder("<");

            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                result.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (c >> 8) & 0xFF, c & 0xFF);
            }
            result.Append(">");
            var result2 = PdfWinAnsiEncoding.Instance.Encode(result.ToString());
            return result2;
        }


        /// <summary>
        /// The spacing value comes from the unescaped text width. Before each space's hex digits,
        /// the hex string is closed, "-" and the value are written, and the string is reopened. For
        /// example, "A B" with width 30, measured width 20, Size 10 and one space gives j = 1000,
        /// producing "&lt;0041&gt;-1000&lt;00200042&gt;". Text with no spaces becomes a single hex
        /// string.
        /// </summary>
        internal override byte[] EncodeJustifiedText(string text, double width)
        {
            byte[] result = null;
            int jResult = 0;
            for (int i = 0; i < text.Length; i++)
                if (text[i] == ' ') jResult++;
            string jString = @"";
            if (jResult > 0)
            {
                double j = 1000 * (width - GetTextWidth(text)) / ((double)(jResult)) / Size;
                jString = ">" + "-" + String.Format(CultureInfo.InvariantCulture, "{0:0.######}", j) + "<";
            }
            var sb = new StringBuilder("<");
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ') sb.Append(jString);
                var c = text[i];
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (c >> 8) & 0xFF, c & 0xFF);
            }
            sb.Append(">");
            result = PdfWinAnsiEncoding.Instance.Encode(sb.ToString());
          
            return result;
        }
    }
}
