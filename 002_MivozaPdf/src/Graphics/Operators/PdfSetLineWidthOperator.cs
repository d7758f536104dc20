using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents w.
	/// </summary>
	public class PdfSetLineWidthOperator : PdfContentStreamOperator
	{
		private double lineLength;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineWidthOperator" /> class.
		/// </summary>
		public PdfSetLineWidthOperator()
			: base(PdfContentStreamOperatorType.SetLineWidth)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineWidthOperator" /> class.
		/// </summary>
		/// <param name="w">The line width.</param>
		public PdfSetLineWidthOperator(double w)
			: base(PdfContentStreamOperatorType.SetLineWidth)
		{
			lineLength = w;
		}

		/// <summary>
		/// Gets or sets the line width.
		/// </summary>
		/// <value>The line width.</value>
		public double W
		{
			get
			{
				return lineLength;
			}
			set
			{
				lineLength = value;
			}
		}


		internal override void Write(Stream stream)
		{
			// The width is written unvalidated; neither the constructor nor the setter restricts
			// its range.
			PdfTokenWriter.WriteNumber(stream, lineLength);
			base.Write(stream);
		}
	}
}
