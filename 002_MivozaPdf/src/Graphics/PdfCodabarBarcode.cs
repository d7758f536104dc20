using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Codabar is a discrete, self-checking barcode. It uses the digits 0 through 9 and six additional characters (-$:/.+). 
    /// Each Codabar character is composed of a series of four bars and three inner spaces.
    /// </summary>
    public class PdfCodabarBarcode
        : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of PdfCodabarBarcode class.
        /// </summary>
        public PdfCodabarBarcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfCodabarBarcode class with the specified data.
        /// </summary>
        public PdfCodabarBarcode(string data)
        {
            this.Data = data;
        }
        
        /// <summary>
        /// Initializes object in overridden class.
        /// </summary>
        protected override void Initialize()
        {
            this.startSymbol = 'A';
            this.stopSymbol = 'B';
            // Start and stop symbols are not in the allowed set, so they cannot appear in the data
            // itself.
            this.allowedSymbols = "0123456789-$:/.+";

            // Every symbol has 7 elements, four bars and three spaces, and a check value of 0, so
            // GetSymbolByValue is not meaningful for Codabar.
            this.symbols['0'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 1, 2, 2 });
            this.symbols['1'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('1', 0, new byte[] { 1, 1, 1, 1, 2, 2, 1 });
            this.symbols['2'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('2', 0, new byte[] { 1, 1, 1, 2, 1, 1, 2 });
            this.symbols['3'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('3', 0, new byte[] { 2, 2, 1, 1, 1, 1, 1 });
            this.symbols['4'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('4', 0, new byte[] { 1, 1, 2, 1, 1, 2, 1 });
            this.symbols['5'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('5', 0, new byte[] { 2, 1, 1, 1, 1, 2, 1 });
            this.symbols['6'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('6', 0, new byte[] { 1, 2, 1, 1, 1, 1, 2 });
            this.symbols['7'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('7', 0, new byte[] { 1, 2, 1, 1, 2, 1, 1 });
            this.symbols['8'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('8', 0, new byte[] { 1, 2, 2, 1, 1, 1, 1 });
            this.symbols['9'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('9', 0, new byte[] { 2, 1, 1, 2, 1, 1, 1 });
            this.symbols['-'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('-', 0, new byte[] { 1, 1, 1, 2, 2, 1, 1 });
            this.symbols['$'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('$', 0, new byte[] { 1, 1, 2, 2, 1, 1, 1 });
            this.symbols[':'] = new Mivoza.Pdf.Pcl.BarcodeSymbol(':', 0, new byte[] { 2, 1, 1, 1, 2, 1, 2 });
            this.symbols['/'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('/', 0, new byte[] { 2, 1, 2, 1, 1, 1, 2 });
            this.symbols['.'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('.', 0, new byte[] { 2, 1, 2, 1, 2, 1, 1 });
            this.symbols['+'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('+', 0, new byte[] { 1, 1, 2, 1, 2, 1, 2 });
            this.symbols['A'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('A', 0, new byte[] { 1, 1, 2, 2, 1, 2, 1 });
            this.symbols['B'] = new Mivoza.Pdf.Pcl.BarcodeSymbol('B', 0, new byte[] { 1, 2, 1, 2, 1, 1, 2 });
        }
    }
}
