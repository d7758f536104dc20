/*
 * Carries graphics-state values for one visual object: fill and stroke opacity, a clipping path
 * and an external graphics state name. Only code in this assembly can create it or set its values,
 * while outside callers can read the opacities and the clipping path.
 */
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Content
{
	public class PdfVisualObjectGraphicsState
	{
		private double fillAlpha;

		private double strokeAlpha;

		private PdfPathVisualObject clippingPath;

		private string extGStateName;

		internal PdfVisualObjectGraphicsState()
		{
		}

		public double FillAlpha
		{
			get
			{
				return fillAlpha;
			}
			internal set
			{
				fillAlpha = value;
			}
		}

		public double StrokeAlpha
		{
			get
			{
				return strokeAlpha;
			}
			internal set
			{
				strokeAlpha = value;
			}
		}

		public PdfPathVisualObject ClippingPath
		{
			get
			{
				return clippingPath;
			}
			internal set
			{
				clippingPath = value;
			}
		}

		internal string ExtGStateName
		{
			get
			{
				return extGStateName;
			}
			set
			{
				extGStateName = value;
			}
		}
	}
}
