/*
 * Pairs a found string with the fragments it spans and derives an axis-aligned rectangle around
 * them.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    public class PdfTextSearchResult
    {
        private string text;
        private PdfTextFragmentCollection textFragments;

        internal PdfTextSearchResult(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get { return text; }
        }

        public PdfTextFragmentCollection TextFragments
        {
            get { return textFragments; }
            internal set { textFragments = value; }
        }

        /// <summary>
        /// Boxes the first fragment's left corners and the last fragment's right corners, so at
        /// least one fragment is needed; middle fragments are not read. Left corners (10,20) and
        /// (10,32) with right corners (60,20) and (60,32) give left 10, top 20, width 50 and height
        /// 12.
        /// </summary>
        public PdfVisualRectangle VisualBounds
        {
            get
            {
                PdfPoint topLeft = textFragments[0].FragmentCorners[0];
                PdfPoint bottomLeft = textFragments[0].FragmentCorners[3];
                PdfPoint topRight = textFragments[textFragments.Count - 1].FragmentCorners[1];
                PdfPoint bottomRight = textFragments[textFragments.Count - 1].FragmentCorners[2];

                double left = Math.Min(Math.Min(topLeft.X, topRight.X), Math.Min(bottomRight.X, bottomLeft.X));
                // Top is the smallest Y, so the rectangle is built with Y growing downward.
                double top = Math.Min(Math.Min(topLeft.Y, topRight.Y), Math.Min(bottomRight.Y, bottomLeft.Y));
                double right = Math.Max(Math.Max(topLeft.X, topRight.X), Math.Max(bottomRight.X, bottomLeft.X));
                double bottom = Math.Max(Math.Max(topLeft.Y, topRight.Y), Math.Max(bottomRight.Y, bottomLeft.Y));

                return new PdfVisualRectangle(left, top, right - left, bottom - top);
            }
        }

        public override string ToString()
        {
            return text;
        }


    }
}
