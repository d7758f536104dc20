/*
 * Encodes exactly 17 digits as a Code 128 C barcode with a check digit. The weights alternate 3
 * and 1, starting from the rightmost digit. The text shows "(00)", then the data and the check.
 * The symbol string places the fnc1 character and "00" before the data, then the check, inside the
 * optional start and stop symbols. Both output methods get the check from GetCheckSumSymbols.
 */
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the Sscc18 Barcode class.
    /// </summary>
    public class PdfSscc18Barcode : PdfCode128CBarcode
    {
        /// <summary>
        /// Creates new instance of Sscc18 barcode class.
        /// </summary>
        public PdfSscc18Barcode()
        {
        }
        /// <summary>
        /// Creates new instance of Sscc18 barcode class. Data to encode will be set to value passed to this constructor.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfSscc18Barcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            allowedSymbols = "0123456789";
            requiredLength = new int[] {17};
            showCheckSum = true;
            enableCheckSum = true;
        }

        internal protected override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char[] checkSumSymbol = new char[1];
                int checkSum = 0;
                // Starting toggle as true gives the last digit weight 3. Weights then alternate 1,
                // 3, ... moving left.
                bool toggle = true;
                for (int i = data.Length - 1; i >= 0; i--)
                {
                    int multiplier = toggle ? 3 : 1;
                    int digit = data[i] - 48;

                    checkSum += digit*multiplier;

                    toggle = !toggle;
                }

                // Example: "12345678901234567" weights to 155 and 155 % 10 = 5, so the check is
                // '5'. Any sum divisible by 10 yields '0'.
                if (checkSum%10 == 0)
                {
                    checkSumSymbol[0] = '0';
                }
                else
                {
                    checkSumSymbol[0] = (char) (48 + (10 - (checkSum%10)));
                }

                return checkSumSymbol;
            }

            return null;
        }

        protected override string GetBarcodeText()
        {
            string checkSum = "";
            if (showCheckSum)
            {
                char[] cs = GetCheckSumSymbols();
                if (cs != null)
                {
                    checkSum = new string(cs[0], 1);
                }
            }

            // For the example data this returns "(00)123456789012345675".
            return "(00)" + data + checkSum;
        }

        protected override string GetBarcodeSymbols()
        {
            // Each end is empty when its symbol is char 0 or when start and stop characters are
            // hidden.
            string startS = startSymbol == 0 || !showStartStopCharacters ? "" : new string(startSymbol, 1);
            string stopS = stopSymbol == 0 || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
            string fnc1 = new string('ð', 1);

            // This relies on enableCheckSum staying true, as Initialize sets it. When it is false,
            // GetCheckSumSymbols returns null and there is no element [0].
            char[] checkSumSymbols = GetCheckSumSymbols();
            var checkSum = new string(checkSumSymbols[0], 1);

            // The data is appended as given, not passed through GetDataToEncode.
            string formatted = startS + fnc1 + "00" + data + checkSum + stopS;

            return formatted;
        }
    }
}
