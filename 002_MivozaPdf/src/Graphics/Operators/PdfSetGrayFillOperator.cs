using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents g.
	/// </summary>
	public class PdfSetGrayFillOperator : PdfContentStreamOperator
	{
		private double gray;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGrayFillOperator" /> class.
		/// </summary>
		public PdfSetGrayFillOperator()
			: base(PdfContentStreamOperatorType.SetGrayFill)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGrayFillOperator" /> class.
		/// </summary>
		/// <param name="g">The gray level.</param>
		public PdfSetGrayFillOperator(double g)
			: base(PdfContentStreamOperatorType.SetGrayFill)
		{
			G = g;
		}


		/// <summary>
		/// Gets or sets the gray level.
		/// </summary>
		/// <value>The gray level.</value>
		public double G
		{
			get { return gray; }
			// Clamps into 0..1, for example 1.3 becomes 1; the constructor goes through this
			// setter, so its argument is clamped too.
			set { gray = value < 0 ? 0 : value > 1 ? 1 : value; }
		}


		internal override void Write(Stream stream)
		{
			// The gray level is written as the operand ahead of the g keyword appended by the base
			// call.
			PdfTokenWriter.WriteNumber(stream, gray);
			base.Write(stream);
		}
	}
}
