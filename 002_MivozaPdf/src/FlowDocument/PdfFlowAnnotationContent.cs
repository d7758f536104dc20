/*
 * Places a PDF annotation as one block in a flow layout and attaches it to the page when drawn.
 * Arrange sizes the annotation from its own VisualRectangle or from the requested size, checks
 * that size plus margins against the available area, aligns it and writes three nested boxes into
 * contentBounds. GetContentHeight and Split both run Arrange on scratch boxes. GetContentHeight
 * uses it to measure and cache the outer height for a width, and Split uses it to decide whether
 * the whole block stays on the current area or moves on. Draw then reads those boxes to paint the
 * background and position the annotation.
 */
using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	public class PdfFlowAnnotationContent : PdfFlowContent
	{
		#region Constructors

		public PdfFlowAnnotationContent(PdfAnnotation annotation)
			: this(annotation, 0, 0)
		{
		}

		/// <summary>
		/// A zero in one dimension makes Arrange derive it from the other through the annotation's
		/// aspect ratio. Zero in both keeps the annotation's own size.
		/// </summary>
		public PdfFlowAnnotationContent(PdfAnnotation annotation, double width, double height)
		{
			if (annotation == null)
				throw new ArgumentNullException("image");

			_annotation = annotation;

			_annotationWidth = width;
			_annotationHeight = height;

			// Starting the pass count at zero makes the first Arrange count as pass 1, the only
			// pass on which a misfit is reported.
			_arrangeCount = 0;
			_sizeIsRelativeToAvailableSpace = false;
			_horizontalAlign = PdfGraphicAlign.Near;
			_verticalAlign = PdfGraphicAlign.Near;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// When true, AnnotationWidth and AnnotationHeight are percentages of the width and height
		/// passed to Arrange, so 50 with 400 available gives 200. When false, they are absolute
		/// sizes.
		/// </summary>
		public bool SizeIsRelativeToAvailableSpace
		{
			get
			{
				return _sizeIsRelativeToAvailableSpace;
			}
			set
			{
				_sizeIsRelativeToAvailableSpace = value;
			}
		}

		/// <summary>
		/// Zero means not set. With a nonzero height, the width then follows from the aspect ratio.
		/// </summary>
		public double AnnotationWidth
		{
			get
			{
				return _annotationWidth;
			}
			set
			{
				if (value < 0.0)
					throw new ArgumentOutOfRangeException("AnnotationWidth");

				_annotationWidth = value;
			}
		}

		public double AnnotationHeight
		{
			get
			{
				return _annotationHeight;
			}
			set
			{
				if (value < 0.0)
					throw new ArgumentOutOfRangeException("AnnotationHeight");

				_annotationHeight = value;
			}
		}

		/// <summary>
		/// Near puts the annotation just inside the left margins. Center centres it in the
		/// available width, but never further left than the margins. Far puts it just inside the
		/// right margins.
		/// </summary>
		public PdfGraphicAlign HorizontalAlign
		{
			get
			{
				return _horizontalAlign;
			}
			set
			{
				_horizontalAlign = value;
			}
		}

		public PdfGraphicAlign VerticalAlign
		{
			get
			{
				return _verticalAlign;
			}
			set
			{
				_verticalAlign = value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Arranges once against the given width and a very large height, then returns the height
		/// of the outer box, which is the annotation height plus the top and bottom inner and outer
		/// margins. The value is cached by width alone, so a repeat call with the same width
		/// returns the stored height even if size or margins changed in between; GetRequiredHeight
		/// clears that cache.
		/// </summary>
		public override double GetContentHeight(double width)
		{
			if(widthForContentHeight != width)
			{
				widthForContentHeight = width;
	
				double outputHeight = 0.0;
	
				var boxArray = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
	
				InitializeArrange();
	
				Arrange(0, 0, width, 999999999.0, boxArray, ref outputHeight);
	
				// Resets the pass count so the real layout's first Arrange is again treated as
				// pass 1.
				_arrangeCount = 0;
	
				contentHeight =  boxArray[2].Height;
			}

			return contentHeight;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Never divides the annotation. A first-pass fit returns this for the current area and
		/// null for the remainder; a misfit returns null and this, which moves the whole block on.
		/// </summary>
		internal override PdfFlowContent[] Split(double availableWidth, double availableHeight)
		{
			var newContents = new PdfFlowContent[2];

			double newY = 0.0;

            PdfVisualRectangle[] contentBounds = { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

			InitializeArrange();

            int result = Arrange(0, 0, availableWidth, availableHeight, contentBounds, ref newY);

			// Without this reset, the trial pass would make the next Arrange skip the misfit test.
			_arrangeCount = 0;

			if (result == 1)
			{
				newContents[0] = this;
				newContents[1] = null;
			}
			else
			{
				newContents[0] = null;
				newContents[1] = this;
			}

			return newContents;
		}

		internal override void InitializeArrange()
		{
			_arrangeCount = 0;
		}

		/// <summary>
		/// Returns 1 when placed, and -1 when the first pass since InitializeArrange finds that the
		/// block does not fit. contentBounds needs three rectangles: [0] the annotation, [1] that
		/// plus inner margins, [2] that plus outer margins, all offset by x and y. nextConstraintY
		/// receives the vertical space used.
		/// </summary>
		internal override int Arrange(double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] contentBounds, ref double nextConstraintY)
		{
			PdfPoint imageLocation = new PdfPoint();
			PdfSize imageSize = new PdfSize();

			PdfPoint contentLocation = new PdfPoint();
			PdfSize contentSize = new PdfSize();

			nextConstraintY = 0;
			_arrangeCount++;

			double imageWidth = _annotation.VisualRectangle.Width;
			double imageHeight = _annotation.VisualRectangle.Height;

			// Width over height of the annotation's own rectangle, used to fill in a zero
			// dimension; for example, 200 by 100 gives 2.
			double imageRatio = imageWidth * 1 / imageHeight;

			if (_annotationWidth == 0.0 && _annotationHeight == 0.0)
			{
				imageSize.Width = imageWidth;
				imageSize.Height = imageHeight;
			}
			else
			{
				// Example: with a 200 by 100 annotation, width 50 percent of 400 gives 200. A
				// requested height of 0 gives 0 here and is replaced below with 200 / 2 = 100.
				if (_sizeIsRelativeToAvailableSpace == true)
				{
					imageSize.Width = availableWidth * _annotationWidth / 100;
					imageSize.Height = availableHeight * _annotationHeight / 100;
				}
				else
				{
					imageSize.Width = _annotationWidth;
					imageSize.Height = _annotationHeight;
				}

				if (_annotationHeight == 0.0)
				{
					imageSize.Height = imageSize.Width / imageRatio;
				}
				else
				{
					if (_annotationWidth == 0.0)
						imageSize.Width = imageSize.Height * imageRatio;
				}
			}


			// Assumes success. The two size checks can turn this into -1 only on pass 1, so a
			// later pass places the block even when it overflows.
			_arrangeResult = 1;

			// The width check counts inner and outer margins on both sides; for example, 200 + 10
			// + 10 + 5 + 5 = 230 fits in 400.
			if ((imageSize.Width + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right > availableWidth))
			{
				if (_arrangeCount == 1)
				{
					//incomplete
					_arrangeResult = -1;
				}
			}
			else if (imageSize.Height + InnerMargins.Top + OuterMargins.Top > availableHeight)
			{
				if (_arrangeCount == 1)
				{
					//incomplete
					_arrangeResult = -1;
				}
			}


			// On a misfit, location and content size keep the values they were constructed with,
			// so the boxes below carry only the x, y and margin offsets.
			if (_arrangeResult == 1)
			{
				contentSize.Width = imageSize.Width + InnerMargins.Left + InnerMargins.Right;
				contentSize.Height = imageSize.Height + InnerMargins.Top + InnerMargins.Bottom;

				switch (_horizontalAlign)
				{
					case PdfGraphicAlign.Near:
						{
							imageLocation.X = OuterMargins.Left + InnerMargins.Left;
						}
						break;
					case PdfGraphicAlign.Center:
						{
							// Centres in the full available width, so (400 - 200) / 2 = 100, then
							// clamps so the annotation never starts inside the left margins.
							imageLocation.X = (availableWidth - imageSize.Width) / 2;

							if (imageLocation.X < InnerMargins.Left + OuterMargins.Left)
							{
								imageLocation.X = InnerMargins.Left + OuterMargins.Left;
							}
						}
						break;
					case PdfGraphicAlign.Far:
						{
							imageLocation.X = availableWidth - imageSize.Width - InnerMargins.Right - OuterMargins.Right;
						}
						break;
				}

				switch (_verticalAlign)
				{
					case PdfGraphicAlign.Near:
						{
							imageLocation.Y = OuterMargins.Top + InnerMargins.Top;
							// Reports only the block's own outer height as used, so following
							// content can start just below it.
							nextConstraintY = imageSize.Height + InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom;
						}
						break;

					case PdfGraphicAlign.Center:
						{
							// Centres in the full available height, clamped below the top margins,
							// and reports the whole available height as used.
							imageLocation.Y = (availableHeight - imageSize.Height) / 2;

							if (imageLocation.Y < InnerMargins.Top + OuterMargins.Top)
							{
								imageLocation.Y = InnerMargins.Top + OuterMargins.Top;
							}

							nextConstraintY = availableHeight;
						}
						break;

					case PdfGraphicAlign.Far:
						{
							// Aligns to the bottom margins and also claims the whole available
							// height.
							imageLocation.Y = availableHeight - imageSize.Height - InnerMargins.Bottom - OuterMargins.Bottom;

							nextConstraintY = availableHeight;
						}
						break;
				}

				contentLocation.X = imageLocation.X - InnerMargins.Left;
				contentLocation.Y = imageLocation.Y - InnerMargins.Top;
			}

			contentBounds[0].Left = x + imageLocation.X;
			contentBounds[0].Top = y + imageLocation.Y;
			contentBounds[0].Width = imageSize.Width;
			contentBounds[0].Height = imageSize.Height;

			// Box 1 is the padded area where Draw paints the background.
			contentBounds[1].Left = x + contentLocation.X;
			contentBounds[1].Top = y + contentLocation.Y;
			contentBounds[1].Width = contentSize.Width;
			contentBounds[1].Height = contentSize.Height;

			// Box 2 adds the outer margins; its height is what GetContentHeight returns.
			contentBounds[2].Left = x + contentLocation.X - OuterMargins.Left;
			contentBounds[2].Top = y + contentLocation.Y - OuterMargins.Top;
			contentBounds[2].Width = contentSize.Width + OuterMargins.Left + OuterMargins.Right;
			contentBounds[2].Height = contentSize.Height + OuterMargins.Top + OuterMargins.Bottom;

			return _arrangeResult;
		}

		/// <summary>
		/// Uses only the contentBounds filled by an earlier Arrange, not x, y or the available
		/// size. Only when the graphics belong to a PdfPage is the annotation added to that page
		/// and positioned.
		/// </summary>
		internal override void Draw(PdfGraphics graphics, double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] contentBounds)
		{
			if (Background != null)
				graphics.DrawRectangle(Background, contentBounds[1].Left, contentBounds[1].Top, contentBounds[1].Width, contentBounds[1].Height);

			var page = graphics.GraphicsContainer as PdfPage;

			if (page != null)
			{
				page.Annotations.Add(_annotation);


				// Text and file attachment annotations are moved by their top-left Location. Any
				// other annotation takes box 0 as its whole VisualRectangle, size included.
				if(_annotation is PdfTextAnnotation)
				{
					((PdfTextAnnotation)_annotation).Location = new PdfPoint(contentBounds[0].Left, contentBounds[0].Top);
				}
				else if (_annotation is PdfFileAttachmentAnnotation)
				{
					((PdfFileAttachmentAnnotation)_annotation).Location = new PdfPoint(contentBounds[0].Left, contentBounds[0].Top);
				}
				else
				{
					_annotation.VisualRectangle = contentBounds[0];
				}
			}
		}

		#endregion

		#region Private Fields

		private PdfAnnotation _annotation;

		private int _arrangeResult; // result of the Arrange method.

		private int _arrangeCount; // count arrange passes.

		private bool _sizeIsRelativeToAvailableSpace;

		private double _annotationWidth;

		private double _annotationHeight;

		private PdfGraphicAlign _horizontalAlign;

		private PdfGraphicAlign _verticalAlign;
		#endregion
	}
}
