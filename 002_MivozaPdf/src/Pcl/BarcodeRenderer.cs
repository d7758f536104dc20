/*
 * Draws barcode pieces (thin lines, filled bars and text labels) onto the PdfGraphics held in
 * Graphics. Graphics must be set before any draw call, since every method uses it directly.
 * DrawCenteredText forwards to DrawText, which places the text by alignment and, for top or bottom
 * alignment, paints a background strip behind it.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class BarcodeRenderer
    {
		private PdfGraphics graphics;

		internal BarcodeRenderer()
        {
        }

		internal PdfGraphics Graphics
        {
            get
            {
                return graphics;
            }
            set
            {
                graphics = value;
            }
        }
		
        /// <summary>
        /// Strokes with a fixed 0.3 pen width in the given color; w and h are passed unchanged as
        /// the last two arguments of PdfGraphics.DrawLine.
        /// </summary>
        internal void DrawLine(double x, double y, double w, double h, PdfColor color)
        {
			PdfPen pen = new PdfPen(color, 0.3f);
			graphics.DrawLine(pen, x, y, w, h);
        }

		internal void DrawBar(double x, double y, double w, double h, PdfColor color)
		{
			// A zero-width bar is skipped, so no empty rectangle is emitted.
			if(w == 0)
			{
				return;
			}

			PdfBrush brush = new PdfBrush(color);

			graphics.DrawRectangle(null, brush, x, y, w, h, 0);
		}

		internal void DrawCenteredText(string text, PdfFont font, double x, double y, double width, double height, double backgroundWidth, PdfStringVerticalAlign verticalAlign, PdfColor textColor, PdfColor backgroundColor)
		{
			DrawText(text, font, x, y, width, height, backgroundWidth, PdfStringHorizontalAlign.Center, verticalAlign, textColor, backgroundColor);
		}

		internal void DrawText(string text, PdfFont font, double x, double y, double width, double height, double backgroundWidth, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, PdfColor textColor, PdfColor backgroundColor)
		{
			PdfBrush textBrush = new PdfBrush(textColor);
			PdfBrush backgroundBrush = null;

			if(backgroundColor != null)
			{
				backgroundBrush = new PdfBrush(backgroundColor);
			}

			double fontSize = font.Size;

			PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions(font, null, textBrush);
			PdfStringLayoutOptions layout = new PdfStringLayoutOptions();

			layout.HorizontalAlign = horizontalAlign;
			layout.VerticalAlign = verticalAlign;

			// The anchor X follows the alignment: for x 10 and width 40, Center gives 30, Right
			// gives 50, and any other value gives 10.
			switch(horizontalAlign)
			{
				case PdfStringHorizontalAlign.Center:
					layout.X = x + width / 2.0;
					break;
				case PdfStringHorizontalAlign.Right:
					layout.X = x + width;
					break;
				default:
					layout.X = x;
					break;
			}

			// Only Top and Bottom paint a background, a strip fontSize tall and backgroundWidth
			// wide, centred on x + width / 2 whatever the horizontal alignment; other vertical
			// alignments draw the text with no background and leave layout.Y unset.
			if(verticalAlign == PdfStringVerticalAlign.Top)
			{
				graphics.DrawRectangle(null, backgroundBrush, x + width / 2.0 - backgroundWidth / 2.0, y, backgroundWidth, fontSize, 0);
				layout.Y = y;
			}
			// For Bottom with height 20 and fontSize 10, the strip spans y + 10 to y + 20 and the
			// text Y is y + 19.
			if(verticalAlign == PdfStringVerticalAlign.Bottom)
			{
				graphics.DrawRectangle(null, backgroundBrush, x + width / 2.0 - backgroundWidth / 2.0, y + height - fontSize, backgroundWidth, fontSize, 0);
				layout.Y = y + height - fontSize * 0.1;
			}

			graphics.DrawString(text, appearance, layout);
		}
	}
}
