/*
 * Draws a numeric barcode from fixed patterns of narrow and wide elements and can append a
 * weighted modulo-10 check digit. Initialize sets the digit, start and stop patterns and a default
 * wide-to-narrow ratio of 3. GetSymbolWidth and DrawSymbol both read that ratio, so changing
 * WideToNarrowRatio changes measured and drawn widths together.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents the PdfCode25Barcode class.
  /// </summary>
  public class PdfCode25Barcode : Pdf1DBarcode
  {
    /// <summary>
    /// Multiplier applied to the narrow width for any pattern entry above 1.
    /// </summary>
    protected double wideToNarrowRatio;

    /// <summary>
    /// Initializes new instance of PdfCode25Barcode class.
    /// </summary>
    public PdfCode25Barcode() : base() { }

    /// <summary>
    /// Initializes new instance of PdfCode25Barcode class.
    /// </summary>
    /// <param name="data">Barcode data.</param>
    public PdfCode25Barcode(string data) : base(data) { }

    /// <summary>
    /// Gets or sets wide to narrow ratio.
    /// </summary>
    public double WideToNarrowRatio
    {
      get { return wideToNarrowRatio; }
      set { wideToNarrowRatio = value; }
    }

    protected override void Initialize()
    {
      startSymbol = '\x00fe';
      stopSymbol = '\x00ff';

      allowedSymbols = "0123456789";

      wideToNarrowRatio = 3;

      symbols['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 3, 1, 3, 1, 1 });
      symbols['1'] = new BarcodeSymbol('1', 1, new byte[] { 3, 1, 1, 1, 1, 1, 1, 1, 3 });
      symbols['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 3, 1, 1, 1, 1, 1, 3 });
      symbols['3'] = new BarcodeSymbol('3', 3, new byte[] { 3, 1, 3, 1, 1, 1, 1, 1, 1 });
      symbols['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 1, 1, 3, 1, 1, 1, 3 });
      symbols['5'] = new BarcodeSymbol('5', 5, new byte[] { 3, 1, 1, 1, 3, 1, 1, 1, 1 });
      symbols['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 1, 3, 1, 3, 1, 1, 1, 1 });
      symbols['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 1, 1, 1, 3, 1, 3 });
      symbols['8'] = new BarcodeSymbol('8', 8, new byte[] { 3, 1, 1, 1, 1, 1, 3, 1, 1 });
      symbols['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 1, 3, 1, 1, 1, 3, 1, 1 });

      symbols['\x00fe'] = new BarcodeSymbol('\x00fe', 0, new byte[] { 3, 1, 3, 1, 1 });
      symbols['\x00ff'] = new BarcodeSymbol('\x00ff', 0, new byte[] { 3, 1, 1, 1, 3 });
    }

    /// <summary>
    /// Weights digits 3, 1, 3, ... starting from the rightmost one and returns the digit that
    /// brings the sum up to a multiple of 10. For "123": 3×3 + 2×1 + 1×3 = 14, 14 % 10 = 4, so the
    /// check digit is '6'.
    /// </summary>
    protected internal override char[] GetCheckSumSymbols()
    {
      if (enableCheckSum)
      {
        // This local array shadows the symbols field for the rest of the method.
        char[] symbols = new char[1];

        int sum = 0;

        bool odd = true;

        for (int i = data.Length - 1; i >= 0; i--)
        {
          int weight = odd ? 3 : 1;

          // Each character is taken as a digit by subtracting '0', so the data must hold only '0'
          // to '9'.
          int val = data[i] - '0';

          sum += val * weight;

          odd = !odd;
        }

        // A remainder of 0 needs its own branch because 48 + 10 would give ':' rather than a
        // digit.
        if (sum % 10 == 0)
          symbols[0] = '0';
        else
          symbols[0] = (char)(48 + (10 - sum % 10));

        return symbols;
      }

      return null;
    }

    internal override double GetSymbolWidth(char symbol)
    {
      BarcodeSymbol editor = symbols[symbol];

      return editor == null ? 0 : editor.GetWidth(wideToNarrowRatio);
    }

    /// <summary>
    /// Draws even-index entries as bars and skips odd-index entries as gaps. Any entry above 1
    /// counts as narrowWidth × wideToNarrowRatio and any other as narrowWidth. Returns the advance
    /// without the left offset: with ratio 3 and narrow width 1, '0' advances 13, and a missing
    /// symbol returns 0.
    /// </summary>
    internal override double DrawSymbol(char symbol, double x, double y,
      double height, double narrowWidth)
    {
      BarcodeSymbol editor = symbols[symbol];

      double startX = x;

      x += left;

      if (editor != null)
      {
        for (int pos = 0; pos < editor.Widths.Length; pos++)
        {
          if (pos % 2 == 0)
          {
            if (editor.Widths[pos] > 1)
            {
              double value = narrowWidth * wideToNarrowRatio;

              // Each bar is shifted by half of barWidthReduction and narrowed by all of it, while
              // x still moves by the full width, so the spacing between elements is unchanged.
              this.renderer.DrawBar(x + barWidthReduction / 2, y,
                value - barWidthReduction, height, barColor);

              x += value;
            }
            else
            {
              double value = narrowWidth;

              this.renderer.DrawBar(x + barWidthReduction / 2, y,
                value - barWidthReduction, height, barColor);

              x += value;
            }
          }
          else
          {
            if (editor.Widths[pos] > 1)
              x += narrowWidth * wideToNarrowRatio;
            else
              x += narrowWidth;
          }
        }
      }

      return x - left - startX;
    }
  }
}
