/*
 * Read-only list of search results, created inside the library around a list it receives.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Content
{
    public sealed class PdfTextSearchResultCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfTextSearchResult>
    {

        internal PdfTextSearchResultCollection(IList<PdfTextSearchResult> results)
            : base(results)
        {
        }
    }
}
