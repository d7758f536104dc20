using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// The exception that is thrown when PDF file unsupported (not supported) certain PDF file or document data occurs.
    /// </summary>
    public class PdfUnsupportedDataException : PdfException
    {
        /// <summary>
        /// An inner exception of null leaves InnerException empty; both constructors are internal,
        /// so callers outside the library never throw this type.
        /// </summary>
        internal PdfUnsupportedDataException(string message)
            : this(message, null)
        {

        }

        internal PdfUnsupportedDataException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
