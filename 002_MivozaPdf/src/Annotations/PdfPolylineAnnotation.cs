using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A polyline annotation: a shape through the points in /Vertices (PDF coordinates, x and y pairs).
	/// </summary>
	public class PdfPolylineAnnotation : PdfMarkupAnnotation
	{
		internal PdfPolylineAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			this.annotationType = PdfAnnotationType.Polyline;
		}
	}
}
