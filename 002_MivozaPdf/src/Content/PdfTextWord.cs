/*
 * Represents a word as its text plus the text fragments it spans, and derives the word's four
 * corner points from those fragments when they are assigned.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    public class PdfTextWord
    {
        private string text;
        private PdfTextFragmentCollection fragments;
        private PdfPoint[] wordCorners;

        internal PdfTextWord(string text)
        {
            this.text = text;

            // The four slots are filled only when TextFragments is set; until then WordCorners
            // holds no corners taken from fragments.
            this.wordCorners = new PdfPoint[4];
        }

        public string Text
        {
            get
            {
                return this.text;
            }
        }

        public PdfTextFragmentCollection TextFragments
        {
            get
            {
                return this.fragments;
            }
            internal set
            {
                this.fragments = value;

                // Corners 0 and 3 come from the first fragment and corners 1 and 2 from the last,
                // so the box spans every fragment. The collection must be non-empty, and a single
                // fragment supplies all four corners, each a new PdfPoint.
                this.wordCorners[0] = new PdfPoint(this.fragments[0].FragmentCorners[0]);
                this.wordCorners[3] = new PdfPoint(this.fragments[0].FragmentCorners[3]);
                this.wordCorners[1] = new PdfPoint(this.fragments[this.fragments.Count - 1].FragmentCorners[1]);
                this.wordCorners[2] = new PdfPoint(this.fragments[this.fragments.Count - 1].FragmentCorners[2]);
            }
        }

        public PdfPoint[] WordCorners
        {
            get
            {
                return this.wordCorners;
            }
        }

        public override string ToString()
        {
            return this.text;
        }
    }
}
