using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// The exception that is thrown when PDF flow layout is invalid.
    /// </summary>
    public class PdfInvalidFlowLayoutException : PdfException
    {
        /// <summary>
        /// The single-argument constructor chains to the two-argument one and passes null as the
        /// inner exception.
        /// </summary>
        internal PdfInvalidFlowLayoutException(string message)
            : this(message, null)
        {

        }

        internal PdfInvalidFlowLayoutException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
