using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// The exception that is thrown when PDF file is invalid.
    /// </summary>
    public class PdfInvalidDataException : PdfException
    {
        /// <summary>
        /// Both constructors are internal, so only the library itself can raise this error.
        /// </summary>
        internal PdfInvalidDataException(string message)
            : this(message, null)
        {

        }

        internal PdfInvalidDataException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
