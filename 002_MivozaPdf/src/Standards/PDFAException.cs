using Mivoza.Pdf.Core.Exceptions;
using System.Collections.Generic;

namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// The exception that is thrown when PDF/A related exception occurs.
    /// </summary>
    public class PdfAException : PdfException
    {
        private PdfAError errorCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfAException"/> class.
        /// </summary>
        /// <param name="errorCode">PDF/A error code representing PDF/A error that occurred.</param>
        /// <param name="message">Error description.</param>
        public PdfAException(PdfAError errorCode, string message) : base(message)
        {
            // The code is kept so callers can tell failures apart without parsing the message.
            this.errorCode = errorCode;
        }

        /// <summary>
        /// Gets the PDF/A error code.
        /// </summary>
        public PdfAError ErrorCode
        {
            get
            {
                return errorCode;
            }
        }
    }

    /// <summary>
    /// The exception that is thrown when aggregate exception occurs.
    /// </summary>
    public class PdfAAggregateException : PdfAException
    {
        PdfAExceptionCollection innerExceptions;

        /// <summary>
        /// Internal, so only library code builds aggregates; the list is wrapped read-only in the
        /// collection.
        /// </summary>
        internal PdfAAggregateException(PdfAError errorCode, string message, List<PdfAException> innerExceptions) : base(errorCode, message)
        {
            this.innerExceptions = new PdfAExceptionCollection(innerExceptions);
        }

        /// <summary>
        /// Gets collection of inner exceptions.
        /// </summary>
        public PdfAExceptionCollection InnerExceptions
        {
            get
            {
                return innerExceptions;
            }
        }
    }
}
