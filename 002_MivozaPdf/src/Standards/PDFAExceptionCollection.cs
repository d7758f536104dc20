using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Represents a collection of <see cref="PdfAException"/> instances.
    /// </summary>
    public class PdfAExceptionCollection : ReadOnlyCollection<PdfAException>
    {
        /// <summary>
        /// Read-only so callers cannot change the inner exceptions of an aggregate.
        /// </summary>
        internal PdfAExceptionCollection(List<PdfAException> exceptions) : base(exceptions)
        {
        }
    }
}
