using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents RG.
	/// </summary>
	public class PdfSetRgbStrokeOperator : PdfContentStreamOperator
	{
		private double red;
		private double green;
		private double blue;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetRgbStrokeOperator" /> class.
		/// </summary>
		public PdfSetRgbStrokeOperator()
			: base(PdfContentStreamOperatorType.SetRgbStroke)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetRgbStrokeOperator" /> class.
		/// </summary>
		/// <param name="r">The red component.</param>
		/// <param name="g">The green component.</param>
		/// <param name="b">The blue component.</param>
		public PdfSetRgbStrokeOperator(double r, double g, double b)
			: base(PdfContentStreamOperatorType.SetRgbStroke)
		{
			R = r;
			G = g;
			B = b;
		}

		/// <summary>
		/// Gets or sets the red component.
		/// </summary>
		/// <value>The red component.</value>
		public double R
		{
			get { return red; }
			// Clamps into 0..1, for example 2 becomes 1; the constructor goes through this setter,
			// so its arguments are clamped too.
			set { red = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets the green component.
		/// </summary>
		/// <value>The green component.</value>
		public double G
		{
			get { return green; }
			set { green = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets the blue component.
		/// </summary>
		/// <value>The blue component.</value>
		public double B
		{
			get { return blue; }
			set { blue = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		internal override void Write(Stream stream)
		{
			// Writes the operands in R, G, B order ahead of the RG keyword.
			PdfTokenWriter.WriteNumber(stream, red, green, blue);
            base.Write(stream);
		}
	}
}
