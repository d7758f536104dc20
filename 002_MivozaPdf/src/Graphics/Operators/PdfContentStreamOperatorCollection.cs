using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator collection.
    /// </summary>
	public class PdfContentStreamOperatorCollection : Collection<PdfContentStreamOperator>
	{
        /// <summary>
        /// Creates PdfContentStreamOperatorCollection instance.
        /// </summary>
        public PdfContentStreamOperatorCollection()
		{
		}
	}
}
