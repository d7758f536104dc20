using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents J.
	/// </summary>
	public class PdfSetLineCapOperator : PdfContentStreamOperator
	{
		private PdfLineCap lineCap;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineCapOperator" /> class.
		/// </summary>
		public PdfSetLineCapOperator()
			: base(PdfContentStreamOperatorType.SetLineCap)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineCapOperator" /> class.
		/// </summary>
		/// <param name="lineCap">The line cap.</param>
		public PdfSetLineCapOperator(PdfLineCap lineCap)
			: base(PdfContentStreamOperatorType.SetLineCap)
		{
			this.lineCap = lineCap;
		}

		/// <summary>
		/// Gets or sets the line cap.
		/// </summary>
		/// <value>The line cap.</value>
		public PdfLineCap LineCap
		{
			get
			{
				return lineCap;
			}
			set
			{
				lineCap = value;
			}
		}


		internal override void Write(Stream stream)
		{
			// Writes the enum's numeric value as an integer operand, so the enum's underlying
			// values must equal the codes expected in the output.
			PdfTokenWriter.WriteInteger(stream, (long)lineCap);
			base.Write(stream);
		}
	}
}
