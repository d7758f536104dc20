namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the Singapore Post Barcode class.
    /// </summary>
    public class PdfSingaporePostBarcode : PdfRm4sccBarcode
    {
        /// <summary>
        /// Creates new instance of Singapore Post barcode class.
        /// </summary>
        public PdfSingaporePostBarcode()
        {
        }
        /// <summary>
        /// Creates new instance of Singapore Post barcode class. Data to encode will be set to value passed to this constructor.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfSingaporePostBarcode(string data) : base(data)
        {
        }
    }
}
