/*
 * Models one run of extracted text: its font name and sizes, the pen and brush it was painted
 * with, its glyphs and four corner points. Setting Glyphs rebuilds Text. UpdateCorners derives the
 * corners from the first and last glyph, so GetSubFragment sets Glyphs before calling it.
 * FriendlyFontName turns the PostScript name into a display name, and GetEmbeddedFontData reads
 * the font program bytes through the internal font dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    public sealed class PdfTextFragment
    {

        private string text;
        private string postScriptFontName;
        private double fontSize;
        private double transformedFontSize;
        /// <summary>
        /// Holds four corners. UpdateCorners and PdfTextSearchResult treat indexes 0 and 3 as the
        /// left edge and 1 and 2 as the right edge.
        /// </summary>
        private PdfPoint[] fragmentCorners;
        private PdfTextGlyphCollection glyphs;
        private PdfPen pen;
        private PdfBrush brush;
        private PdfCosDictionary fontDictionary;

        internal PdfTextFragment()
        {
            fragmentCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
        }

        public string Text
        {
            get { return text; }
            internal set { text = value; }
        }

        public string PostScriptFontName
        {
            get { return postScriptFontName; }
            internal set { postScriptFontName = value; }
        }

        /// <summary>
        /// Strips style and suffix markers from the PostScript name and appends the styles as slash
        /// flags. For example, 'Sample-BoldObliqueMT' becomes 'Sample-BoldItalicMT', then
        /// 'Sample-BoldItalic', then 'Sample' with bold and italic set, giving
        /// 'Sample/Bold/Italic'.
        /// </summary>
        public string FriendlyFontName
        {
            get
            {
                string name = postScriptFontName;
                bool isBold = false;
                bool isItalic = false;
                bool isSemiBold = false;

                if (name.IndexOf("-BoldOblique") != -1)
                {
                    name = name.Replace("-BoldOblique", "-BoldItalic");
                }
                if (name.IndexOf("-Oblique") != -1)
                {
                    name = name.Replace("-Oblique", "-Italic");
                }
                // MT and PS are removed both before and after the style suffix, so 'Sample-BoldMT'
                // and 'SampleMT-Bold' both end as 'Sample/Bold'.
                if (name.EndsWith("MT"))
                {
                    name = name.Remove(name.Length - 2, 2);
                }
                if (name.EndsWith("PS"))
                {
                    name = name.Remove(name.Length - 2, 2);
                }
                // -BoldItalic is tested before -Bold so the combined suffix is removed whole and
                // sets both flags.
                if (name.EndsWith("-BoldItalic"))
                {
                    isBold = true;
                    isItalic = true;
                    name = name.Remove(name.Length - 11, 11);
                }
                if (name.EndsWith("-Bold"))
                {
                    isBold = true;
                    name = name.Remove(name.Length - 5, 5);
                }
                if (name.EndsWith("-SemiBold"))
                {
                    isSemiBold = true;
                    name = name.Remove(name.Length - 9, 9);
                }
                if (name.EndsWith("-Italic"))
                {
                    isItalic = true;
                    name = name.Remove(name.Length - 7, 7);
                }
                if (name.EndsWith("MT"))
                {
                    name = name.Remove(name.Length - 2, 2);
                }
                if (name.EndsWith("PS"))
                {
                    name = name.Remove(name.Length - 2, 2);
                }
                // Removes the first interior 'MT-' left before a suffix not stripped above, so
                // 'SampleMT-Light' becomes 'Sample-Light'.
                int mtIndex = name.IndexOf("MT-");
                if (mtIndex != -1)
                {
                    name = name.Remove(mtIndex, 3);
                }

                // Flags are appended in a fixed order: Bold, then SemiBold, then Italic.
                if (isBold)
                {
                    name += "/Bold";
                }
                if (isSemiBold)
                {
                    name += "/SemiBold";
                }
                if (isItalic)
                {
                    name += "/Italic";
                }
                return name;
            }
        }

        public double FontSize
        {
            get { return fontSize; }
            // Setting FontSize also resets TransformedFontSize, so any transformed size must be
            // assigned after it.
            internal set
            {
                fontSize = value;
                transformedFontSize = fontSize;
            }
        }

        public double TransformedFontSize
        {
            get { return transformedFontSize; }
            internal set { transformedFontSize = value; }
        }

        public PdfPoint[] FragmentCorners
        {
            get { return fragmentCorners; }
            internal set { fragmentCorners = value; }
        }

        public PdfTextGlyphCollection Glyphs
        {
            get { return glyphs; }
            // Rebuilds Text by concatenating each glyph's Text, replacing any value set earlier
            // through Text.
            internal set
            {
                glyphs = value;
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < glyphs.Count; i++)
                {
                    builder.Append(glyphs[i].Text);
                }
                text = builder.ToString();
            }
        }

        public PdfPen Pen
        {
            get { return pen; }
            internal set { pen = value; }
        }

        public PdfBrush Brush
        {
            get { return brush; }
            internal set { brush = value; }
        }

        internal PdfCosDictionary FontDictionary
        {
            get { return fontDictionary; }
            set { fontDictionary = value; }
        }

        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// Returns the font program bytes from the font descriptor. Returns null when there is no
        /// font dictionary, no descriptor or no font file entry.
        /// </summary>
        public byte[] GetEmbeddedFontData()
        {
            byte[] fontData = null;
            PdfCosDictionary font = fontDictionary;
            PdfCosArray descendantFonts = font != null ? font[PdfNames.DescendantFonts] as PdfCosArray : null;
            // For a font with DescendantFonts, the descriptor is looked up on the first descendant
            // instead of on the top-level dictionary.
            if (descendantFonts != null && descendantFonts.Length > 0)
            {
                font = descendantFonts[0] as PdfCosDictionary;
            }

            if (font != null)
            {
                PdfCosDictionary fontDescriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;
                if (fontDescriptor != null)
                {
                    // FontFile, FontFile2 and FontFile3 are tried in that order, and the first
                    // stream found is used.
                    PdfCosStream fontFile = fontDescriptor[PdfNames.FontFile] as PdfCosStream;
                    if (fontFile == null)
                    {
                        fontFile = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
                        if (fontFile == null)
                        {
                            fontFile = fontDescriptor[PdfNames.FontFile3] as PdfCosStream;
                        }
                    }
                    if (fontFile != null)
                    {
                        PdfStream stream = fontFile.DecodedStream;
                        fontData = new byte[stream.Length];
                        stream.Read(fontData, 0, fontData.Length);
                        // Rewinds the decoded stream after reading so a later reader starts at its
                        // beginning.
                        stream.Position = 0;
                    }
                }
            }

            return fontData;
        }

        /// <summary>
        /// Returns glyphs startIndex through startIndex+count-1 as a new fragment. A negative start
        /// is clamped to 0 and count is trimmed at the end, so with 10 glyphs, start 7 and count 5
        /// give glyphs 7 to 9. A range covering all glyphs returns this same instance rather than a
        /// new one.
        /// </summary>
        internal PdfTextFragment GetSubFragment(int startIndex, int count)
        {
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            if (startIndex + count > glyphs.Count)
            {
                count = glyphs.Count - startIndex;
            }
            if (startIndex == 0 && count == glyphs.Count)
            {
                return this;
            }

            PdfTextFragment fragment = new PdfTextFragment();
            fragment.PostScriptFontName = postScriptFontName;
            fragment.FontSize = fontSize;
            fragment.Pen = pen;
            fragment.Brush = brush;
            List<PdfTextGlyph> fragmentGlyphs = new List<PdfTextGlyph>();
            for (int i = startIndex; i < startIndex + count; i++)
            {
                fragmentGlyphs.Add(glyphs[i]);
            }
            // Glyphs must be set before UpdateCorners, which reads them; the setter also rebuilds
            // Text.
            fragment.Glyphs = new PdfTextGlyphCollection(fragmentGlyphs);
            fragment.UpdateCorners();

            return fragment;
        }

        /// <summary>
        /// Takes the left corners from the first glyph and the right corners from the last; with no
        /// glyphs, all four corners become the origin.
        /// </summary>
        internal void UpdateCorners()
        {
            if (glyphs.Count > 0)
            {
                fragmentCorners[0] = glyphs[0].GlyphCorners[0];
                fragmentCorners[1] = glyphs[glyphs.Count - 1].GlyphCorners[1];
                fragmentCorners[2] = glyphs[glyphs.Count - 1].GlyphCorners[2];
                fragmentCorners[3] = glyphs[0].GlyphCorners[3];
                return;
            }

            fragmentCorners[0] = new PdfPoint(0, 0);
            fragmentCorners[1] = new PdfPoint(0, 0);
            fragmentCorners[2] = new PdfPoint(0, 0);
            fragmentCorners[3] = new PdfPoint(0, 0);
        }
    }
}
