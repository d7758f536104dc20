using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents SCN.
	/// </summary>
	public class PdfSetStrokeColorNOperator : PdfContentStreamOperator
	{
		private double[] colorComponents;
		private PdfCosName patternID;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorNOperator" /> class.
		/// </summary>
		public PdfSetStrokeColorNOperator()
			: base(PdfContentStreamOperatorType.SetStrokeColorN)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorNOperator" /> class.
		/// </summary>
		/// <param name="colorComponents">The color components.</param>
		/// <param name="patternID">The pattern resource ID or null.</param>
		public PdfSetStrokeColorNOperator(double[] colorComponents, PdfCosName patternID)
			: base(PdfContentStreamOperatorType.SetStrokeColorN)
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
			// Null is accepted here, unlike SC, so that a pattern name can be written alone.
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
				stream.WriteByte(0x20);
			}

			base.Write(stream);
		}
	}
}
