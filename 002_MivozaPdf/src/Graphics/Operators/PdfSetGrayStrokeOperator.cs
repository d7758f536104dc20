using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents G.
	/// </summary>
	public class PdfSetGrayStrokeOperator : PdfContentStreamOperator
	{
		private double gray;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGrayStrokeOperator" /> class.
		/// </summary>
		public PdfSetGrayStrokeOperator()
			: base(PdfContentStreamOperatorType.SetGrayStroke)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGrayStrokeOperator" /> class.
		/// </summary>
		/// <param name="g">The gray level.</param>
		public PdfSetGrayStrokeOperator(double g)
			: base(PdfContentStreamOperatorType.SetGrayStroke)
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
			// Clamps into 0..1, for example -0.5 becomes 0; the constructor goes through this
			// setter, so its argument is clamped too.
			set { gray = value < 0 ? 0 : value > 1 ? 1 : value; }
		}


		internal override void Write(Stream stream)
		{
			// The gray level is written as the operand ahead of the G keyword appended by the base
			// call.
			PdfTokenWriter.WriteNumber(stream, gray);
			base.Write(stream);
		}
	}
}
