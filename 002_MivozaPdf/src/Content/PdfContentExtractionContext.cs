using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents the content extraction context used when extracting individual content from page.
    /// </summary>
    public class PdfContentExtractionContext
    {
        /// <summary>
        /// Both members are created once in the constructor and never replaced, so the internal
        /// accessors always return the same objects.
        /// </summary>
        readonly TextExtractionContext textExtractionState;
        readonly ContentExtractionContext contentList;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfContentExtractionContext"/> class.
        /// </summary>
        public PdfContentExtractionContext()
        {
            this.textExtractionState = new TextExtractionContext(null);
            this.contentList = new ContentExtractionContext(null);
        }

        internal TextExtractionContext TextContext
        {
            get { return this.textExtractionState; }
        }

        /// <summary>
        /// Gets or sets the text extraction options.
        /// </summary>
        /// <value>
        /// The text extraction options. Default value is None.
        /// </value>
        public PdfTextExtractionOptions TextExtractionOptions
        {
            // The option is stored on the shared extraction state rather than on this object, so
            // setting it changes what TextContext holds.
            get { return this.textExtractionState.Options; }
            set { this.textExtractionState.Options = value; }
        }

        internal ContentExtractionContext ContentContext
        {
            get { return this.contentList; }
        }
    }
}
