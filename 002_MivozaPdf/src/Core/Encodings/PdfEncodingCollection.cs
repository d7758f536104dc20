using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    /// Represents a collection of PdfEncoding objects.
    /// </summary>
    public class PdfEncodingCollection : Collection<PdfEncoding>
    {
        /// <summary>
        /// The constructor is internal, so only this assembly can create the collection, while
        /// callers outside can still read and change its contents.
        /// </summary>
        internal PdfEncodingCollection()
        {

        }
    }
}
