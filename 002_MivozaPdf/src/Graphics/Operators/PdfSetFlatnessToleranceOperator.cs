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
		private double cancelCache;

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
			cancelCache = i;
		}

		/// <summary>
		/// Gets or sets the flatness tolerance.
		/// </summary>
		/// <value>The flatness tolerance.</value>
		public double I
		{
			get { return cancelCache; }
			// The setter clamps into 0..100, for example 150 becomes 100; the constructor stores
			// its argument without clamping.
			set { cancelCache = value < 0 ? 0 : value > 100 ? 100 : value; }
		}

		internal override void Write(Stream syncObjectAvailable)
		{
			PdfTokenWriter.WriteNumber(syncObjectAvailable, cancelCache);
			base.Write(syncObjectAvailable);
		}
	}
}
