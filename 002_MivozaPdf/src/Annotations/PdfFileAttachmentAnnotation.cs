using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A file attachment annotation: an icon at a point on the page that carries an embedded file (/FS).
	/// </summary>
	public class PdfFileAttachmentAnnotation : PdfMarkupAnnotation
	{
		internal PdfFileAttachmentAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			this.annotationType = PdfAnnotationType.FileAttachment;
		}

		/// <summary>
		/// Gets or sets the top-left point of the icon, in visual coordinates. The icon keeps its size.
		/// </summary>
		public PdfPoint Location
		{
			get { return PdfTextAnnotation.GetIconLocation(this); }
			set { PdfTextAnnotation.SetIconLocation(this, value); }
		}
	}
}
