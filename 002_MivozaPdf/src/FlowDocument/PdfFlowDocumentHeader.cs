namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents flow document header.
	/// </summary>
	public class PdfFlowDocumentHeader
	{
		/// <summary>
		/// The header content is drawn through the flow layout, starting at the top margin.
		/// </summary>
		private PdfFlowContentCollection _flowContentCollection;
		/// <summary>
		/// The Y position in points where the header content starts. It is measured from the top of
		/// the page, not from the page's top margin.
		/// </summary>
		private double _topMargin;

		/// <summary>
		/// Initialize new instance of the <see cref="PdfFlowDocumentHeader"/> class.
		/// </summary>
		public PdfFlowDocumentHeader()
		{
			_flowContentCollection = new PdfFlowContentCollection();
		}

		/// <summary>
		/// Gets collection of objects of type
		/// <see cref="PdfFlowContent"/> that are header's content.
		/// </summary>
		public PdfFlowContentCollection Content
		{
			get
			{
				return _flowContentCollection;
			}
		}

		/// <summary>
		/// Gets / Sets flow document header
		/// top margin in points.
		/// </summary>
		public double TopMargin
		{
			get
			{
				return _topMargin;
			}

			set
			{
				_topMargin = value;
			}
		}
	}
}
