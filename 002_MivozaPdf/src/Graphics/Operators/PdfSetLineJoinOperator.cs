using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents j.
	/// </summary>
	public class PdfSetLineJoinOperator : PdfContentStreamOperator
	{
		private PdfLineJoin lineJoin;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineJoinOperator" /> class.
		/// </summary>
		public PdfSetLineJoinOperator()
			: base(PdfContentStreamOperatorType.SetLineJoin)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineJoinOperator" /> class.
		/// </summary>
		/// <param name="lineJoin">The line join.</param>
		public PdfSetLineJoinOperator(PdfLineJoin lineJoin)
			: base(PdfContentStreamOperatorType.SetLineJoin)
		{
			this.lineJoin = lineJoin;
		}

		/// <summary>
		/// Gets or sets the line join.
		/// </summary>
		/// <value>The line join.</value>
		public PdfLineJoin LineJoin
		{
			get
			{
				return lineJoin;
			}
			set
			{
				lineJoin = value;
			}
		}


		internal override void Write(Stream stream)
		{
			// Writes the enum's numeric value as an integer operand, so the enum's underlying
			// values must equal the codes expected in the output.
			PdfTokenWriter.WriteInteger(stream, (long)lineJoin);
			base.Write(stream);
		}
	}
}
