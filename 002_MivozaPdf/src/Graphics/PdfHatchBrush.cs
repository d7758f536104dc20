/*
 * Fills areas with a repeating hatch drawn into a colored tiling pattern whose cell size is fixed
 * at construction: 20 by 20, and Cross by default. UpdatePattern clears the pattern's content and
 * writes its bounding box. It then fills the whole cell with the background brush if one is set,
 * and draws the current style with the hatch pen. Setting Style to a different value, or setting
 * HatchColor or HatchBackgroundColor, redraws the cell at once. Line styles stroke with the pen,
 * the checkerboard, diamond and disc styles fill with a brush made from the pen's color, and the
 * circle styles stroke an ellipse.
 */
namespace Mivoza.Pdf.Graphics
{
	public class PdfHatchBrush : PdfPatternBrush
	{
		public PdfHatchBrush()
			: this( 20.0, 20.0)
		{
		}

		/// <summary>
		/// This chains to the 20 by 20 Cross constructor, so any other style makes the cell be
		/// drawn a second time.
		/// </summary>
		public PdfHatchBrush(PdfHatchBrushStyle style)
		: this()
		{ 
			this.Style = style;
		}

		public PdfHatchBrush(double width, double height)
			: this(width, height, PdfHatchBrushStyle.Cross)
		{
		}

		/// <summary>
		/// The pattern sits inside this brush's pattern color. Width, Height and UpdatePattern all
		/// reach it through that color's color space.
		/// </summary>
		public PdfHatchBrush(double width, double height, PdfHatchBrushStyle style)
			: base(new PdfPatternColor(new PdfPatternColorSpace(new PdfColoredTilingPattern(width, height))))
		{
			this.style = style;
			this.hatchPen = new PdfPen((PdfColor)PdfRgbColor.Black, 1.0);
			this.backgroundBrush = null;
			this.UpdatePattern();
		}

		public PdfHatchBrushStyle Style
		{
			get
			{
				return style;
			}
			set
			{
				if(this.style != value)
				{
					this.style = value;
					this.UpdatePattern();
				}
			}
		} 

		public PdfPen HatchColor
		{
			get
			{
				return hatchPen;
			}
			set
			{
				this.hatchPen = value;
				this.UpdatePattern();
			}
		}

		public PdfBrush HatchBackgroundColor
		{
			get
			{
				return backgroundBrush;
			}
			set
			{
				this.backgroundBrush = value;
				this.UpdatePattern();
			}
		}

