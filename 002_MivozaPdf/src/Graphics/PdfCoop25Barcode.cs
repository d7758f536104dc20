/*
 * Sets up a Code 25 barcode variant that accepts only the digits 0 to 9. It uses its own start and
 * stop characters and its own width tables for each symbol, all assigned in Initialize.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCoop25Barcode : PdfCode25Barcode
    {
        public PdfCoop25Barcode()
        {
        }

        public PdfCoop25Barcode(string data) : base(data)
        {
        }

        /// <summary>
        /// Assigns into symbols rather than creating it, so the symbols dictionary must already
        /// exist when this runs.
        /// </summary>
        protected override void Initialize()
        {
            // The start and stop characters are outside "0123456789", so they cannot be confused
            // with data digits.
            startSymbol = 'þ';

            stopSymbol = 'ÿ';

            allowedSymbols = "0123456789";

            // Two is the ratio between wide and narrow elements used for this variant.
            wideToNarrowRatio = 2;

            // Each digit is registered under its own character, with a value equal to the digit
            // and a five-entry width array.
            symbols['0'] = new BarcodeSymbol('0', 0, new byte[]
            {
                2,
                2,
                1,
                1,
                1
            });
            symbols['1'] = new BarcodeSymbol('1', 1, new byte[]
            {
                1,
                1,
                1,
                2,
                2
            });
            symbols['2'] = new BarcodeSymbol('2', 2, new byte[]
            {
                1,
                1,
                2,
                1,
                2
            });
            symbols['3'] = new BarcodeSymbol('3', 3, new byte[]
            {
                1,
                1,
                2,
                2,
                1
            });
            symbols['4'] = new BarcodeSymbol('4', 4, new byte[]
            {
                1,
                2,
                1,
                1,
                2
            });
            symbols['5'] = new BarcodeSymbol('5', 5, new byte[]
            {
                1,
                2,
                1,
                2,
                1
            });
            symbols['6'] = new BarcodeSymbol('6', 6, new byte[]
            {
                1,
                2,
                2,
                1,
                1
            });
            symbols['7'] = new BarcodeSymbol('7', 7, new byte[]
            {
                2,
                1,
                1,
                1,
                2
            });
            symbols['8'] = new BarcodeSymbol('8', 8, new byte[]
            {
                2,
                1,
                1,
                2,
                1
            });
            symbols['9'] = new BarcodeSymbol('9', 9, new byte[]
            {
                2,
                1,
                2,
                1,
                1
            });
            // The start and stop symbols have three-entry arrays, and both use value 0, the same
            // value as digit '0'.
            symbols['þ'] = new BarcodeSymbol('þ', 0, new byte[]
            {
                2,
                1,
                2
            });
            symbols['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[]
            {
                1,
                2,
                2
            });
        }
    }
}
