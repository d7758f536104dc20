using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents k.
	/// </summary>
	public class PdfSetCmykFillOperator : PdfContentStreamOperator
	{
		private double cyan;
		private double magenta;
		private double yellow;
		private double black;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetCmykFillOperator" /> class.
		/// </summary>
		public PdfSetCmykFillOperator()
			: base(PdfContentStreamOperatorType.SetCmykFill)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetCmykFillOperator" /> class.
		/// </summary>
		/// <param name="c">The cyan component value.</param>
		/// <param name="m">The magenta component value.</param>
		/// <param name="y">The yellow component value.</param>
		/// <param name="k">The black component value.</param>
		public PdfSetCmykFillOperator(double c, double m, double y, double k)
			: base(PdfContentStreamOperatorType.SetCmykFill)
		{
			// Assigns through the properties rather than the fields so that out-of-range
			// constructor arguments are clamped too.
			C = c;
			M = m;
			Y = y;
			K = k;
		}

		/// <summary>
		/// Gets or sets the c.
		/// </summary>
		/// <value>The cyan component value.</value>
		public double C
		{
			get { return cyan; }
			// Clamps into 0..1, for example -0.2 becomes 0 and 1.5 becomes 1. The constructor goes
			// through these setters so it clamps as well.
			set { cyan = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets the m.
		/// </summary>
		/// <value>The magenta component value.</value>
		public double M
		{
			get { return magenta; }
			set { magenta = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets the y.
		/// </summary>
		/// <value>The yellow component value.</value>
		public double Y
		{
			get { return yellow; }
			set { yellow = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets the k.
		/// </summary>
		/// <value>The black component value.</value>
		public double K
		{
			get { return black; }
			set { black = value < 0 ? 0 : value > 1 ? 1 : value; }
		}


		internal override void Write(Stream stream)
		{
			// Operands are written in C, M, Y, K order ahead of the keyword; swapping the
			// arguments would swap the channels in the output.
			PdfTokenWriter.WriteNumber(stream, cyan, magenta, yellow, black);
			base.Write(stream);
		}
	}
}
