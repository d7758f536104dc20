using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents sc.
	/// </summary>
	public class PdfSetFillColorOperator : PdfContentStreamOperator
	{
		private double[] colorComponents;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorOperator" /> class.
		/// </summary>
		public PdfSetFillColorOperator()
			: base(PdfContentStreamOperatorType.SetFillColor)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorOperator" /> class.
		/// </summary>
		/// <param name="colorComponents">The color components.</param>
		public PdfSetFillColorOperator(double[] colorComponents)
			: base(PdfContentStreamOperatorType.SetFillColor)
		{
			// The constructor bypasses the null check in the setter, so a null array can still
			// reach the write path this way.
			this.colorComponents = colorComponents;
		}

		/// <summary>
		/// Gets or sets the color components.
		/// </summary>
		/// <value>The color components.</value>
		public double[] ColorComponents
		{
			get { return colorComponents; }
			set
			{
				if (value == null)
				{
					// A null array is rejected here because the write path below passes the array
					// on without a null check.
					throw new ArgumentNullException("ColorComponents");
				}

				colorComponents = value;
			}
		}


		internal override void Write(Stream stream)
		{
			PdfTokenWriter.WriteNumber(stream, colorComponents);
			base.Write(stream);
		}
	}
}
