using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// The exception that is thrown when barcode data cannot be encoded.
    /// </summary>
    public class PdfBarcodeException : PdfException
    {
        internal PdfBarcodeException(string message)
            : base(message)
        {
        }
    }
}
