namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the Upca Barcode class.
    /// </summary>
    public class PdfUpcaBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Creates new instance of Upca barcode class.
        /// </summary>
        public PdfUpcaBarcode()
        {
        }
        /// <summary>
        /// Creates new instance of Upca barcode class. Data to encode will be set to value passed to this constructor.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfUpcaBarcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            separateCheckDigit = true;
            splitData = true;
            // Eleven digits are entered; the check digit is computed and appended to make twelve.
            requiredLength = new int[] {11};
            groupEncodeCount = 6;
            groupDisplayCount = 5;
        }

        protected override string GetBarcodeText()
        {
            char[] checkSums = null;
            string cs = "";
            if (enableCheckSum)
            {
                checkSums = GetCheckSumSymbols();
                // This assumes GetCheckSumSymbols returns a non-null array whenever enableCheckSum
                // is set.
                cs += checkSums[0];
            }

            return data + cs;
        }

        protected override string GetBarcodeSymbols()
        {
            string startS = startSymbol == 0 || !showStartStopCharacters ? "" : new string(startSymbol, 1);
            string stopS = stopSymbol == 0 || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
            string completeBarcodeData = GetBarcodeText();
            // A leading "0" is prepended so the 12 digits are encoded as a 13-digit EAN string.
            string formatted = startS + GetDataToEncode("0" + completeBarcodeData) + stopS;

            return formatted;
        }
    }
}
