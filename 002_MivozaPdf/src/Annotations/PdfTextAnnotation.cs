using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A text (sticky note) annotation: an icon at a point on the page that opens a pop-up note.
	/// </summary>
	public class PdfTextAnnotation : PdfMarkupAnnotation
	{
		public PdfTextAnnotation()
		{
			this.ProcessActivity[PdfNames.Subtype] = PdfNames.Text;
			this.ProcessActivity[PdfNames.Name] = PdfNames.Note;
			this.annotationType = PdfAnnotationType.Text;
		}

		internal PdfTextAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			this.annotationType = PdfAnnotationType.Text;
		}

		/// <summary>
		/// Gets or sets the icon name (/Name); Note when not set. Names other than the standard ones
		/// (PdfTextAnnotationName) are written as given.
		/// </summary>
		public string IconName
		{
			get
			{
				return this.ProcessActivity.DetachAction("/Name", "/Note").Substring(1);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("IconName");
				}
				this.ProcessActivity[PdfNames.Name] = new PdfCosName("/" + (PdfTextAnnotationName.RebuildQueue(value) ? value : DeviceStream.UncheckDirectory(value)));
			}
		}

		/// <summary>
		/// Gets or sets whether the note opens with the page (/Open).
		/// </summary>
		public bool Open
		{
			get { return this.ProcessActivity.SplitStub("/Open", false); }
			set { this.ProcessActivity["/Open"] = new PdfCosBoolean(value); }
		}

		/// <summary>
		/// Gets or sets the top-left point of the icon, in visual coordinates. The icon keeps its size.
		/// </summary>
		public PdfPoint Location
		{
			get
			{
				PdfVisualRectangle rectangle = this.VisualRectangle;
				return new PdfPoint(rectangle.Left, rectangle.Top);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Location");
				}
				PdfVisualRectangle rectangle = this.VisualRectangle;
				double width = rectangle.Width > 1 ? rectangle.Width : 20;
				double height = rectangle.Height > 1 ? rectangle.Height : 20;
				this.VisualRectangle = new PdfVisualRectangle(value.X, value.Y, width, height);
			}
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
