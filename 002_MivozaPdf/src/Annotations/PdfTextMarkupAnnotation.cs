using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A text markup annotation: highlight, underline, squiggly or strike-out over text, placed by
	/// /QuadPoints.
	/// </summary>
	public class PdfTextMarkupAnnotation : PdfMarkupAnnotation
	{
		public PdfTextMarkupAnnotation()
		{
			this.annotationType = PdfAnnotationType.TextMarkup;
			this.TextMarkupType = PdfTextMarkupAnnotationType.Highlight;
		}

		internal PdfTextMarkupAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			this.annotationType = PdfAnnotationType.TextMarkup;
		}

		/// <summary>
		/// Gets or sets the kind of markup, stored as /Subtype.
		/// </summary>
		public PdfTextMarkupAnnotationType TextMarkupType
		{
			get
			{
				switch (this.ProcessActivity.GetString("/Subtype", "/Highlight"))
				{
					case "/Underline":
						return PdfTextMarkupAnnotationType.Underline;
					case "/Squiggly":
						return PdfTextMarkupAnnotationType.Squiggly;
					case "/StrikeOut":
						return PdfTextMarkupAnnotationType.StrikeOut;
					default:
						return PdfTextMarkupAnnotationType.Highlight;
				}
			}
			set
			{
				this.ProcessActivity[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
			}
		}

		/// <summary>
		/// Gets or sets the quadrilaterals (8 numbers each) that the markup covers, in PDF coordinates.
		/// </summary>
		public double[] QuadPoints
		{
			get
			{
				PdfCosArray quadPoints = this.ProcessActivity["/QuadPoints"] as PdfCosArray;
				return quadPoints != null ? quadPoints.ToDoubleArray() : new double[0];
			}
			set
			{
				if (value != null && value.Length % 8 != 0)
				{
					throw new ArgumentException("QuadPoints must hold 8 numbers for each quadrilateral.", "QuadPoints");
				}
				this.ProcessActivity["/QuadPoints"] = value != null ? new PdfCosArray(value) : null;
			}
		}
	}
}
