using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents a read-only collection of PdfVisualObject objects.
    /// </summary>
    public class PdfVisualObjectCollection : ReadOnlyCollection<PdfVisualObject>
    {
        #region PdfVisualObjectCollection(IList<PdfVisualObject> list)

        /// <summary>
        /// Initializes new instance of the PdfVisualObjectCollection class with specified <see cref="PdfVisualObject"/> list.
        /// </summary>
        /// <param name="list">PdfVisualObject to wrap.</param>
        internal PdfVisualObjectCollection(IList<PdfVisualObject> list)
            : base(list) { }

        #endregion
    }
}
