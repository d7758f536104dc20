using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// The exception that is thrown when PDF page output failed due to invalid page content.
    /// </summary>
    public class PdfInvalidPageContentException : PdfException
    {
        /// <summary>
        /// Initializes a new instance of the PdfInvalidPageContentException class.
        /// </summary>
        public PdfInvalidPageContentException(string message)
            : this(message, null)
        {

        }

        /// <summary>
        /// The message-only constructor is public, so callers can throw this type too, but only the
        /// library can attach an inner exception.
        /// </summary>
        internal PdfInvalidPageContentException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
