using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the metrics of a font. All values are in glyph units, 1/1000 of the font size.
    /// </summary>
    public class PdfFontMetrics
    {
        private string fontName;
        private double ascent;
        private double descent;
        private double leading;
        private double capHeight;
        private double xHeight;
        private double stemV;
        private double stemH;
        private double averageWidth;
        private double maxWidth;
        private PdfStandardRectangle boundingBox;

        /// <summary>
        /// Widths by character code, filled when the metrics are read from a font dictionary.
        /// </summary>
        private double[] widths;
        private int firstCode;
        private double missingWidth;

        internal PdfFontMetrics(string fontName, double ascent, double descent, double leading, double capHeight, double xHeight,
            double stemV, double stemH, double averageWidth, double maxWidth, double[] fontBBox)
        {
            this.fontName = fontName;
            this.ascent = ascent;
            this.descent = descent;
            this.leading = leading;
            this.capHeight = capHeight;
            this.xHeight = xHeight;
            this.stemV = stemV;
            this.stemH = stemH;
            this.averageWidth = averageWidth;
            this.maxWidth = maxWidth;
            this.boundingBox = fontBBox != null && fontBBox.Length >= 4 ?
                new PdfStandardRectangle(fontBBox[0], fontBBox[1], fontBBox[2], fontBBox[3]) : new PdfStandardRectangle();
        }

        /// <summary>
        /// Gets the font name.
        /// </summary>
        public string FontName
        {
            get { return fontName; }
        }

        /// <summary>
        /// Gets the font ascent.
        /// </summary>
        public double Ascent
        {
            get { return ascent; }
        }

        /// <summary>
        /// Gets the font descent, a negative value.
        /// </summary>
        public double Descent
        {
            get { return descent; }
        }

        /// <summary>
        /// Gets the spacing between lines of text.
        /// </summary>
        public double Leading
        {
            get { return leading; }
        }

        /// <summary>
        /// Gets the height of flat capital letters.
        /// </summary>
        public double CapHeight
        {
            get { return capHeight; }
        }

        /// <summary>
        /// Gets the height of flat lowercase letters.
        /// </summary>
        public double XHeight
        {
            get { return xHeight; }
        }

        /// <summary>
        /// Gets the thickness of the dominant vertical stems.
        /// </summary>
        public double StemV
        {
            get { return stemV; }
        }

        /// <summary>
        /// Gets the thickness of the dominant horizontal stems.
        /// </summary>
        public double StemH
        {
            get { return stemH; }
        }

        /// <summary>
        /// Gets the average glyph width.
        /// </summary>
        public double AverageWidth
        {
            get { return averageWidth; }
        }

        /// <summary>
        /// Gets the maximum glyph width.
        /// </summary>
        public double MaxWidth
        {
            get { return maxWidth; }
        }

        /// <summary>
        /// Gets the font bounding box.
        /// </summary>
        public PdfStandardRectangle BoundingBox
        {
            get { return boundingBox; }
        }

        /// <summary>
        /// Returns the width of a character code; codes outside the known range get the missing width.
        /// </summary>
        internal double GetWidth(int code)
        {
            int index = code - firstCode;
            if (widths != null && index >= 0 && index < widths.Length)
            {
                return widths[index];
            }

            return missingWidth;
        }

        /// <summary>
        /// Reads the metrics of a font dictionary: /Widths from /FirstChar for simple fonts, /W and /DW
        /// of the descendant font for Type0 fonts, and the built-in tables for a standard font that has
        /// no /Widths. The encoding maps codes of a standard font to its WinAnsi-ordered widths.
        /// </summary>
        internal static PdfFontMetrics FromFontDictionary(PdfCosDictionary fontDictionary, PdfEncoding encoding)
        {
            if (fontDictionary == null)
            {
                return null;
            }

            string subtype = fontDictionary.GetString("/Subtype", "");
            string baseFont = fontDictionary.GetString("/BaseFont", "");
            PdfCosDictionary widthSource = fontDictionary;

            if (subtype == "/Type0")
            {
                PdfCosArray descendants = fontDictionary.GetArray("/DescendantFonts", null);
                widthSource = descendants != null && descendants.Length > 0 ? descendants[0] as PdfCosDictionary : null;
                if (widthSource == null)
                {
                    return null;
                }
            }

            PdfCosDictionary descriptor = widthSource[PdfNames.FontDescriptor] as PdfCosDictionary;
            int standardIndex = Array.IndexOf<string>(StandardFontMetrics.baseFontNames, baseFont);
            PdfFontMetrics metrics;

            if (descriptor == null && standardIndex >= 0)
            {
                metrics = new PdfFontMetrics(baseFont.Substring(1), StandardFontMetrics.ascents[standardIndex], StandardFontMetrics.descents[standardIndex], 0,
                    StandardFontMetrics.capHeights[standardIndex], StandardFontMetrics.xHeights[standardIndex], 0, 0,
                    StandardFontMetrics.avgWidths[standardIndex], 0, StandardFontMetrics.fontBBoxes[standardIndex]);
            }
            else
            {
                PdfCosArray bbox = descriptor != null ? descriptor.GetArray("/FontBBox", null) : null;
                metrics = new PdfFontMetrics(baseFont.Length > 0 ? baseFont.Substring(1) : "",
                    descriptor != null ? descriptor.GetNumber("/Ascent", 0) : 0,
                    descriptor != null ? descriptor.GetNumber("/Descent", 0) : 0,
                    descriptor != null ? descriptor.GetNumber("/Leading", 0) : 0,
                    descriptor != null ? descriptor.GetNumber("/CapHeight", 0) : 0,
                    descriptor != null ? descriptor.GetNumber("/XHeight", 0) : 0,
                    descriptor != null ? descriptor.GetNumber("/StemV", 0) : 0,
                    descriptor != null ? descriptor.GetNumber("/StemH", 0) : 0,
                    descriptor != null ? descriptor.GetNumber("/AvgWidth", 0) : 0,
                    descriptor != null ? descriptor.GetNumber("/MaxWidth", 0) : 0,
                    bbox != null ? bbox.ToDoubleArray() : null);
                metrics.missingWidth = descriptor != null ? descriptor.GetNumber("/MissingWidth", 0) : 0;
            }

            if (subtype == "/Type0")
            {
                metrics.LoadCidWidths(widthSource);
            }
            else if (widthSource.GetArray("/Widths", null) != null)
            {
                metrics.firstCode = widthSource.GetInt("/FirstChar", 0);
                metrics.widths = widthSource.GetArray("/Widths", null).ToDoubleArray();

                // Type 3 glyph widths are in glyph space; the font matrix scales them to text space.
                PdfCosArray fontMatrix = widthSource.GetArray("/FontMatrix", null);
                if (subtype == "/Type3" && fontMatrix != null && fontMatrix.Length > 0)
                {
                    double scale = fontMatrix.GetElementAsNumber(0) * 1000;
                    for (int i = 0; i < metrics.widths.Length; i++)
                    {
                        metrics.widths[i] *= scale;
                    }
                }
            }
            else if (standardIndex >= 0)
            {
                metrics.LoadStandardWidths(standardIndex, encoding);
            }

            return metrics;
        }

        /// <summary>
        /// Fills the widths of a standard font. Symbol and ZapfDingbats are indexed by code; the
        /// other faces by the WinAnsi code of the character that the font's encoding gives.
        /// </summary>
        private void LoadStandardWidths(int standardIndex, PdfEncoding encoding)
        {
            double[] table = StandardFontMetrics.charWidths[standardIndex];
            widths = new double[256];
            firstCode = 0;
            for (int code = 0; code < 256; code++)
            {
                int winAnsiCode = code;
                if (standardIndex < 12 && encoding != null && !(encoding is PdfWinAnsiEncoding))
                {
                    char[] chars = encoding.GetChars(code);
                    winAnsiCode = chars != null && chars.Length > 0 ? PdfWinAnsiEncoding.Instance.Encode(chars[0].ToString())[0] : 0;
                }
                widths[code] = table[winAnsiCode];
            }
        }

        /// <summary>
        /// Fills the widths of a CID font from /W, in its two forms: c [w1 w2 ...] and c1 c2 w.
        /// Codes with no entry get /DW, 1000 by default.
        /// </summary>
        private void LoadCidWidths(PdfCosDictionary cidFont)
        {
            missingWidth = cidFont.GetNumber("/DW", 1000);
            PdfCosArray w = cidFont.GetArray("/W", null);
            if (w == null)
            {
                return;
            }

            int maxCode = 0;
            for (int pass = 0; pass < 2; pass++)
            {
                int i = 0;
                while (i + 1 < w.Length)
                {
                    int first = (int)w.GetElementAsNumber(i);
                    PdfCosArray list = w[i + 1] as PdfCosArray;
                    if (list != null)
                    {
                        for (int k = 0; k < list.Length; k++)
                        {
                            SetCidWidth(pass, first + k, list.GetElementAsNumber(k), ref maxCode);
                        }
                        i += 2;
                    }
                    else
                    {
                        if (i + 2 >= w.Length)
                        {
                            break;
                        }
                        int last = (int)w.GetElementAsNumber(i + 1);
                        double width = w.GetElementAsNumber(i + 2);
                        for (int code = first; code <= last && code <= 0xFFFF; code++)
                        {
                            SetCidWidth(pass, code, width, ref maxCode);
                        }
                        i += 3;
                    }
                }

                if (pass == 0)
                {
                    // The first pass only finds the highest code, so the table is made once.
                    widths = new double[maxCode + 1];
                    for (int k = 0; k < widths.Length; k++)
                    {
                        widths[k] = missingWidth;
                    }
                }
            }
        }

        private void SetCidWidth(int pass, int code, double width, ref int maxCode)
        {
            if (code < 0 || code > 0xFFFF)
            {
                return;
            }

            if (pass == 0)
            {
                maxCode = Math.Max(maxCode, code);
            }
            else
            {
                widths[code] = width;
            }
        }
    }
}
