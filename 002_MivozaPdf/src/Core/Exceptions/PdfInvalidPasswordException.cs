using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// The exception that is thrown when PDF file password (user or owner) invalid.
    /// </summary>
    public class PdfInvalidPasswordException : PdfException
    {
        /// <summary>
        /// Catching PdfException also catches this error, since it derives from it; catch this type
        /// first to handle it on its own.
        /// </summary>
        internal PdfInvalidPasswordException(string message)
            : this(message, null)
        {

        }

        internal PdfInvalidPasswordException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
