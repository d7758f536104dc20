using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the USPS FIM Barcode class.
    /// </summary>
    public class PdfUspsFimBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Creates new instance of USPS FIM barcode class.
        /// </summary>
        public PdfUspsFimBarcode()
        {
        }
        /// <summary>
        /// Creates new instance of USPS FIM barcode class. Data to encode will be set to value passed to this constructor.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfUspsFimBarcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            // The base Initialize is not called, so every setting this barcode needs is set here.
            startSymbol = stopSymbol = default(char);
            enableCheckSum = false;
            showCheckSum = false;
            allowedSymbols = "ABCD";
            // A single letter A–D is encoded, with no check digit, no start or stop symbol, and no
            // text.
            requiredLength = new int[] {1};
            intercharacterGapSize = 0;
            barcodeTextPosition = PdfBarcodeTextPosition.None;

            symbols['A'] = new BarcodeSymbol('A', 0, new byte[] {1, 1, 1, 5, 1, 5, 1, 1, 1});
            symbols['B'] = new BarcodeSymbol('B', 1, new byte[] {1, 3, 1, 1, 1, 3, 1, 1, 1, 3, 1});
            symbols['C'] = new BarcodeSymbol('C', 2, new byte[] {1, 1, 1, 3, 1, 3, 1, 3, 1, 1, 1});
            symbols['D'] = new BarcodeSymbol('D', 3, new byte[] {1, 1, 1, 1, 1, 3, 1, 3, 1, 1, 1, 1, 1});
        }
    }
}
