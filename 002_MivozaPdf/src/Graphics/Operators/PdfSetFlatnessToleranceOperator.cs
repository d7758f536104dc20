using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents i.
	/// </summary>
	public class PdfSetFlatnessToleranceOperator : PdfContentStreamOperator
	{
		private double flatness;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFlatnessToleranceOperator" /> class.
		/// </summary>
		public PdfSetFlatnessToleranceOperator()
			: base(PdfContentStreamOperatorType.SetFlatnessTolerance)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFlatnessToleranceOperator" /> class.
		/// </summary>
		/// <param name="i">The flatness tolerance.</param>
		public PdfSetFlatnessToleranceOperator(double i)
			: base(PdfContentStreamOperatorType.SetFlatnessTolerance)
		{
			flatness = i;
		}

		/// <summary>
		/// Gets or sets the flatness tolerance.
		/// </summary>
		/// <value>The flatness tolerance.</value>
		public double I
		{
			get { return flatness; }
			// The setter clamps into 0..100, for example 150 becomes 100; the constructor stores
			// its argument without clamping.
			set { flatness = value < 0 ? 0 : value > 100 ? 100 : value; }
		}

		internal override void Write(Stream stream)
		{
			PdfTokenWriter.WriteNumber(stream, flatness);
			base.Write(stream);
		}
	}
}
