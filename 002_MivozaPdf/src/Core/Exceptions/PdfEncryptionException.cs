using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// The exception that is thrown when PDF file encryption error occurs.
    /// </summary>
    public class PdfEncryptionException : PdfException
    {
        /// <summary>
        /// Catching PdfException also catches this error, because it derives from PdfException.
        /// </summary>
        internal PdfEncryptionException(string message)
            : this(message, null)
        {

        }

        internal PdfEncryptionException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
