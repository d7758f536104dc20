/*
 * Base class for flow content blocks, holding margins, a background and a destination name, plus
 * the layout hooks InitializeArrange, Arrange, Split and Draw, whose defaults place and draw
 * nothing. Subclasses share the protected contentHeight cache, keyed by widthForContentHeight;
 * GetContentHeight fills it and GetRequiredHeight clears it.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	public abstract class PdfFlowContent
	{
		#region Constructors

		/// <summary>
		/// Both margin objects start at zero on every side and cannot become null later, because
		/// the setters throw on null.
		/// </summary>
		public PdfFlowContent()
		{
			_contentInnerMargins = new PdfFlowContentMargins();
			_contentOuterMargins = new PdfFlowContentMargins();
		}

		#endregion

		#region Public Properties

		public PdfFlowContentMargins InnerMargins
		{
			get
			{
				return _contentInnerMargins;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("InnerMargins");

				_contentInnerMargins = value;
			}
		}

		public PdfFlowContentMargins OuterMargins
		{
			get
			{
				return _contentOuterMargins;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("OuterMargins");

				_contentOuterMargins = value;
			}
		}

		public PdfBrush Background
		{
			get
			{
				return _background;
			}
			set
			{
				_background = value;
			}
		}

		public string DestinationName
		{
			get
			{
				return _destinationName;
			}
			set
			{
				_destinationName = value;
			}
		}

		#endregion

		#region Internal Properties

		internal virtual PdfGraphicAlign GetGraphicAlign()
		{
			return PdfGraphicAlign.Near;
		}

		#endregion

		#region Internal Methods

		internal virtual void InitializeArrange()
		{
		}

		/// <summary>
		/// The default returns 1 (fits) and writes neither contentBounds nor nextConstraintY.
		/// </summary>
		internal virtual int Arrange(double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] contentBounds, ref double nextConstraintY)
		{
			return 1;
		}

		internal virtual void Draw(PdfGraphics graphics, double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] contentBounds)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// return amount of vertical space required by content,
		/// can't be called simultaneously by multiple threads,
		/// if different widths are used in the same flow document.
		/// </summary>
		/// <param name="width">content width</param>
		public abstract double GetContentHeight(double width);

		#endregion

		#region Internal Methods

		/// <summary>
		/// Zeroes the cached width so GetContentHeight arranges again for any nonzero width instead
		/// of returning a stored height.
		/// </summary>
		internal double GetRequiredHeight(double width)
		{
			widthForContentHeight = 0.0;

			return GetContentHeight(width);
		}

		/// <summary>
		/// Returns the part for the current area and the remainder; in the subclasses shown,
		/// exactly one of the two is null.
		/// </summary>
		internal abstract PdfFlowContent[] Split(double availableWidth, double availableHeight);

		#endregion

		#region Protected Fields

		protected double contentHeight;

		/// <summary>
		/// The width that contentHeight was computed for; it starts at 0.0.
		/// </summary>
		protected double widthForContentHeight;

		#endregion

		#region Private Fields

		private PdfFlowContentMargins _contentInnerMargins;

		private PdfFlowContentMargins _contentOuterMargins;

		private PdfBrush _background;

		private string _destinationName;

		#endregion
	}
}
