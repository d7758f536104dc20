/*
 * Builds and edits a Type 3 font dictionary in memory. The constructor fills in a complete
 * dictionary for codes 0 to 255: zero widths, a zero bounding box, an identity matrix, an encoding
 * that names every code, and an empty CharProcs dictionary. Only after that does it create the
 * glyph collection that writes into CharProcs. The properties read and write FontDictionary
 * directly and keep no cached copies. GetCharWidth combines FirstChar, LastChar, Widths and
 * FontMatrix to measure one character.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Type 3 font dictionary.
    /// </summary>
    public class PdfType3Font : PdfFont
    {
        /// <summary>
        /// Bound to the CharProcs dictionary that existed when the font was constructed.
        /// </summary>
        private PdfType3GlyphCollection _glyphs;

        public PdfType3Font() : this("Unknown")
        {
        } // ctor

        public PdfType3Font(string name)
        {
            // Only an empty or all-whitespace name is replaced; any other name is stored as given,
            // untrimmed, with a leading slash, so "F1" becomes /F1.
            if (String.IsNullOrEmpty(name.Trim()))
                name = "Unknown";

            FontDictionary = new PdfCosDictionaryContainer();
            FontDictionary[PdfNames.Name] = new PdfCosName("/" + name);
            FontDictionary[PdfNames.Type] = PdfNames.Font;
            FontDictionary[PdfNames.Subtype] = PdfNames.Type3;
            FontDictionary[PdfNames.FirstChar] = new PdfCosNumber(0);
            FontDictionary[PdfNames.LastChar] = new PdfCosNumber(255);
            // One zero for each code from FirstChar 0 to LastChar 255, so every code measures 0
            // until Widths is set.
            FontDictionary[PdfNames.Widths] = new PdfCosArray(new double[256]);
            this.FontBBox = new PdfStandardRectangle(0, 0, 0, 0);
            this.FontMatrix = new PdfMatrix(1, 0, 0, 1, 0, 0);
            FontDictionary[PdfNames.Encoding] = CreateEncoding();
            FontDictionary[PdfNames.CharProcs] = new PdfCosDictionaryContainer();
            // Has to follow the CharProcs assignment, because the collection constructor looks
            // that dictionary up in FontDictionary.
            _glyphs = new PdfType3GlyphCollection(this);
        } // ctor

        public PdfType3GlyphCollection Glyphs
        {
            get
            {
                return _glyphs;
            }
        } // Glyphs

        public byte FirstChar
        {
            get
            {
                return (byte)FontDictionary.GetKeyValueAsInt(PdfNames.FirstChar, 0);
            } // get
            set
            {
                FontDictionary[PdfNames.FirstChar] = new PdfCosNumber(value);
            } // set
        } // FirstChar

        public byte LastChar
        {
            get
            {
                return (byte)FontDictionary.GetKeyValueAsInt(PdfNames.LastChar, 255);
            } // get
            set
            {
                FontDictionary[PdfNames.LastChar] = new PdfCosNumber(value);
            } // set
        } // LastChar

        public double[] Widths
        {
            get
            {
                // Null when the entry is absent or is not an array.
                double[] widths = null;

                PdfCosArray cosArray = FontDictionary[PdfNames.Widths] as PdfCosArray;

                if (cosArray != null)
                    widths = cosArray.ToDoubleArray();

                return widths;
            } // get
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Widths");

                // Entry 0 of the array is the width of code FirstChar, not of code 0.
                FontDictionary[PdfNames.Widths] = new PdfCosArray(value);
            } // set
        } // Widths

        public PdfStandardRectangle FontBBox
        {
            get
            {
                PdfStandardRectangle bbox = null;

                PdfCosArray cosArray = FontDictionary[PdfNames.FontBBox] as PdfCosArray;

                if (cosArray != null)
                {
                    // An array of fewer than four numbers reads as null rather than as a partial
                    // rectangle; FontMatrix likewise needs six numbers.
                    if (cosArray.Length >= 4)
                    {
                        bbox = new PdfStandardRectangle(cosArray);
                    } // if
                } // if

                return bbox;
            } // get
            set
            {
                if (value == null)
                    throw new ArgumentNullException("FontBBox");

                FontDictionary[PdfNames.FontBBox] = value.CosArray;
            } // set
        } // FontBBox

        public PdfMatrix FontMatrix
        {
            get
            {
                PdfMatrix mx = null;

                PdfCosArray cosArray = FontDictionary[PdfNames.FontMatrix] as PdfCosArray;

                if (cosArray != null)
                {
                    if (cosArray.Length >= 6)
                    {
                        mx = new PdfMatrix(cosArray.ToDoubleArray());
                    } // if
                } // if

                return mx;
            } // get
            set
            {
                if (value == null)
                    throw new ArgumentNullException("FontMatrix");

                FontDictionary[PdfNames.FontMatrix] = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
            } // set
        } // FontMatrix

        /// <summary>
        /// Builds an encoding whose Differences array starts at code 0 and then lists 256 names, so
        /// code n gets the name made of n as two lowercase hex digits: code 65 is /41 and code 10
        /// is /0a. PdfType3GlyphCollection uses the same keys for glyph procedures in CharProcs,
        /// which is how a code reaches its glyph.
        /// </summary>
        private PdfCosDictionaryContainer CreateEncoding()
        {
            PdfCosDictionaryContainer dict = new PdfCosDictionaryContainer();

            dict[PdfNames.Type] = PdfNames.Encoding;

            PdfCosArray array = new PdfCosArray();
            array.Add(new PdfCosNumber(0));

            for (int i = 0; i < 256; i++)
            {
                string n = i.ToString("x02");
                array.Add(new PdfCosName("/" + n));
            } // for i
            dict[PdfNames.Differences] = array;
            return dict;
        } // CreateEncoding

        internal override bool IsSimpleFont
        {
            get
            {
                return true;
            } // get
        } // IsSimpleFont

        internal override double CapHeight
        {
            get
            {
                return Size;
            }
        } // CapHeight

        internal override double LineHeight
        {
            get
            {
                return Size;
            }
        } // LineHeight

        internal override byte[] EncodeTextOperand(string text)
        {
            // Escapes the text and wraps it in parentheses to form a PDF literal string, then
            // encodes the whole operand with WinAnsi at one byte per character.
            text = "(" + EscapeText(text) + ")";
            return Pcl.PdfWinAnsiEncoding.Instance.Encode(text);
        } // EncodeTextOperand

        internal override double GetCharWidth(char ch)
        {
            double w = 0;
            // Only the low byte of the character counts, offset by FirstChar: with FirstChar 32,
            // 'A' (65) gives index 33. Codes below FirstChar, above LastChar or past the end of
            // Widths measure 0.
            int c = (int)((byte)ch - this.FirstChar);

            if (c >= 0 && (byte)ch <= this.LastChar)
            {
                double[] widths = this.Widths;

                if (c < widths.Length)
                {
                    w = widths[c];
                }
            }

            // The glyph-space width is multiplied by the matrix's XScale and then by 1000, so with
            // XScale 0.001 a width of 600 returns 600.
            return w * this.FontMatrix.XScale * 1000;
        } // GetCharWidth
    } // PdfType3Font
} // Mivoza.Pdf.Graphics
