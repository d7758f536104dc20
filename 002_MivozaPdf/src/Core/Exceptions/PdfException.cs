using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// The exception that is thrown when PdfDocument class instance background processing error occurs.
    /// </summary>
    public class PdfException : Exception
    {
        /// <summary>
        /// A null inner exception is passed on, so InnerException stays null when only a message is
        /// given.
        /// </summary>
        internal PdfException(string message)
            : this(message, null)
        {

        }

        /// <summary>
        /// The constructors are internal, so callers outside the library can only catch this type
        /// and never throw it.
        /// </summary>
        internal PdfException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
