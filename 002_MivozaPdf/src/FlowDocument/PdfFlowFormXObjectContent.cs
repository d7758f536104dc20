/*
 * Lays out a form XObject as a single block that is never split, and draws it. Arrange takes the
 * drawn size from the object's own Width and Height or from the requested size, checks it plus
 * margins against the available area, aligns it and fills three nested boxes. GetContentHeight
 * measures with Arrange and caches the outer height per width, and Split uses it to keep the block
 * on the current area or push it whole to the next. Draw paints the background over the padded box
 * and draws the XObject into the innermost box.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	public class PdfFlowFormXObjectContent : PdfFlowContent
	{
		public PdfFlowFormXObjectContent(PdfFormXObject formXObject)
			: this(formXObject, 0, 0)
		{
		}

		/// <summary>
		/// A zero in one dimension is derived from the other through the XObject's proportions, and
		/// zeros in both keep its own Width and Height.
		/// </summary>
		public PdfFlowFormXObjectContent(PdfFormXObject formXObject, double width, double height)
		{
			if (formXObject == null)
				throw new ArgumentNullException("image");

			_formXObject = formXObject;

			_formXObjectWidth = width;
			_formXObjectHeight = height;

			// With the pass count at zero, the next Arrange is pass 1, which is the only pass that
			// can report a misfit.
			_arrangeCount = 0;
			_sizeIsRelativeToAvailableSpace = false;
			_horizontalAlign = PdfGraphicAlign.Near;
			_verticalAlign = PdfGraphicAlign.Near;
		}


		#region Public Properties

		/// <summary>
		/// When true, the requested width and height are percentages of the available size given to
		/// Arrange; when false, they are absolute.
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

		public double FormXObjectWidth
		{
			get
			{
				return _formXObjectWidth;
			}
			set
			{
				if (value < 0.0)
					throw new ArgumentOutOfRangeException("FormXObjectWidth");

				_formXObjectWidth = value;
			}
		}

		/// <summary>
		/// Zero means derive from the width; a negative value throws.
		/// </summary>
		public double FormXObjectHeight
		{
			get
			{
				return _formXObjectHeight;
			}
			set
			{
				if (value < 0.0)
					throw new ArgumentOutOfRangeException("FormXObjectHeight");

				_formXObjectHeight = value;
			}
		}

		/// <summary>
		/// Center uses the full available width and is clamped so the XObject never starts inside
		/// the left margins.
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
		/// Measures by arranging against the width and a very large height, and returns the height
		/// of box 2. Only the width keys the cache, so other changes show only after a different
		/// width or GetRequiredHeight.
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
	
				// Leaves the pass count at zero so a later layout pass is still pass 1.
				_arrangeCount = 0;
	
				contentHeight =  boxArray[2].Height;
			}

			return contentHeight;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// The XObject is never cut: a first-pass fit gives this and null, and a misfit gives null
		/// and this, sending the whole block to the following area.
		/// </summary>
		internal override PdfFlowContent[] Split(double availableWidth, double availableHeight)
		{
			var newContents = new PdfFlowContent[2];

			double newY = 0.0;

			var boxArray = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

			InitializeArrange();

			int result = Arrange(0, 0, availableWidth, availableHeight, boxArray, ref newY);

			// Resets the count so this trial does not stop the next real Arrange from reporting a
			// misfit.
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
		/// Returns 1 or, on the first pass after InitializeArrange, -1 when the size plus margins
		/// does not fit. It fills box [0] (the XObject), [1] (plus inner margins) and [2] (plus
		/// outer margins), offset by x and y, and sets nextConstraintY to the height used.
		/// </summary>
		internal override int Arrange(double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] contentBounds, ref double nextConstraintY)
		{
			PdfPoint formXObjectLocation = new PdfPoint();
			PdfSize formXObjectSize = new PdfSize();

			PdfPoint contentLocation = new PdfPoint();
			PdfSize contentSize = new PdfSize();

			nextConstraintY = 0;
			_arrangeCount++;

			// Width over height of the XObject itself; for example, 300 by 150 gives 2.
			double imageRatio = _formXObject.Width * 1 / _formXObject.Height;

			if (_formXObjectWidth == 0.0 && _formXObjectHeight == 0.0)
			{
				formXObjectSize.Width = _formXObject.Width;
				formXObjectSize.Height = _formXObject.Height;
			}
			else
			{
				if (_sizeIsRelativeToAvailableSpace == true)
				{
					formXObjectSize.Width = availableWidth * _formXObjectWidth / 100;
					formXObjectSize.Height = availableHeight * _formXObjectHeight / 100;
				}
				else
				{
					formXObjectSize.Width = _formXObjectWidth;
					formXObjectSize.Height = _formXObjectHeight;
				}

				// Example: an absolute height of 60 with width 0 leaves height 60 and sets width
				// to 60 * 2 = 120, keeping the XObject's proportions.
				if (_formXObjectHeight == 0.0)
				{
					formXObjectSize.Height = formXObjectSize.Width / imageRatio;
				}
				else
				{
					if (_formXObjectWidth == 0.0)
						formXObjectSize.Width = formXObjectSize.Height * imageRatio;
				}
			}


			// The size checks below can only lower this on pass 1, so any later pass accepts an
			// oversized block.
			_arrangeResult = 1;

			if ((formXObjectSize.Width + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right > availableWidth))
			{
				if (_arrangeCount == 1)
				{
					//incomplete
					_arrangeResult = -1;
				}
			}
			else if (formXObjectSize.Height + InnerMargins.Top + OuterMargins.Top > availableHeight)
			{
				if (_arrangeCount == 1)
				{
					//incomplete
					_arrangeResult = -1;
				}
			}


			// When the block does not fit, the boxes are still written, using the location and
			// size values the locals were constructed with.
			if (_arrangeResult == 1)
			{
				contentSize.Width = formXObjectSize.Width + InnerMargins.Left + InnerMargins.Right;
				contentSize.Height = formXObjectSize.Height + InnerMargins.Top + InnerMargins.Bottom;

				switch (_horizontalAlign)
				{
					case PdfGraphicAlign.Near:
						{
							formXObjectLocation.X = OuterMargins.Left + InnerMargins.Left;
						}
						break;
					case PdfGraphicAlign.Center:
						{
							// Example: (400 - 120) / 2 = 140, unless that falls inside the left
							// margins.
							formXObjectLocation.X = (availableWidth - formXObjectSize.Width) / 2;

							if (formXObjectLocation.X < InnerMargins.Left + OuterMargins.Left)
							{
								formXObjectLocation.X = InnerMargins.Left + OuterMargins.Left;
							}
						}
						break;
					case PdfGraphicAlign.Far:
						{
							// Right-aligns; for example, 400 - 120 - 10 - 5 = 265 with inner right
							// 10 and outer right 5.
							formXObjectLocation.X = availableWidth - formXObjectSize.Width - InnerMargins.Right - OuterMargins.Right;
						}
						break;
				}

				switch (_verticalAlign)
				{
					case PdfGraphicAlign.Near:
						{
							formXObjectLocation.Y = OuterMargins.Top + InnerMargins.Top;
							// Near reports the full outer height of the block as consumed, letting
							// later content follow directly below.
							nextConstraintY = formXObjectSize.Height + InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom;
						}
						break;

					case PdfGraphicAlign.Center:
						{
							formXObjectLocation.Y = (availableHeight - formXObjectSize.Height) / 2;

							if (formXObjectLocation.Y < InnerMargins.Top + OuterMargins.Top)
							{
								formXObjectLocation.Y = InnerMargins.Top + OuterMargins.Top;
							}

							// Center and Far report the whole available height as consumed,
							// leaving no room below on this area.
							nextConstraintY = availableHeight;
						}
						break;

					case PdfGraphicAlign.Far:
						{
							formXObjectLocation.Y = availableHeight - formXObjectSize.Height - InnerMargins.Bottom - OuterMargins.Bottom;

							nextConstraintY = availableHeight;
						}
						break;
				}

				// The padded content box starts one inner margin above and to the left of the
				// XObject.
				contentLocation.X = formXObjectLocation.X - InnerMargins.Left;
				contentLocation.Y = formXObjectLocation.Y - InnerMargins.Top;
			}

			contentBounds[0].Left = x + formXObjectLocation.X;
			contentBounds[0].Top = y + formXObjectLocation.Y;
			contentBounds[0].Width = formXObjectSize.Width;
			contentBounds[0].Height = formXObjectSize.Height;

			contentBounds[1].Left = x + contentLocation.X;
			contentBounds[1].Top = y + contentLocation.Y;
			contentBounds[1].Width = contentSize.Width;
			contentBounds[1].Height = contentSize.Height;

			// Box 2 is the padded box widened by the outer margins on every side; GetContentHeight
			// returns its height.
			contentBounds[2].Left = x + contentLocation.X - OuterMargins.Left;
			contentBounds[2].Top = y + contentLocation.Y - OuterMargins.Top;
			contentBounds[2].Width = contentSize.Width + OuterMargins.Left + OuterMargins.Right;
			contentBounds[2].Height = contentSize.Height + OuterMargins.Top + OuterMargins.Bottom;

			return _arrangeResult;
		}

		/// <summary>
		/// Reads only the contentBounds from an earlier Arrange. It paints the background over box
		/// 1, then draws the XObject scaled into box 0, whatever the graphics container is.
		/// </summary>
		internal override void Draw(PdfGraphics graphics, double x, double y, double availableWidth, double availableHeight, PdfVisualRectangle[] contentBounds)
		{
			if (Background != null)
				graphics.DrawRectangle(Background, contentBounds[1].Left, contentBounds[1].Top, contentBounds[1].Width, contentBounds[1].Height);


			graphics.DrawFormXObject(_formXObject, contentBounds[0].Left, contentBounds[0].Top, contentBounds[0].Width, contentBounds[0].Height);

		}

		#endregion

		#region Private Fields

		private PdfFormXObject _formXObject;

		private int _arrangeResult; // result of the Arrange method.

		private int _arrangeCount; // count arrange passes.

		private bool _sizeIsRelativeToAvailableSpace;

		private double _formXObjectWidth;

		private double _formXObjectHeight;

		private PdfGraphicAlign _horizontalAlign;

		private PdfGraphicAlign _verticalAlign;
		#endregion
	}
}
