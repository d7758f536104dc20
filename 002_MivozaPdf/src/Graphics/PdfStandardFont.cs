/*
 * Models a PDF font for a standard face, keeping its font dictionary, text encoder and metrics in
 * step with the chosen face. Each public constructor and the FontFace setter call
 * CreateFontDictionary, which either writes a Type1 dictionary from the static StandardFontMetrics
 * tables or, for face numbers of 100 and above, hands the work to a CjkStandardFont held in
 * extendedFont. CreateFontDictionary then calls LoadMetrics, so metrics always follow the current
 * face. Bold and Italic do not keep separate flags for the face; their setters map the face to its
 * bold or italic sibling and assign it through FontFace, which rebuilds everything. Every metric
 * and encoding member branches on whether extendedFont is null.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    ///  Represents a PDF standard font.
    /// </summary>
    public class PdfStandardFont : PdfFont
    {
        internal PdfStandardFont(PdfCosDictionary pdfCosDictionary)
        {
            // The loaded dictionary is adopted as is rather than rebuilt; a later change of
            // FontFace, Bold or Italic replaces it with a generated one.
            FontDictionary = pdfCosDictionary;

            // A missing /BaseFont yields null, so no branch below matches; an unknown name does
            // the same, and fontFace then keeps its default value.
            string baseFont = pdfCosDictionary.GetString("/BaseFont", null);
            if (baseFont == "/Helvetica")
            {
                fontFace = PdfStandardFontFace.Helvetica;
            }
            else if (baseFont == "/Helvetica-Bold")
            {
                fontFace = PdfStandardFontFace.HelveticaBold;
            }
            else if (baseFont == "/Helvetica-Oblique")
            {
                fontFace = PdfStandardFontFace.HelveticaItalic;
            }
            else if (baseFont == "/Helvetica-BoldOblique")
            {
                fontFace = PdfStandardFontFace.HelveticaBoldItalic;
            }
            else if (baseFont == "/Times-Roman")
            {
                fontFace = PdfStandardFontFace.TimesRoman;
            }
            else if (baseFont == "/Times-Bold")
            {
                fontFace = PdfStandardFontFace.TimesRomanBold;
            }
            else if (baseFont == "/Times-Italic")
            {
                fontFace = PdfStandardFontFace.TimesRomanItalic;
            }
            else if (baseFont == "/Times-BoldItalic")
            {
                fontFace = PdfStandardFontFace.TimesRomanBoldItalic;
            }
            else if (baseFont == "/Courier")
            {
                fontFace = PdfStandardFontFace.Courier;
            }
            else if (baseFont == "/Courier-Bold")
            {
                fontFace = PdfStandardFontFace.CourierBold;
            }
            else if (baseFont == "/Courier-Oblique")
            {
                fontFace = PdfStandardFontFace.CourierItalic;
            }
            else if (baseFont == "/Courier-BoldOblique")
            {
                fontFace = PdfStandardFontFace.CourierBoldItalic;
            }
            else if (baseFont == "/Symbol")
            {
                fontFace = PdfStandardFontFace.Symbol;
            }
            else if (baseFont == "/ZapfDingbats")
            {
                fontFace = PdfStandardFontFace.ZapfDingbats;
            }

            // extendedFont has not been assigned on this path, so LoadMetrics reads the static
            // tables for the face picked above.
            LoadMetrics();
        }

        /// <summary>
        /// Creates a new instance of PDF standard font.
        /// </summary>
        public PdfStandardFont()
            : this(PdfStandardFontFace.Helvetica, 10)
        {
        }

        /// <summary>
        /// Creates a new instance of PDF standard font.
        /// </summary>
        public PdfStandardFont(PdfStandardFont font)
        {
            this.Size = font.Size;
            // The face is written to the field, bypassing the FontFace setter, so no dictionary is
            // built yet. When the Italic and Bold setters run next, the face already matches, so
            // they only record the flags in the base class.
            this.fontFace = font.FontFace;
            this.Italic = font.Italic;
            this.Bold = font.Bold;
            this.Underline = font.Underline;
            this.Strikethrough = font.Strikethrough;

            // The dictionary is built once, after Size and the face are both copied, so an
            // extended face is created with the copied size.
            FontDictionary = CreateFontDictionary();
        }

        /// <summary>
        /// Creates a new instance of PDF standard font.
        /// </summary>
        /// <param name="fontFace">A <see cref="PdfStandardFontFace"/> value.</param>
        /// <param name="size">Size in points.</param>
        public PdfStandardFont(PdfStandardFontFace fontFace, double size)
        {
            // Size is set before CreateFontDictionary because faces numbered 100 and above pass
            // Size into the CjkStandardFont they create.
            this.Size = size;
            this.fontFace = fontFace;

            this.Underline = false;
            this.Strikethrough = false;
            FontDictionary = CreateFontDictionary();
        }

        /// <summary>
        /// Null for table-based faces. It is set only by CreateFontDictionary and decides which
        /// branch every metric and encoding member takes.
        /// </summary>
        private CjkStandardFont extendedFont;
        private PdfStandardFontFace fontFace;

        /// <summary>
        /// Gets or sets standard font face.
        /// </summary>
        public PdfStandardFontFace FontFace
        {
            get { return fontFace; }
            set
            {
                // Assigning the current face again keeps the existing dictionary, encoder and
                // metrics untouched.
                if (this.fontFace != value)
                {
                    this.fontFace = value;
                    // The rebuild replaces extendedFont, the encoder, the metrics and the
                    // dictionary object; the previous dictionary object is not changed.
                    FontDictionary = CreateFontDictionary();
                }
            }
        }

        /// <summary>
        /// Gets or sets if font is Bold font weight. This property interact with <see cref="FontFace"/> property.
        /// </summary>
        public override bool Bold
        {
            get
            {
                // Starts at true and clears it only for the listed regular and italic faces and
                // the two symbol faces, so every other face value reports bold.
                bool result = true;
                switch (fontFace)
                {
                    case PdfStandardFontFace.Helvetica:
                    case PdfStandardFontFace.HelveticaItalic:
                    case PdfStandardFontFace.TimesRoman:
                    case PdfStandardFontFace.TimesRomanItalic:
                    case PdfStandardFontFace.Courier:
                    case PdfStandardFontFace.CourierItalic:
                    case PdfStandardFontFace.Symbol:
                    case PdfStandardFontFace.ZapfDingbats:
                        result = false;
                        break;
                }

                return result;
            }
            set
            {
                // The flag is recorded in the base class first, even when the face cannot change,
                // such as for Symbol.
                base.Bold = value;
                // Starting from the current face means any face without a case below keeps its
                // face unchanged.
                PdfStandardFontFace currentFontFace = fontFace;

                switch (fontFace)
                {
                    case PdfStandardFontFace.Helvetica:
                        if (value)
                        {
                            // For example, HelveticaItalic with value true becomes
                            // HelveticaBoldItalic, while HelveticaItalic with false stays as it
                            // is.
                            currentFontFace = PdfStandardFontFace.HelveticaBold;
                        }
                        break;
                    case PdfStandardFontFace.HelveticaBold:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.Helvetica;
                        }
                        break;
                    case PdfStandardFontFace.HelveticaItalic:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.HelveticaBoldItalic;
                        }
                        break;
                    case PdfStandardFontFace.HelveticaBoldItalic:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.HelveticaItalic;
                        }
                        break;
                    case PdfStandardFontFace.Courier:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.CourierBold;
                        }
                        break;
                    case PdfStandardFontFace.CourierBold:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.Courier;
                        }
                        break;
                    case PdfStandardFontFace.CourierItalic:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.CourierBoldItalic;
                        }
                        break;
                    case PdfStandardFontFace.CourierBoldItalic:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.CourierItalic;
                        }
                        break;
                    case PdfStandardFontFace.TimesRoman:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.TimesRomanBold;
                        }
                        break;
                    case PdfStandardFontFace.TimesRomanBold:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.TimesRoman;
                        }
                        break;
                    case PdfStandardFontFace.TimesRomanItalic:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.TimesRomanBoldItalic;
                        }
                        break;
                    case PdfStandardFontFace.TimesRomanBoldItalic:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.TimesRomanItalic;
                        }
                        break;
                    case PdfStandardFontFace.Symbol:
                    case PdfStandardFontFace.ZapfDingbats:
                        // weight of these fonts cannot be changed
                        currentFontFace = fontFace;
                        break;
                }

                // Only a changed face goes through FontFace, whose setter rebuilds the dictionary
                // and metrics for the new face.
                if (currentFontFace != fontFace)
                {
                    FontFace = currentFontFace;
                }
            }
        }

        /// <summary>
        /// Gets or sets is font Italic font style. This property interact with <see cref="FontFace"/> property.
        /// </summary>
        public override bool Italic
        {
            get
            {
                // Mirrors the Bold getter: only the listed upright faces and the two symbol faces
                // report false.
                bool result = true;
                switch (fontFace)
                {
                    case PdfStandardFontFace.Helvetica:
                    case PdfStandardFontFace.HelveticaBold:
                    case PdfStandardFontFace.TimesRoman:
                    case PdfStandardFontFace.TimesRomanBold:
                    case PdfStandardFontFace.Courier:
                    case PdfStandardFontFace.CourierBold:
                    case PdfStandardFontFace.Symbol:
                    case PdfStandardFontFace.ZapfDingbats:
                        result = false;
                        break;
                }

                return result;
            }
            set
            {
                // As in Bold, the base flag is stored before the face is mapped.
                base.Italic = value;
                PdfStandardFontFace currentFontFace = fontFace;

                switch (fontFace)
                {
                    case PdfStandardFontFace.Helvetica:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.HelveticaItalic;
                        }
                        break;
                    case PdfStandardFontFace.HelveticaBold:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.HelveticaBoldItalic;
                        }
                        break;
                    case PdfStandardFontFace.HelveticaItalic:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.Helvetica;
                        }
                        break;
                    case PdfStandardFontFace.HelveticaBoldItalic:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.HelveticaBold;
                        }
                        break;
                    case PdfStandardFontFace.Courier:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.CourierItalic;
                        }
                        break;
                    case PdfStandardFontFace.CourierBold:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.CourierBoldItalic;
                        }
                        break;
                    case PdfStandardFontFace.CourierItalic:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.Courier;
                        }
                        break;
                    case PdfStandardFontFace.CourierBoldItalic:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.CourierBold;
                        }
                        break;
                    case PdfStandardFontFace.TimesRoman:
                        if (value)
                        {
                            currentFontFace = PdfStandardFontFace.TimesRomanItalic;
                        }
                        break;
                    case PdfStandardFontFace.TimesRomanBold:
                        if (value)
                        {
                            // For example, TimesRomanBold with value true becomes
                            // TimesRomanBoldItalic, keeping the weight and adding the slant.
                            currentFontFace = PdfStandardFontFace.TimesRomanBoldItalic;
                        }
                        break;
                    case PdfStandardFontFace.TimesRomanItalic:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.TimesRoman;
                        }
                        break;
                    case PdfStandardFontFace.TimesRomanBoldItalic:
                        if (!value)
                        {
                            currentFontFace = PdfStandardFontFace.TimesRomanBold;
                        }
                        break;
                    case PdfStandardFontFace.Symbol:
                    case PdfStandardFontFace.ZapfDingbats:
                        // italicity of these fonts cannot be changed
                        currentFontFace = fontFace;
                        break;
                }

                if (currentFontFace != fontFace)
                {
                    // Assigning through the property, not the field, is what rebuilds the
                    // dictionary and metrics.
                    FontFace = currentFontFace;
                }
            }
        }

        internal override double GetCharWidth(char ch)
        {
            if (extendedFont == null)
            {
                // try to get from standard font static metrics data
                byte[] chars = PdfWinAnsiEncoding.Instance.Encode(ch.ToString());
                // The face number picks the table row. The character is encoded to WinAnsi bytes,
                // and the first byte picks the column, so characters outside that encoding take
                // whatever byte the encoder produces.
                return StandardFontMetrics.charWidths[(int)fontFace][chars[0]];
            }

            // Extended faces take their widths from the CjkStandardFont instead of the tables.
            return extendedFont.GetFixedCharWidth(ch);
        }

        internal override double CapHeight
        {
            get
            {
                if (extendedFont == null)
                {
                    // The table holds the cap height in thousandths of the font size. For example,
                    // a value of 700 at size 10 gives 10 * 700 / 1000 = 7.
                    return Size * StandardFontMetrics.capHeights[(int)fontFace] / 1000;
                }

                return extendedFont.CapHeight;
            }
        }

        internal override double LineHeight
        {
            get
            {
                if (extendedFont == null)
                {
                    // Table-based faces use the font size as the line height, so a size of 10
                    // gives 10.
                    return Size;
                }

                return extendedFont.LineHeight;
            }
        }

        internal override bool IsSimpleFont
        {
            get
            {
                if (extendedFont == null)
                {
                    // Table-based faces are always simple fonts; extended faces report their own
                    // answer.
                    return true;
                }

                return extendedFont.IsSimpleFont;
            }
        }

        /// <summary>
        /// Builds the font dictionary for the current face. Faces numbered below 100 are written
        /// directly as Type1 fonts from the static tables; faces at 100 or above are delegated to a
        /// CjkStandardFont, whose dictionary and metrics are reused. In both branches the text encoder
        /// is replaced to match.
        /// </summary>
        private PdfCosDictionaryContainer CreateFontDictionary()
        {
            PdfCosDictionaryContainer pdfCosDictionaryContainer = null;

            // The enum's numeric value is both the branch selector and the index into every
            // StandardFontMetrics table.
            int fontFaceIndex = (int)fontFace;

            if (fontFaceIndex < 100)
            {
                // Clearing extendedFont matters when switching from an extended face back to a
                // table face, or the metric members would keep reading the old CjkStandardFont.
                extendedFont = null;
                pdfCosDictionaryContainer = new PdfCosDictionaryContainer();
                pdfCosDictionaryContainer[PdfNames.Type] = PdfNames.Font;
                pdfCosDictionaryContainer[PdfNames.Subtype] = PdfNames.Type1;

                // Faces numbered 12 to 99 get no /Encoding entry, so their dictionaries leave the
                // font's built-in encoding in effect.
                if (fontFaceIndex < 12)
                {
                    pdfCosDictionaryContainer[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                }

                // The table's base font name becomes the /BaseFont value for the face.
                pdfCosDictionaryContainer[PdfNames.BaseFont] = new PdfCosName(StandardFontMetrics.baseFontNames[fontFaceIndex]);
                // A fresh WinAnsi encoder is installed to match the /Encoding written for the
                // table faces.
                encoding = new PdfWinAnsiEncoding();
            }
            else
            {
                // The extended font is created with the current Size, which is why the
                // constructors set Size before this call.
                extendedFont = new CjkStandardFont(fontFace, Size);
                // The `as` cast yields null if the extended font's dictionary is not a
                // PdfCosDictionaryContainer.
                pdfCosDictionaryContainer = extendedFont.FontDictionary as PdfCosDictionaryContainer;
                // Extended faces use Identity-H, so text is encoded as glyph codes instead of
                // single WinAnsi bytes.
                encoding = new PdfIdentityHEncoding();
            }
            // Metrics are reloaded here, after extendedFont is settled, so they match the branch
            // just taken.
            LoadMetrics();
            return pdfCosDictionaryContainer;
        }

        /// <summary>
        /// Fills fontMetrics from the static tables indexed by the face number, or copies them from
        /// extendedFont when it exists. Leading, stemV, stemH and the maximum width are always 0 for
        /// the table-based faces.
        /// </summary>
        private void LoadMetrics()
        {
            if (extendedFont == null)
            {
                int fontFaceIndex = (int)fontFace;

                // The first character of the table's name is dropped, and the rest is stored as
                // the metrics font name.
                string baseFont = StandardFontMetrics.baseFontNames[fontFaceIndex].Substring(1);
                double[] fontBBox = StandardFontMetrics.fontBBoxes[fontFaceIndex];
                double ascent = StandardFontMetrics.ascents[fontFaceIndex];
                double descent = StandardFontMetrics.descents[fontFaceIndex];
                double leading = 0;
                double capHeight = StandardFontMetrics.capHeights[fontFaceIndex];
                double xHeight = StandardFontMetrics.xHeights[fontFaceIndex];
                double stemV = 0;
                double stemH = 0;
                double avgWidth = StandardFontMetrics.avgWidths[fontFaceIndex];

                // The zero passed before the bounding box is the maximum width noted in the
                // summary.
                fontMetrics = new PdfFontMetrics(baseFont, ascent, descent, leading, capHeight, xHeight,
                    stemV, stemH, avgWidth, 0, fontBBox);
            }
            else
            {
                // Extended faces share the CjkStandardFont's metrics object instead of building
                // their own.
                fontMetrics = extendedFont.Metrics;
            }
        }

        /// <summary>
        /// For table-based faces the text is passed through EscapeText and wrapped in
        /// parentheses, which forms a PDF literal string, before it is encoded to bytes.
        /// </summary>
        internal override byte[] EncodeTextOperand(string text)
        {
            if (extendedFont == null)
            {
                // The parentheses are added after escaping, so they stay as the string's
                // delimiters while matching characters inside the text are escaped.
                text = "(" + EscapeText(text) + ")";
                // The shared WinAnsi instance is used here instead of the encoding field,
                // producing one byte per character for the operand.
                return PdfWinAnsiEncoding.Instance.Encode(text);
            }

            // Extended faces build their operand themselves, in line with the Identity-H encoder
            // chosen in CreateFontDictionary.
            return extendedFont.EncodeTextOperand(text);
        }
    }
}
