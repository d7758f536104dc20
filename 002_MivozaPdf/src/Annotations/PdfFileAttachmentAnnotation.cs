using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A file attachment annotation: an icon at a point on the page that carries an embedded file (/FS).
	/// </summary>
	public class PdfFileAttachmentAnnotation : PdfMarkupAnnotation
	{
		private DirectoryProvider fileSpecification;

		public PdfFileAttachmentAnnotation()
		{
			this.ProcessActivity[PdfNames.Subtype] = new PdfCosName("/FileAttachment");
			this.ProcessActivity[PdfNames.Name] = new PdfCosName("/PushPin");
			this.annotationType = PdfAnnotationType.FileAttachment;
		}

		internal PdfFileAttachmentAnnotation(PdfCosDictionary baseDictionary)
			: base(baseDictionary)
		{
			this.annotationType = PdfAnnotationType.FileAttachment;
			PdfCosDictionary fs = baseDictionary[PdfNames.FS] as PdfCosDictionary;
			if (fs != null)
			{
				fileSpecification = new DirectoryProvider(fs);
			}
		}

		/// <summary>
		/// Gets or sets the icon name (/Name): PushPin when not set, or Graph, Paperclip, Tag.
		/// </summary>
		public string IconName
		{
			get { return this.ProcessActivity.DetachAction("/Name", "/PushPin").Substring(1); }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("IconName");
				}
				this.ProcessActivity[PdfNames.Name] = new PdfCosName("/" + DeviceStream.UncheckDirectory(value));
			}
		}

		/// <summary>
		/// Gets the name of the attached file, empty when there is none.
		/// </summary>
		public string FileName
		{
			get { return fileSpecification != null ? fileSpecification.InsertMethod : ""; }
		}

		/// <summary>
		/// Attaches a file: its name and content are stored in an embedded file specification.
		/// </summary>
		public void SetFile(string fileName, byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			fileSpecification = new DirectoryProvider();
			fileSpecification.InsertMethod = fileName;
			fileSpecification.CopyMemory = new DirectoryInvoker();
			fileSpecification.CopyMemory.InsertMethod = new FunctionAttribute();
			fileSpecification.CopyMemory.InsertMethod.RebuildBookmark = data;
			this.ProcessActivity[PdfNames.FS] = fileSpecification.RebuildBookmark;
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
}
