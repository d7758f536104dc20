using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents Tz.
	/// </summary>
	public class PdfSetTextHorizontalScalingOperator : PdfContentStreamOperator
	{
		private double versionCollection;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextHorizontalScalingOperator" /> class.
		/// </summary>
		public PdfSetTextHorizontalScalingOperator()
			: base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextHorizontalScalingOperator" /> class.
		/// </summary>
		/// <param name="horizontalScaling">The horizontal scaling.</param>
		public PdfSetTextHorizontalScalingOperator(double horizontalScaling)
			: base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
		{
			versionCollection = horizontalScaling;
		}

		/// <summary>
		/// Gets or sets the horizontal scaling.
		/// </summary>
		/// <value>The horizontal scaling.</value>
		public double HorizontalScaling
		{
			get { return versionCollection; }
			set { versionCollection = value; }
		}


		internal override void Write(Stream stream)
		{
			// The scaling value is written as given, unclamped, ahead of the Tz keyword.
			PdfTokenWriter.WriteNumber(stream, versionCollection);
			base.Write(stream);
		}
	}
}
