using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A text (sticky note) annotation: an icon at a point on the page that opens a pop-up note.
	/// </summary>
	public class PdfTextAnnotation : PdfMarkupAnnotation
	{
		internal PdfTextAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			this.annotationType = PdfAnnotationType.Text;
		}

		/// <summary>
		/// Gets or sets the top-left point of the icon, in visual coordinates. The icon keeps its size.
		/// </summary>
		public PdfPoint Location
		{
			get { return GetIconLocation(this); }
			set { SetIconLocation(this, value); }
		}

		/// <summary>
		/// The top-left point of an icon annotation (a note or a file attachment).
		/// </summary>
		internal static PdfPoint GetIconLocation(PdfAnnotation annotation)
		{
			PdfVisualRectangle rectangle = annotation.VisualRectangle;
			return new PdfPoint(rectangle.Left, rectangle.Top);
		}

		/// <summary>
		/// Moves an icon annotation's top-left point; the icon keeps its size (20 by 20 when it has none).
		/// </summary>
		internal static void SetIconLocation(PdfAnnotation annotation, PdfPoint value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("Location");
			}
			PdfVisualRectangle rectangle = annotation.VisualRectangle;
			double width = rectangle.Width > 1 ? rectangle.Width : 20;
			double height = rectangle.Height > 1 ? rectangle.Height : 20;
			annotation.VisualRectangle = new PdfVisualRectangle(value.X, value.Y, width, height);
		}
	}

	/// <summary>
	/// The standard icon names of a text annotation.
	/// </summary>
	public class PdfTextAnnotationName
	{
		public const string Comment = "Comment";
		public const string Help = "Help";
		public const string Insert = "Insert";
		public const string Key = "Key";
		public const string NewParagraph = "NewParagraph";
		public const string Note = "Note";
		public const string Paragraph = "Paragraph";

		private PdfTextAnnotationName()
		{
		}

		internal static bool RebuildQueue(string target)
		{
			return target == Comment || target == Help || target == Insert || target == Key ||
				target == NewParagraph || target == Note || target == Paragraph;
		}
	}
}
