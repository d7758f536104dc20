/*
 * Abstract base for the library's fonts. It holds size, style flags, rendering mode, encoding,
 * metrics and the font's COS dictionary, and builds text measuring, line fitting and justified
 * encoding on a per-character width that derived types must supply. GetTextWidth sums GetCharWidth
 * and scales it by Size, and both GetFittedTextLength and EncodeJustifiedText call it, so a font
 * that does not override GetCharWidth throws NotSupportedException from all three. BaseFont and
 * UntaggedBaseFont read FontDictionary, so it must be set before either is used. FromDictionary
 * chooses a concrete font type for a font dictionary read from a document.
 */
using System;
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Base for all fonts. Derived types supply per-character widths (GetCharWidth) and string
    /// encoding (EncodeTextOperand), and the base virtuals throw NotSupportedException until overridden.
    /// </summary>
    public abstract class PdfFont
    {

        /// <summary>
        /// Set once by the constructor to a slash, six random uppercase letters and a plus sign,
        /// for example "/QKZMAB+".
        /// </summary>
        protected string label;
        #region Private Fields       

        private global::Mivoza.Pdf.Graphics.Text.PdfTextRenderingMode textRenderingMode = global::Mivoza.Pdf.Graphics.Text.PdfTextRenderingMode.Default;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFont" /> class.
        /// </summary>
        internal PdfFont()
        {

            // The seed adds the 16 bytes of a new Guid, each weighted by a power of two from 2^15
            // down to 2^0, to the tick count, so the seed varies even between fonts created in the
            // same tick.
            var randomBytes = Guid.NewGuid().ToByteArray();
            var seed = 0;
            for (var i = 0; i < randomBytes.Length; i++)
            {
                seed += (int)randomBytes[i] * (1 << (15 - i));
            }

            var rnd = new Random(Environment.TickCount + seed);
            // Next(26) yields 0 to 25, and adding 65 maps that onto the code points of 'A' to 'Z'.
            var v1 = rnd.Next(26) + 65;
            var v2 = rnd.Next(26) + 65;
            var v3 = rnd.Next(26) + 65;
            var v4 = rnd.Next(26) + 65;
            var v5 = rnd.Next(26) + 65;
            var v6 = rnd.Next(26) + 65;

            // Invariant culture keeps the formatting independent of the current culture; the
            // letters are cast to char so they print as letters, not numbers.
            label = String.Format(global::System.Globalization.CultureInfo.InvariantCulture, "/{0}{1}{2}{3}{4}{5}+", (char)v1, (char)v2, (char)v3, (char)v4, (char)v5, (char)v6);

        }



        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets a value indicating the text rendering mode for text drawing.
        /// </summary>
        /// <value>
        /// The text rendering mode.
        /// </value>
        public global::Mivoza.Pdf.Graphics.Text.PdfTextRenderingMode TextRenderingMode
        {
            get { return textRenderingMode; }
            set { textRenderingMode = value; }
        }



        protected global::Mivoza.Pdf.Core.Encodings.PdfEncoding encoding;
        internal global::Mivoza.Pdf.Core.Encodings.PdfEncoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }

        /// <summary>
        /// Gets the font metrics.
        /// </summary>
        public PdfFontMetrics Metrics
        {
            get { return fontMetrics; }
        }

        #endregion

        #region Internal Properties


        private global::Mivoza.Pdf.Core.Cos.PdfCosDictionary fontDictionary;
        internal global::Mivoza.Pdf.Core.Cos.PdfCosDictionary FontDictionary
        {
            get { return fontDictionary; }
            set { fontDictionary = value; }
        }

        /// <summary>
        /// Drops everything up to and including the first '+' and puts the leading slash back,
        /// because the substring starts after the '+'. For example, "/ABCDEF+Arial" becomes
        /// "/Arial", and a name with no '+' is returned unchanged.
        /// </summary>
        internal string UntaggedBaseFont
        {
            get
            {
                string fontName = BaseFont;
                int plusIndex = fontName.IndexOf("+");
                if (plusIndex >= 0) fontName = "/" + fontName.Substring(plusIndex + 1);
                return fontName;
            }
        }
        protected PdfFontMetrics fontMetrics;


        internal string BaseFont
        {
            // Needs FontDictionary to be set. A dictionary without /BaseFont yields an empty string.
            get { return fontDictionary.GetString("/BaseFont", ""); }
        }

        /// <summary>
        /// CapHeight, LineHeight and IsSimpleFont throw NotSupportedException unless a derived font
        /// overrides them.
        /// </summary>
        internal virtual double CapHeight
        {
            get { throw new global::System.NotSupportedException(); }
        }

        internal virtual double LineHeight
        {
            get { throw new global::System.NotSupportedException(); }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Encodes a string for display using a specific font face and font size
        /// </summary>
        /// <param name="text">The text to encode.</param>
        /// <returns>Encoded string</returns>
        public virtual byte[] EncodeString(string text)
        {
            // Null is rejected here, before EncodeTextOperand sees it.
            if (text == null) throw new global::System.ArgumentNullException("text");
            var textBytes = EncodeTextOperand(text);
            // Drops the first and last byte of EncodeTextOperand's output, which are the string
            // delimiters. EncodeTextOperand must therefore return at least two bytes, or the array length
            // goes negative and this throws.
            var encodedTextBytes = new byte[textBytes.Length - 2];
            global::System.Array.Copy(textBytes, 1, encodedTextBytes, 0, encodedTextBytes.Length);
            return encodedTextBytes;
        }

        #endregion

        #region Internal Properties

        internal virtual bool IsSimpleFont
        {
            get { throw new global::System.NotSupportedException(); }
        }

        #endregion

        #region Internal Methods

        internal virtual byte[] EncodeTextOperand(string text)
        {
            throw new global::System.NotSupportedException();
        }

        /// <summary>
        /// Counts spaces in the raw text, then escapes it; escaping adds no spaces, so the count
        /// still matches. Each space becomes ")" + number + "(" + " ", which closes the literal
        /// string, inserts a spacing number and reopens it with the space kept. For width 100,
        /// measured width 90, two spaces and Size 10, the adjustment is 1000*10/2/10 = 500, giving
        /// "(a)-500( b)-500( c)". In a TJ array, a negative number moves the following glyphs
        /// right. Text with no spaces is only wrapped in parentheses.
        /// </summary>
        internal virtual byte[] EncodeJustifiedText(string text, double width)
        {
            int segmentCount = 0;
            for (int i = 0; i < text.Length; i++)
                if (text[i] == ' ') segmentCount++;
            text = EscapeText(text);
            double wordSpacingAdj = 0;
            if (segmentCount > 0)
            {
                wordSpacingAdj = (1000 * (width - GetTextWidth(text))) / (segmentCount) / Size;
                string wordSpacingAdjString = ")" + String.Format(global::System.Globalization.CultureInfo.InvariantCulture, "{0:0.######}", -wordSpacingAdj) + "(" + " ";
                text = text.Replace(" ", wordSpacingAdjString);
            }
            text = "(" + text + ")";

            return Mivoza.Pdf.Pcl.PdfWinAnsiEncoding.Instance.Encode(text);
        }

        /// <summary>
        /// The backslash is doubled first, so the backslashes added by the later replacements are
        /// not doubled again. For example, "a(b)" becomes "a\(b\)" and a newline becomes the two
        /// characters "\n".
        /// </summary>
        internal virtual string EscapeText(string text)
        {

            var sb = new global::System.Text.StringBuilder(text);
            sb.Replace(@"\", @"\\");
            sb.Replace("\n", @"\n");
            sb.Replace("\r", @"\r");
            sb.Replace("\t", @"\t");
            sb.Replace("\b", @"\b");
            sb.Replace("\f", @"\f");
            sb.Replace(@"(", @"\(");
            sb.Replace(@")", @"\)");

            return sb.ToString();

        }

        /// <summary>
        /// Does nothing in the base class.
        /// </summary>
        internal virtual void AddCharsToSubset(string text)
        {

        }

        /// <summary>
        /// Returns how many characters of text fit on one line of the given width. The text is cut
        /// into words and separators, one separator (or a CR LF pair) at a time. Only words can end
        /// the line for overflow, and the first word is always taken. The scan stops after a CR or
        /// LF part, so the count includes the break characters. A negative result means the first
        /// word alone is wider than the line and wrapping long words is off.
        /// </summary>
        protected internal virtual int GetFittedTextLength(string text, double width, global::Mivoza.Pdf.Graphics.PdfStringLayoutOptions slo)
        {
            string remainingText;
            char[] trimChars = { ' ' };
            char[] separators = { ' ', '\r', '\n' };

            int textLen = 0;
            int partLen = 0;
            int trimLen = 0;
            double textWidth = 0.0;

            bool breakLine = false;
            bool firstword = true;

            if (slo.HorizontalAlign != global::Mivoza.Pdf.Graphics.PdfStringHorizontalAlign.Justified)
            {
                remainingText = text;
            }
            else
            {
                // For justified text, leading spaces are trimmed before measuring, and their count
                // is added back at the end so the returned length still covers them.
                remainingText = text.TrimStart(trimChars);
                trimLen = text.Length - remainingText.Length;
            }
            do
            {
                int separatorPos = remainingText.IndexOfAny(separators);

                string part;
                if (separatorPos >= 0)
                {
                    // A separator at the start becomes a part of its own with breakLine false, so
                    // measuring it can never end the line.
                    if (separatorPos == 0)
                    {
                        partLen = 1;
                        if (remainingText[0] == '\r' && remainingText.Length > 1 && remainingText[1] == '\n')
                        {
                            partLen = 2;
                        }
                        breakLine = false;
                    }
                    else
                    {
                        partLen = separatorPos;
                        breakLine = true;
                    }
                    part = remainingText.Substring(0, partLen);
                    remainingText = remainingText.Substring(partLen);

                }
                else
                {
                    part = remainingText;
                    partLen = part.Length;
                    remainingText = "";
                    breakLine = true;
                }
                double partWidth = GetTextWidth(part);
                // A word that would push the line past width ends the scan before it is counted.
                // The first word is exempt, so each line makes progress.
                if (breakLine && textWidth + partWidth > width && !firstword)
                {
                    break;
                }
                textWidth += partWidth;
                textLen += partLen;

                if (breakLine)
                {
                    if (firstword)
                    {
                        firstword = false;
                        if (partWidth > width)
                        {
                            if (slo.ForceLongWordsWrap)
                            {
                                double fittedWidth = 0.0;
                                // Counts only the characters of this word that fit, resetting
                                // textLen. For example, with 8-unit characters and width 50, six
                                // characters fit (48) and the seventh would reach 56, so textLen
                                // is 6.
                                for (textLen = 0; textLen < part.Length; textLen++)
                                {
                                    double charWidth = GetTextWidth(part.Substring(textLen, 1));
                                    if (fittedWidth + charWidth > width)
                                    {
                                        break;
                                    }
                                    fittedWidth += charWidth;
                                }
                                break;
                            }
                            // textLen already includes this word. For example, a first word
                            // "Extraordinary" of width 80 in a width of 50, with no leading
                            // separators, returns -13 plus trimLen.
                            textLen = -textLen;
                            break;
                        }
                    }
                }
                // A CR or LF part has already been counted; the line ends right after it.
                if (part != "" && (part[0] == '\r' || part[0] == '\n'))
                {
                    break;
                }
            } while (!(remainingText == ""));

            return textLen + trimLen;
        }

        public double Size
        {
            get { return size; }
            set { size = value; }
        }

        public virtual bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }

        public virtual bool Italic
        {
            get { return italic; }
            set { italic = value; }
        }

        public bool Underline
        {
            get { return underline; }
            set { underline = value; }
        }

        public bool Strikethrough
        {
            get { return strikethrough; }
            set { strikethrough = value; }
        }

        public double StrikethroughOffset
        {
            get { return strikethroughOffset; }
            set { strikethroughOffset = value; }
        }

        private double size;
        private bool bold;
        private bool italic;
        private bool underline;
        private bool strikethrough;
        private double strikethroughOffset;



        /// <summary>
        /// Widths from GetCharWidth are in thousandths of the font size. For example, five
        /// characters of width 500 at Size 12 give 2500*12/1000 = 30. When both Bold and Italic are
        /// set, Size/10*0.39 is added, which is 0.468 at Size 12. A null text adds nothing to the
        /// sum but still gets that adjustment.
        /// </summary>
        internal virtual double GetTextWidth(string text)
        {

            double totalWidth = 0;

            if (text != null)
            {
                for (int index = 0; index < text.Length; index++)
                {
                    totalWidth += GetCharWidth(text[index]);
                }
            }

            //implement faux bold and italic
            var fauxAdjustment = 0.0;
            if (Bold && Italic)
            {
                fauxAdjustment = Size / 10 * 0.39;
            }

            return (totalWidth * Size / 1000) + fauxAdjustment;
        }

        internal virtual double GetCharWidth(char character)
        {
            throw new global::System.NotSupportedException();
        }



        #endregion

        #region internal Static Methods

        /// <summary>
        /// Dispatches on /Subtype. For Type1 with no font descriptor, a standard font is used and
        /// /Encoding is set to WinAnsiEncoding in the passed dictionary itself if it is absent. For
        /// Type1 with a descriptor, a standard font is used when the base name is in the standard
        /// list and there is no /Widths; otherwise a PdfType1Font is used. TrueType maps to
        /// PdfTrueTypeFont. Type0 is checked against the CJK names, then the first descendant's
        /// subtype is read. A Type0 font without /DescendantFonts, and any other subtype, returns
        /// null.
        /// </summary>
        internal static PdfFont FromDictionary(global::Mivoza.Pdf.Core.Cos.PdfCosDictionary fontDictionary)
        {
            PdfFont result = null;
            var str1 = fontDictionary.GetString("/Subtype", "");
            var str2 = fontDictionary.GetString("/BaseFont", "");
            switch (str1)
            {
                case "/Type1":
                    var descriptor = fontDictionary[global::Mivoza.Pdf.Core.PdfNames.FontDescriptor] as global::Mivoza.Pdf.Core.Cos.PdfCosDictionary;
                    if (descriptor == null)
                    {
                        result = new global::Mivoza.Pdf.Graphics.PdfStandardFont(fontDictionary);
                        if (fontDictionary[global::Mivoza.Pdf.Core.PdfNames.Encoding] == null)
                        {
                            fontDictionary[global::Mivoza.Pdf.Core.PdfNames.Encoding] = global::Mivoza.Pdf.Core.PdfNames.WinAnsiEncoding;
                        }
                        break;
                    }
                    var index = global::System.Array.IndexOf<string>(global::Mivoza.Pdf.Pcl.StandardFontMetrics.baseFontNames, str2);
                    if (index != -1 && fontDictionary[global::Mivoza.Pdf.Core.PdfNames.Widths] == null)
                    {
                        result = new global::Mivoza.Pdf.Graphics.PdfStandardFont(fontDictionary);
                        break;
                    }
                    result = new global::Mivoza.Pdf.Graphics.PdfType1Font(fontDictionary);
                    break;
                case "/TrueType":
                    result = new global::Mivoza.Pdf.Graphics.PdfTrueTypeFont(fontDictionary, false);
                    break;
                case "/Type0":
                    if (global::System.Array.IndexOf<string>(global::Mivoza.Pdf.Pcl.CjkStandardFontMetrics.baseFontNames, str2) > 0)
                    {
                        result = new global::Mivoza.Pdf.Pcl.CjkStandardFont(fontDictionary);
                        break;
                    }
                    var array = fontDictionary.GetArray("/DescendantFonts", null);
                    if (array != null)
                    {
                        var dict = array[0] as global::Mivoza.Pdf.Core.Cos.PdfCosDictionary;
                        str1 = dict.GetString("/Subtype", "");
                        if (str1 == "/CIDFontType2")
                        {
                            result = new global::Mivoza.Pdf.Graphics.PdfTrueTypeFont(fontDictionary, false);
                        }
                        else
                        {
                            result = new global::Mivoza.Pdf.Pcl.PdfLoadedCompositeFont(fontDictionary);
                        }
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        #endregion
    }
}
