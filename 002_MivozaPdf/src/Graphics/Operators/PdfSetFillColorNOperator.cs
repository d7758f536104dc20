using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents scn.
	/// </summary>
	public class PdfSetFillColorNOperator : PdfContentStreamOperator
	{
		private double[] colorComponents;
		private PdfCosName patternID;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorNOperator" /> class.
		/// </summary>
		public PdfSetFillColorNOperator()
			: base(PdfContentStreamOperatorType.SetFillColorN)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorNOperator" /> class.
		/// </summary>
		/// <param name="colorComponents">The color components.</param>
		/// <param name="patternID">The pattern resource ID or null.</param>
		public PdfSetFillColorNOperator(double[] colorComponents, PdfCosName patternID)
			: base(PdfContentStreamOperatorType.SetFillColorN)
		{
			this.colorComponents = colorComponents;
			this.patternID = patternID;
		}

		/// <summary>
		/// Gets or sets the color components.
		/// </summary>
		/// <value>The color components.</value>
		public double[] ColorComponents
		{
			get { return colorComponents; }
			// Unlike the sc operator, null is accepted here, which lets the operator carry only a
			// pattern name.
			set { colorComponents = value; }
		}

		/// <summary>
		/// Gets or sets the pattern resource ID.
		/// </summary>
		/// <value>The pattern resource ID.</value>
		public PdfCosName PatternID
		{
			get { return patternID; }
			set { patternID = value; }
		}


		/// <summary>
		/// Both parts are optional. The components come first, then the pattern name, then the
		/// keyword; with both null only the keyword is written.
		/// </summary>
		internal override void Write(Stream stream)
		{
			if (colorComponents != null)
			{
				PdfTokenWriter.WriteNumber(stream, colorComponents);
			}

			if (patternID != null)
			{
				PdfTokenWriter.WriteText(stream, patternID.Value);
				// A space separates the name from the keyword that the base call writes next.
				stream.WriteByte(0x20);
			}

			base.Write(stream);
		}
	}
}
