using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A polygon annotation: a shape through the points in /Vertices (PDF coordinates, x and y pairs).
	/// </summary>
	public class PdfPolygonAnnotation : PdfMarkupAnnotation
	{
		internal PdfPolygonAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			this.annotationType = PdfAnnotationType.Polygon;
		}
	}
}
