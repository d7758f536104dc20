/*
 * Carries the settings for one text extraction: a bounds rectangle in visual coordinates, an
 * internal counterpart in standard coordinates, and whether partial matches are included, which
 * defaults to true.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    public class PdfTextExtractionOptions
    {
        private PdfVisualRectangle visualExtractionBounds;
        private PdfStandardRectangle standardExtractionBounds;
        private bool includePartialMatches;

        public PdfTextExtractionOptions()
        {
            includePartialMatches = true;
        }

        /// <summary>
        /// Chains to the parameterless constructor so IncludePartialMatches also starts true here.
        /// </summary>
        public PdfTextExtractionOptions(PdfVisualRectangle visualExtractionBounds)
            : this()
        {
            this.visualExtractionBounds = visualExtractionBounds;
        }

        public PdfVisualRectangle VisualExtractionBounds
        {
            get { return visualExtractionBounds; }
            set { visualExtractionBounds = value; }
        }

        /// <summary>
        /// Set separately from VisualExtractionBounds; neither setter updates the other.
        /// </summary>
        internal PdfStandardRectangle StandardExtractionBounds
        {
            get { return standardExtractionBounds; }
            set { standardExtractionBounds = value; }
        }

        public bool IncludePartialMatches
        {
            get { return includePartialMatches; }
            set { includePartialMatches = value; }
        }


    }
}
