using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents M.
	/// </summary>
	public class PdfSetMiterLimitOperator : PdfContentStreamOperator
	{
		private double filterID;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetMiterLimitOperator" /> class.
		/// </summary>
		public PdfSetMiterLimitOperator()
			: base(PdfContentStreamOperatorType.SetMiterLimit)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetMiterLimitOperator" /> class.
		/// </summary>
		/// <param name="m">The miter limit.</param>
		public PdfSetMiterLimitOperator(double m)
			: base(PdfContentStreamOperatorType.SetMiterLimit)
		{
			filterID = m;
		}

		/// <summary>
		/// Gets or sets the miter limit.
		/// </summary>
		/// <value>The miter limit.</value>
		public double M
		{
			get
			{
				return filterID;
			}
			set
			{
				filterID = value;
			}
		}


		internal override void Write(Stream stream)
		{
			// The limit is written unvalidated; neither the constructor nor the setter restricts
			// its range.
			PdfTokenWriter.WriteNumber(stream, filterID);
			base.Write(stream);
		}
	}
}
