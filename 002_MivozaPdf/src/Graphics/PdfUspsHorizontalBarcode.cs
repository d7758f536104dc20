/*
 * Draws a barcode whose bars are all identical and stacked along y. Each character of the symbol
 * string becomes one bar, yDimension wide and xDimension tall, with a gap of one xDimension
 * between bars. GetActualWidth and GetActualHeight therefore swap the usual roles: the width comes
 * from yDimension plus the top and bottom quiet zones, and the height comes from the base bar
 * count. GetDataToEncode replaces the data with a run of '1' that is one character shorter than
 * the data. Text is off by default, so the font is touched only if a text position is set.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the USPS Horizontal Barcode class.
    /// </summary>
    public class PdfUspsHorizontalBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Creates new instance of USPS Horizontal barcode class.
        /// </summary>
        public PdfUspsHorizontalBarcode()
        {
        }
        /// <summary>
        /// Creates new instance of USPS Horizontal barcode class. Data to encode will be set to value passed to this constructor.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfUspsHorizontalBarcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            // Every quiet zone is 1 module. In Render the zones are multiplied by xDimension to
            // become offsets.
            QuietZones.Left = QuietZones.Right = QuietZones.Top = QuietZones.Bottom = 1;
            stopSymbol = 'E';
            barcodeTextPosition = PdfBarcodeTextPosition.None;
            allowedSymbols = "1";
            xDimension = 9;
            // With these values each bar spans 72 units along x and 9 along y.
            yDimension = 72;
            intercharacterGapSize = 0;

            symbols['1'] = new BarcodeSymbol('1', 1, new byte[] {1, 1});

            symbols['E'] = new BarcodeSymbol('E', 1, new byte[] {1});
        }

        protected override double GetActualWidth()
        {
            // Example: top and bottom zones of 1 give 72 + 2 * 9 = 90. The font size is added only
            // for text at Top or Bottom.
            double width = yDimension + ((QuietZoneTop + QuietZoneBottom)*xDimension);
            if (barcodeTextPosition == PdfBarcodeTextPosition.Top ||
                barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
            {
                if (font != null)
                {
                    width += font.Size;
                }
            }

            return width;
        }

        protected override double GetActualHeight()
        {
            // Because the bars stack along y, the base class's GetBarcodeWidth count times
            // xDimension becomes the height.
            return GetBarcodeWidth()*xDimension;
        }


        protected internal override void Render()
        {
            string barcode = GetBarcodeSymbols();
            double width = GetActualWidth();
            if (width == 0)
            {
                // Nothing is drawn when the width is zero.
                return;
            }

            double textWidth = 0;
            double gap = 0;
            double barHeight = Height;
            double barWidth = Width;
            // Bars begin after the top quiet zone. With the defaults that is outputLength + 9.
            double actualY = outputLength + QuietZoneTop*xDimension;
            string barcodeText = GetBarcodeText();

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                // Whenever a text position other than None is chosen, font must be set, because it
                // is used here directly.
                textWidth = font.GetTextWidth(barcodeText);
                gap = font.Size;
            }

            if (backgroundColor != null)
            {
                // The background fills the whole Width by Height area before any bar is drawn.
                renderer.DrawBar((left), outputLength, barWidth, barHeight, backgroundColor);
            }

            // Only the top and bottom quiet zones are subtracted, leaving the height that is
            // passed to the text drawing.
            barHeight -= (QuietZoneTop + QuietZoneBottom)*xDimension;
            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                if (barcodeTextPosition == PdfBarcodeTextPosition.Top ||
                    barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
                {
                    if (barcodeTextPosition == PdfBarcodeTextPosition.Top)
                    {
                        // Text at the Top moves the first bar down by the font size plus 1.
                        actualY += gap + 1;
                    }
                }
            }

            double x = left + QuietZoneLeft*xDimension;
            // Every character draws the same bar, whatever its symbol entry. With xDimension 9,
            // bars start at actualY, actualY + 18, actualY + 36 and so on, leaving 9-unit gaps.
            for (var i = 0; i < barcode.Length; i++)
            {
                renderer.DrawBar(x, actualY, yDimension, xDimension, barColor);
                actualY += 2*xDimension;
            }

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                PdfStringVerticalAlign align;
                // Top and TopEmbedded align the text to the top. Every other position aligns it to
                // the bottom.
                if (barcodeTextPosition == PdfBarcodeTextPosition.Top ||
                    barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
                {
                    align = PdfStringVerticalAlign.Top;
                }
                else
                {
                    align = PdfStringVerticalAlign.Bottom;
                }

                renderer.DrawCenteredText(barcodeText, font, left, outputLength + QuietZoneTop*xDimension, width, barHeight,
                    textWidth, align, textColor, backgroundColor);
            }
        }

        protected override string GetDataToEncode(string originalData)
        {
            // Example: 5 characters of data give "1111". Empty data makes the width -1, so PadLeft
            // throws ArgumentOutOfRangeException.
            return "".PadLeft(originalData.Length - 1, '1');
        }
    }
}
