using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Holds per-object graphics details; setters are internal, so outside code can read these
	/// values but never change them.
	/// </summary>
	public class PdfVisualObjectGraphicsState
	{
		private double syncObjectAvailable;

		private double outputLength;

		private PdfPathVisualObject namesEnabled;

		private string parentFilter;

		/// <summary>
		/// Internal constructor: instances are made only inside this library, with alphas at zero
		/// and no clipping path.
		/// </summary>
		internal PdfVisualObjectGraphicsState()
		{
		}

		public double FillAlpha
		{
			get
			{
				return syncObjectAvailable;
			}
			internal set
			{
				syncObjectAvailable = value;
			}
		}

		public double StrokeAlpha
		{
			get
			{
				return outputLength;
			}
			internal set
			{
				outputLength = value;
			}
		}

		public PdfPathVisualObject ClippingPath
		{
			get
			{
				return namesEnabled;
			}
			internal set
			{
				namesEnabled = value;
			}
		}

		internal string UncheckDirectory
		{
			get
			{
				return parentFilter;
			}
			set
			{
				parentFilter = value;
			}
		}
	}
}
