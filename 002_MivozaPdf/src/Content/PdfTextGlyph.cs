/*
 * Holds one decoded glyph: its character code, how many bytes that code took, its text, and four
 * corner points from which Width and Height are measured.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    public sealed class PdfTextGlyph
    {

        private int code;
        private int byteCount;
        private string text;
        private PdfPoint[] glyphCorners;


        internal PdfTextGlyph()
        {
            glyphCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
            // Defaults to one byte per code; the font decoder sets 2 for two-byte codes.
            byteCount = 1;
        }

        internal int Code
        {
            get { return code; }
            set { code = value; }
        }

        internal int ByteCount
        {
            get { return byteCount; }
            set { byteCount = value; }
        }

        public string Text
        {
            get { return text; }
            internal set { text = value; }
        }

        public PdfPoint[] GlyphCorners
        {
            get { return glyphCorners; }
            internal set { glyphCorners = value; }
        }

        /// <summary>
        /// Distance from corner 0 to corner 1, so it stays correct for rotated glyphs: corners
        /// (0,0) and (3,4) give 5.
        /// </summary>
        public double Width
        {
            get
            {
                return Math.Sqrt((glyphCorners[0].X - glyphCorners[1].X) * (glyphCorners[0].X - glyphCorners[1].X) +
                    (glyphCorners[0].Y - glyphCorners[1].Y) * (glyphCorners[0].Y - glyphCorners[1].Y));
            }
        }

        /// <summary>
        /// Distance from corner 0 to corner 3, the other edge that leaves the same corner.
        /// </summary>
        public double Height
        {
            get
            {
                return Math.Sqrt((glyphCorners[0].X - glyphCorners[3].X) * (glyphCorners[0].X - glyphCorners[3].X) +
                    (glyphCorners[0].Y - glyphCorners[3].Y) * (glyphCorners[0].Y - glyphCorners[3].Y));
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
