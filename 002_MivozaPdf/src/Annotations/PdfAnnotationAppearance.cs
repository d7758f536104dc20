/*
 * A form XObject that serves as an annotation's appearance. The public constructor builds a new
 * appearance from a size, and the internal one wraps an existing stream. ProcessComponent turns a
 * rotation in degrees into a /Matrix derived from the stream's /BBox.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	public class PdfAnnotationAppearance : PdfFormXObject
	{
		public PdfAnnotationAppearance(double width, double height)
			: base(width, height)
		{
			// constructor for normal appearance
		}

		internal PdfAnnotationAppearance(PdfCosStream baseStream)
			: base(baseStream)
		{
			// constructor for specified appearance (r/o, d/o, etc.)
		}

		#region properties

		/// <summary>
		/// The getter always returns 0, so it never reports the matrix last written. The setter
		/// requires /BBox to be present as an array.
		/// </summary>
		internal virtual int ProcessComponent
		{
			get
			{
				return 0;
			}
			set
			{
				var bbox = (this.ContentStreamContainer[PdfNames.BBox] as PdfCosArray).ToDoubleArray();
				double[] matrix = null;

				// Example for 90 with BBox [0 0 100 50]: the matrix is [0 1 -1 0 50 0], which maps
				// (x, y) to (50 - y, x), so the rotated box stays in positive space.
				switch (value)
				{
					case 0:
						matrix = new double[6] { 1, 0, 0, 1, -bbox[0], -bbox[1] };
						break;
					case 90:
					case -270:
						matrix = new double[6] { 0, 1, -1, 0, bbox[3], -bbox[0] };
						break;
					case 180:
					case -180:
						matrix = new double[6] { -1, 0, 0, -1, bbox[2], bbox[3]};
						break;
					case 270:
					case -90:
						matrix = new double[6] { 0, -1, 1, 0, -bbox[1], bbox[2] };
						break;
					default:
						break;
				}
				this.ContentStreamContainer[PdfNames.Matrix] = new PdfCosArray(matrix);
			}
		}
		#endregion
	}
}
