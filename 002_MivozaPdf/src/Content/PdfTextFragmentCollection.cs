/*
 * Read-only list of text fragments, built inside the library by wrapping the list passed to the
 * internal constructor.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    public sealed class PdfTextFragmentCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfTextFragment>
    {

        internal PdfTextFragmentCollection(IList<PdfTextFragment> fragments)
            : base(fragments)
        { }

    }
}
