using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents d.
	/// </summary>
	public class PdfSetLineDashPatternOperator : PdfContentStreamOperator
	{
		private double[] dashArray;
		private double dashPhase;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineDashPatternOperator" /> class.
		/// </summary>
		public PdfSetLineDashPatternOperator()
			: base(PdfContentStreamOperatorType.SetLineDashPattern)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineDashPatternOperator" /> class.
		/// </summary>
		/// <param name="dashArray">The dash array.</param>
		/// <param name="dashPhase">The dash phase.</param>
		public PdfSetLineDashPatternOperator(double[] dashArray, double dashPhase)
			: base(PdfContentStreamOperatorType.SetLineDashPattern)
		{
			this.dashArray = dashArray;
			this.dashPhase = dashPhase;
		}

		/// <summary>
		/// Gets or sets the dash array.
		/// </summary>
		/// <value>The dash array.</value>
		public double[] DashArray
		{
			get { return dashArray; }
			set { dashArray = value; }
		}

		/// <summary>
		/// Gets or sets the dash phase.
		/// </summary>
		/// <value>The dash phase.</value>
		public double DashPhase
		{
			get { return dashPhase; }
			set { dashPhase = value; }
		}

		internal override void Write(Stream stream)
		{
			// Brackets are always written, so a null dash array produces an empty array "[]", for
			// example "[] 0 d".
			stream.WriteByte(0x5B);
			if (dashArray != null)
			{
				PdfTokenWriter.WriteNumber(stream, dashArray);
			}

			stream.WriteByte(0x5D);
			stream.WriteByte(0x20);
			// The phase follows the closing bracket and a space, ahead of the keyword written by
			// the base call.
			PdfTokenWriter.WriteNumber(stream, dashPhase);
			base.Write(stream);
		}
	}
}
