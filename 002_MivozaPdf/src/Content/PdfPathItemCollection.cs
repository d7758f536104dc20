using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Read-only wrapper; the items are the same instances held in the wrapped list.
    /// </summary>
    public class PdfPathItemCollection : ReadOnlyCollection<PdfPathItem>
    {
        #region PdfPathItemCollection(IList<PdfPathItem> list)

        /// <summary>
        /// Initializes new instance of the PdfPathItemCollection class with specified PdfPathItem list.
        /// </summary>
        /// <param name="list">PdfPathItem to wrap.</param>
        internal PdfPathItemCollection(IList<PdfPathItem> list)
            : base(list) { }

        #endregion
    }
}
