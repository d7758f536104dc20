using System;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Binds a page so that transforms can be run against it.
    /// </summary>
    public class PdfPageTransformer
    {
        #region Globals
        PdfPage _page;
        #endregion

        #region Public Constructors and Destructors
        public PdfPageTransformer(PdfPage page)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }
            this._page = page;
        }
        public void ApplyTransform(PdfPageTransform pageTransform)
        {
            // Context must be set before Apply, because the transform reads the page's
            // resources and contents through it.
            pageTransform.Context = this._page;
            pageTransform.Apply();
        }
        #endregion
    }
}