		/// <summary>
		/// Read-only, so the cell size can be chosen only through the constructor.
		/// </summary>
		public double Width
		{
			get
			{
				return ((color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Width;
			}
		}

		public double Height
		{
			get
			{
				return ((color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Height;
			}
		}

		private void UpdatePattern()
		{
			double width = this.Width;
			double height = this.Height;
			PdfGraphics graphics = ((color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Graphics;
			graphics.ResetContent();
			graphics.GraphicsContainer.WriteBoundingBox();

			// The background is painted first so the hatch lies over it. With a null pen, or a
			// style that has no case below, only the background remains.
			if(this.backgroundBrush != null)
			{
				graphics.DrawRectangle(this.backgroundBrush, 0.0, 0.0, width, height);
			}
			if(this.hatchPen != null)
			{
				switch(this.style)
				{
					case PdfHatchBrushStyle.Cross:
						{
							this.DrawCross(graphics, width, height);
							break;
						}

					case PdfHatchBrushStyle.DiagonalCross:
						{
							this.DrawDiagonalCross(graphics, width, height);
							break;
						}

					case PdfHatchBrushStyle.ForwardDiagonal:
						{
							this.DrawForwardDiagonal(graphics, width, height);
							break;
						}

					case PdfHatchBrushStyle.BackwardDiagonal:
						{
							this.DrawBackwardDiagonal(graphics, width, height);
							break;
						}

					case PdfHatchBrushStyle.Horizontal:
						{
							this.DrawHorizontal(graphics, width, height);
							break;
						}

					case PdfHatchBrushStyle.Vertical:
						{
							this.DrawVertical(graphics, width, height);
							break;
						}

					case PdfHatchBrushStyle.CheckerBoard:
						{
							this.DrawCheckerBoard(graphics, width, height);
							break;
						}

					case PdfHatchBrushStyle.LargeDiamond:
						{
							this.DrawDiamond(graphics, 0.0, 0.0, width, height);
							break;
						}

					// The small variants are inset by a quarter and sized by half, which centers
					// them. In a 20 by 20 cell the shape spans 5 to 15 on both axes.
					case PdfHatchBrushStyle.SmallDiamond:
						{
							this.DrawDiamond(graphics, width / 4.0, height / 4.0, width / 2.0, height / 2.0);
							break;
						}

					case PdfHatchBrushStyle.LargeDisc:
						{
							this.DrawDisc(graphics, 0.0, 0.0, width, height);
							break;
						}

					case PdfHatchBrushStyle.SmallDisc:
						{
							this.DrawDisc(graphics, width / 4.0, height / 4.0, width / 2.0, height / 2.0);
							break;
						}

					case PdfHatchBrushStyle.LargeCircle:
						{
							this.DrawCircle(graphics, 0.0, 0.0, width, height);
							break;
						}

					case PdfHatchBrushStyle.SmallCircle:
						{
							this.DrawCircle(graphics, width / 4.0, height / 4.0, width / 2.0, height / 2.0);
							break;
						}
				}
			}
		}

		private void DrawCross(PdfGraphics graphics, double width, double height)
		{
			graphics.DrawLine(this.hatchPen, width / 2.0, 0.0, width / 2.0, height);
			graphics.DrawLine(this.hatchPen, 0.0, height / 2.0, width, height / 2.0);
		}

		private void DrawDiagonalCross(PdfGraphics graphics, double width, double height)
		{
			graphics.DrawLine(this.hatchPen, 0.0, 0.0, width, height);
			graphics.DrawLine(this.hatchPen, 0.0, height, width, 0.0);
		}

		/// <summary>
		/// All three lines share one slope, and the middle one joins (0, height) and (width, 0).
		/// The outer ones pass through the other two corners, (0, 0) and (width, height), and run
		/// past the cell. The stroke around those corners is then painted inside this tile as well,
		/// so the lines of neighboring tiles meet.
		/// </summary>
		private void DrawForwardDiagonal(PdfGraphics graphics, double width, double height)
		{
			graphics.DrawLine(this.hatchPen, -width, height, width, -height);
			graphics.DrawLine(this.hatchPen, 0.0, height, width, 0.0);
			graphics.DrawLine(this.hatchPen, 0.0, 2.0 * height, 2.0 * width, 0.0);
		}

		/// <summary>
		/// This mirrors DrawForwardDiagonal. The middle line joins (0, 0) and (width, height), and
		/// the outer lines pass through (0, height) and (width, 0).
		/// </summary>
		private void DrawBackwardDiagonal(PdfGraphics graphics, double width, double height)
		{
			graphics.DrawLine(this.hatchPen, -width, 0.0, width, 2.0 * height);
			graphics.DrawLine(this.hatchPen, 0.0, 0.0, width, height);
			graphics.DrawLine(this.hatchPen, 0.0, -height, 2.0 * width, height);
		}

		private void DrawHorizontal(PdfGraphics graphics, double width, double height)
		{
			graphics.DrawLine(this.hatchPen, 0.0, height / 2.0, width, height / 2.0);
		}

		private void DrawVertical(PdfGraphics graphics, double width, double height)
		{
			graphics.DrawLine(this.hatchPen, width / 2.0, 0.0, width / 2.0, height);
		}

		/// <summary>
		/// Fills the two quarter cells on opposite corners. A pen with a pattern color yields a
		/// PdfPatternBrush; any other color yields a plain PdfBrush.
		/// </summary>
		private void DrawCheckerBoard(PdfGraphics graphics, double width, double height)
		{
			PdfBrush brush = null;
			PdfPatternColor patternColor = (this.hatchPen.Color as PdfPatternColor);
			if(patternColor != null)
			{
				brush = new PdfPatternBrush(patternColor);
			}
			else
			{
				brush = new PdfBrush(this.hatchPen.Color);
			}

			graphics.DrawRectangle(brush, 0.0, 0.0, width / 2.0, height / 2.0);
			graphics.DrawRectangle(brush, width / 2.0, height / 2.0, width / 2.0, height / 2.0);
		}

		/// <summary>
		/// The vertices are the midpoints of the box's four sides. For a large diamond in a 20 by
		/// 20 cell they are (0, 10), (10, 0), (20, 10) and (10, 20).
		/// </summary>
		private void DrawDiamond(PdfGraphics graphics, double left, double top, double width, double height)
		{
			PdfBrush brush = null;
			PdfPatternColor patternColor = (this.hatchPen.Color as PdfPatternColor);
			if(patternColor != null)
			{
				brush = new PdfPatternBrush(patternColor);
			}
			else
			{
				brush = new PdfBrush(this.hatchPen.Color);
			}

			PdfPath path = new PdfPath();
			path.StartSubpath(left, top + (height / 2.0));
			path.AddLineTo(left + (width / 2.0), top);
			path.AddLineTo(left + width, top + (height / 2.0));
			path.AddLineTo(left + (width / 2.0), top + height);
			path.CloseSubpath();
			graphics.DrawPath(brush, path);
		}

		private void DrawDisc(PdfGraphics graphics, double left, double top, double width, double height)
		{
			PdfBrush brush = null;
			PdfPatternColor patternColor = (this.hatchPen.Color as PdfPatternColor);
			if(patternColor != null)
			{
				brush = new PdfPatternBrush(patternColor);
			}
			else
			{
				brush = new PdfBrush(this.hatchPen.Color);
			}
			graphics.DrawEllipse(brush, left, top, width, height);
		}

		/// <summary>
		/// Strokes the ellipse outline with the pen, whereas DrawDisc fills the same shape.
		/// </summary>
		private void DrawCircle(PdfGraphics graphics, double left, double top, double width, double height)
		{
			graphics.DrawEllipse(this.hatchPen, left, top, width, height);
		}

		PdfHatchBrushStyle style;
		PdfPen hatchPen;
		PdfBrush backgroundBrush;
	}
}
