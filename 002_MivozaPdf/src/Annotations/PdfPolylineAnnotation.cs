using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A polyline annotation: a shape through the points in /Vertices (PDF coordinates, x and y pairs).
	/// </summary>
	public class PdfPolylineAnnotation : PdfMarkupAnnotation
	{
		public PdfPolylineAnnotation()
		{
			this.ProcessActivity[PdfNames.Subtype] = new PdfCosName("/PolyLine");
			this.annotationType = PdfAnnotationType.Polyline;
		}

		internal PdfPolylineAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			this.annotationType = PdfAnnotationType.Polyline;
		}

		/// <summary>
		/// Gets or sets the vertices as x, y pairs.
		/// </summary>
		public double[] Vertices
		{
			get
			{
				PdfCosArray vertices = this.ProcessActivity["/Vertices"] as PdfCosArray;
				return vertices != null ? vertices.OrderPartition() : new double[0];
			}
			set
			{
				if (value != null && value.Length % 2 != 0)
				{
					throw new ArgumentException("Vertices must hold x, y pairs.", "Vertices");
				}
				this.ProcessActivity["/Vertices"] = value != null ? new PdfCosArray(value) : null;
			}
		}
	}
}
