namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents a set of initial pdf flow document settings.
	/// </summary>
	public class PdfFlowDocumentDefaults
	{
		/// <summary>
		/// Created once and shared; each flow document copies it before use.
		/// </summary>
		private PdfFlowPageDefaults _pageDefaults;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowDocumentDefaults"/> class.
		/// </summary>
		public PdfFlowDocumentDefaults()
		{
			_pageDefaults = new PdfFlowPageDefaults();
		}

		/// <summary>
		/// Gets initial pdf flow document pdf flow page settings.
		/// </summary>
		public PdfFlowPageDefaults PageDefaults
		{
			get
			{
				return _pageDefaults;
			}

		}
	}
}
