using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Wraps a dictionary passed to the base type and adds two flags; this class only stores them
	/// and never reads them.
	/// </summary>
	internal class ContentExtractionContext : TextExtractionContext
	{
		private bool previousVariable;

		private bool outputMap;

		internal bool SelectWindow
		{
			get
			{
				return previousVariable;
			}
			set
			{
				previousVariable = value;
			}
		}

		internal bool ProcessToolbar
		{
			get
			{
				return outputMap;
			}
			set
			{
				outputMap = value;
			}
		}

		internal ContentExtractionContext(PdfCosDictionary syncObjectAvailable)
			: base(syncObjectAvailable)
		{
		}
	}
}
