/*
 * Wraps a list of PdfTextWord items as a read-only collection created only within this assembly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
    public sealed class PdfTextWordCollection : ReadOnlyCollection<PdfTextWord>
    {
        internal PdfTextWordCollection(IList<PdfTextWord> list)
                : base(list) { }
    }
}
