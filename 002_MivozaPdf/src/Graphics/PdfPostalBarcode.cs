/*
 * Draws postal barcodes in which all bars have the same width and each element's code selects its
 * vertical extent. Render lays out the symbols from GetBarcodeSymbols from left to right with a
 * gap between them, and DrawSymbol turns each code into one bar.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the abstract base class for Postal barcode.
	/// </summary>
	public abstract class PdfPostalBarcode : Pdf1DBarcode
	{
		/// <summary>
		/// Initializes a new instance of PdfPostalBarcode class.
		/// </summary>
		public PdfPostalBarcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of PdfPostalBarcode class with the specified data to represent in barcode
		/// </summary>
		public PdfPostalBarcode(string data) :
			base(data)
		{
		}

		protected override void Initialize()
		{
			// Does not call a base Initialize; it only turns the checksum on.
			this.enableCheckSum = true;
		}

		/// <summary>
		/// With text shown, the bars lose the font size plus 1 in height, and with text on top they
		/// start at outputLength + fonHeight + 1, without the top quiet zone; the background covers
		/// the full Height.
		/// </summary>
		internal protected override void Render()
		{
			string symbols = this.GetBarcodeSymbols();

			double barcodeWidth = this.GetBarcodeWidth();

			if (barcodeWidth == 0)
			{
				return;
			}
            string barcodeText = this.GetBarcodeText();
		    double height = this.Height;
		    double textHeight = 0;
		    double fonHeight = 0;

		    double width = this.Width;

            double barTop = this.outputLength + this.QuietZoneTop * this.xDimension;
            if (this.BarcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                textHeight = this.font.GetTextWidth(barcodeText);
                fonHeight = this.font.Size;
                height = height - fonHeight - 1;

                if (this.BarcodeTextPosition == PdfBarcodeTextPosition.Top || this.BarcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
                {
                    barTop = this.outputLength + fonHeight + 1;
                }
            }

			if (this.backgroundColor != null)
            {
                this.renderer.DrawBar(this.left, this.outputLength, width, this.Height, this.backgroundColor);
            }

            // Quiet zones are subtracted after the text allowance, so the bar height is Height
            // minus both.
            height = height - (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension;

            double left = this.QuietZoneLeft * this.xDimension;
            for (int i = 0; i < symbols.Length; i++)
            {
                double charWidth = this.DrawSymbol(symbols[i], left, barTop, height, this.xDimension);

                // After each symbol, intercharacterGapSize X dimensions are added as a gap.
                left = left + charWidth + this.intercharacterGapSize * this.xDimension;
            }

            //barcode text part
            if (this.BarcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                PdfStringVerticalAlign textAlign = this.BarcodeTextPosition == PdfBarcodeTextPosition.Top || this.BarcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
                // The text is centered across the whole Width within the area inside the quiet
                // zones, and the background color is passed along.
                this.renderer.DrawCenteredText(barcodeText, this.font, 
												this.left, 
												this.outputLength + this.QuietZoneTop  * this.xDimension, 
												this.Width, 
												this.Height - (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension, 
												textHeight, textAlign, 
												this.textColor,
												this.backgroundColor);
            }
		}

		/// <summary>
		/// Renders a barcode symbol in pixels
		/// </summary>
		/// <param name="symbol">Barcode symbol to display in pixels</param>
		/// <param name="left">Barcode left start in pixels</param>
		/// <param name="top">Barcode top start in pixels</param>
		/// <param name="height">Barcode height in pixels</param>
		/// <param name="xdim">X dimension in pixels</param>
		/// <returns>The width of the symbol in pixels </returns>
		internal override double DrawSymbol(char symbol, double left, double top, double height, double xdim)
		{
			// Each width entry draws one xdim-wide bar whose code selects its vertical extent: 1
			// the lower half, 2 the full height, 3 the top five eighths, 0 a quarter starting at
			// three eighths, and 6 from three eighths down to the bottom; other codes draw nothing
			// but still take space.
			PostalBarcodeSymbol ce = (PostalBarcodeSymbol)this.symbols[symbol];
			double x = left;
			left += this.left;
			if (ce != null)
			{
				for (int i = 0; i < ce.Widths.Length; i++)
				{
					if (ce.Widths[i] == 1)
					{
						this.renderer.DrawBar(left + this.barWidthReduction / 2, top + height / 2, xdim - this.barWidthReduction, height / 2, this.barColor);
					}
					if (ce.Widths[i] == 2)
					{
						this.renderer.DrawBar(left + this.barWidthReduction / 2, top, xdim - this.barWidthReduction, height, this.barColor);
					}
					if (ce.Widths[i] == 3)
					{
						this.renderer.DrawBar(left + this.barWidthReduction / 2, top, xdim - this.barWidthReduction, 5 * height / 8, this.barColor);
					}
					if (ce.Widths[i] == 0)
					{
						this.renderer.DrawBar(left + this.barWidthReduction / 2, top + 3 * height / 8, xdim - this.barWidthReduction, 2 * height / 8, this.barColor);
					}
					if (ce.Widths[i] == 6)
					{
						this.renderer.DrawBar(left + this.barWidthReduction / 2, top + 3 * height / 8, xdim - this.barWidthReduction, 5 * height / 8, this.barColor);
					}

					left += xdim;

					// Each bar is followed by a one-xdim space except the last, so n entries
					// return (2n - 1) × xdim, e.g. 5 entries give 9 × xdim.
					if (i != ce.Widths.Length - 1)
					{
						left += xdim;
					}
				}
			}
			return left - this.left - x;
		}
	}
}
