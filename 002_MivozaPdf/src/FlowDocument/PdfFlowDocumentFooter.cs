namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents a flow document footer.
	/// </summary>
	public class PdfFlowDocumentFooter
	{
		/// <summary>
		/// The footer content is drawn through the flow layout, bottom-aligned at the bottom
		/// margin.
		/// </summary>
		private PdfFlowContentCollection _pdfFlowContentCollection;
		/// <summary>
		/// The distance in points from the page bottom to the end of the footer content.
		/// </summary>
		private double _bottomMargin;

		/// <summary>
		/// Initialize new instance of the <see cref="PdfFlowDocumentFooter"/> class.
		/// </summary>
		public PdfFlowDocumentFooter()
		{
			_pdfFlowContentCollection = new PdfFlowContentCollection();
		}

		/// <summary>
		/// Gets a collection of objects of type
		/// <see cref="PdfFlowContent"/> that are content of the footer.
		/// </summary>
		public PdfFlowContentCollection Content
		{
			get
			{
				return _pdfFlowContentCollection;
			}
		}

		/// <summary>
		/// Gets / Sets flow document footer
		/// bottom margin in points.
		/// </summary>
		public double BottomMargin
		{
			get
			{
				return _bottomMargin;
			}

			set
			{
				_bottomMargin = value;
			}
		}
	}
}
