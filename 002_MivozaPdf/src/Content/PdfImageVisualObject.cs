namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Places one image on the page; the CTM of the base class gives where and how large it
    /// appears.
    /// </summary>
    public class PdfImageVisualObject : PdfVisualObject
    {
        /// <summary>
        /// Associated image.
        /// </summary>
        private PdfVisualImage image;

        #region internal PdfImageVisualObject(PdfVisualImage image)

        /// <summary>
        /// Initializes new instance of PdfImageVisualObject class.
        /// </summary>
        /// <param name="image">Associated image.</param>
        internal PdfImageVisualObject(PdfVisualImage image)
        {
            // The image is kept by reference, not copied.
            this.image = image;
            this.type = PdfVisualObjectType.Image;
        }

        #endregion

        #region public PdfVisualImage Image

        /// <summary>
        /// Gets associated image.
        /// </summary>
        public PdfVisualImage Image
        {
            get
            {
                return this.image;
            }
        }

        #endregion
    }
}
