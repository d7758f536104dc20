using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents the content of the page for optional content.
    /// </summary>
    public class PdfPageOptionalContent : PdfPageContent
    {
        /// <summary>
        /// Adds no behaviour; the page is wrapped exactly as by the base class.
        /// </summary>
        internal PdfPageOptionalContent(PdfCosDictionary pageDictionary)
            : base(pageDictionary)
        {
        }
    }
}
