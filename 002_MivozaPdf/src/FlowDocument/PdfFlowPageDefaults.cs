using System;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// The size, rotation and margins of the pages a flow document creates; A4 portrait with
	/// 36-point margins unless changed.
	/// </summary>
	public class PdfFlowPageDefaults
	{
		private double width = 595;
		private double height = 842;
		private int rotation;
		private PdfFlowContentMargins margins = new PdfFlowContentMargins(36);

		public PdfFlowPageDefaults()
		{
		}

		public PdfFlowPageDefaults(PdfFlowPageDefaults source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			width = source.width;
			height = source.height;
			rotation = source.rotation;
			margins = new PdfFlowContentMargins(source.margins);
		}

		public double Width
		{
			get { return width; }
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Width");
				}
				width = value;
			}
		}

		public double Height
		{
			get { return height; }
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Height");
				}
				height = value;
			}
		}

		/// <summary>
		/// Gets or sets the page rotation: a multiple of 90 degrees.
		/// </summary>
		public int Rotation
		{
			get { return rotation; }
			set
			{
				if (value % 90 != 0)
				{
					throw new ArgumentOutOfRangeException("Rotation", "Rotation must be a multiple of 90.");
				}
				rotation = value;
			}
		}

		public PdfFlowContentMargins Margins
		{
			get { return margins; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Margins");
				}
				margins = value;
			}
		}
	}

	/// <summary>
	/// Data of the PageCompleted event: the page that is complete.
	/// </summary>
	public class PdfFlowPageEventArgs : EventArgs
	{
		private PdfPage page;

		public PdfFlowPageEventArgs(PdfPage page)
		{
			this.page = page;
		}

		public PdfPage Page
		{
			get { return page; }
		}
	}

	/// <summary>
	/// Data of the PageCreated event: the new page and the defaults it was made with, which a
	/// handler may change for it and the pages after it.
	/// </summary>
	public class PdfFlowPageCreatedEventArgs : PdfFlowPageEventArgs
	{
		private PdfFlowPageDefaults pageDefaults;

		public PdfFlowPageCreatedEventArgs(PdfPage page, PdfFlowPageDefaults pageDefaults)
			: base(page)
		{
			this.pageDefaults = pageDefaults;
		}

		public PdfFlowPageDefaults PageDefaults
		{
			get { return pageDefaults; }
		}
	}
}
