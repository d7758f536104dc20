using System.Collections.Generic;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Class PdfVisualImageCollection.
    /// </summary>
    public class PdfVisualImageCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfVisualImage>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfVisualImageCollection"/> class.
        /// </summary>
		/// <param name="list">The list.</param>
        internal PdfVisualImageCollection(IList<PdfVisualImage> list) : base(list)
        {
        }
    }
}
