/*
 * Encodes a seven-digit barcode on the EAN base class. The first digit must be '0' or '1', and the
 * last digit selects how ExpandToUpca pads the data into an 11-digit form. The check digit is
 * computed on that padded form and appended to the text. For the bars, the six digits after the
 * first are re-coded by adding offsets from a parityPatterns row. The row is chosen by that check
 * digit and the first digit.
 */
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the Upce Barcode class.
    /// </summary>
    public class PdfUpceBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Holds 20 rows of six offsets each. The rows are indexed by the check digit, plus 10 when
        /// the first data digit is not '0'.
        /// </summary>
        private byte[][] parityPatterns;

        /// <summary>
        /// Creates new instance of Upce barcode class.
        /// </summary>
        public PdfUpceBarcode()
        {
        }
        /// <summary>
        /// Creates new instance of Upce barcode class. Data to encode will be set to value passed to this constructor.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfUpceBarcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            separateCheckDigit = true;
            splitData = false;
            // Seven characters are required. ValidateData further requires the first one to be '0'
            // or '1'.
            requiredLength = new int[] {7};
            parityPatterns = new byte[20][];
            parityPatterns[0] = new byte[] {16, 16, 16, 0, 0, 0};
            parityPatterns[1] = new byte[] {16, 16, 0, 16, 0, 0};
            parityPatterns[2] = new byte[] {16, 16, 0, 0, 16, 0};
            parityPatterns[3] = new byte[] {16, 16, 0, 0, 0, 16};
            parityPatterns[4] = new byte[] {16, 0, 16, 16, 0, 0};
            parityPatterns[5] = new byte[] {16, 0, 0, 16, 16, 0};
            parityPatterns[6] = new byte[] {16, 0, 0, 0, 16, 16};
            parityPatterns[7] = new byte[] {16, 0, 16, 0, 16, 0};
            parityPatterns[8] = new byte[] {16, 0, 16, 0, 0, 16};
            parityPatterns[9] = new byte[] {16, 0, 0, 16, 0, 16};
            parityPatterns[10] = new byte[] {0, 0, 0, 16, 16, 16};
            parityPatterns[11] = new byte[] {0, 0, 16, 0, 16, 16};
            parityPatterns[12] = new byte[] {0, 0, 16, 16, 0, 16};
            parityPatterns[13] = new byte[] {0, 0, 16, 16, 16, 0};
            parityPatterns[14] = new byte[] {0, 16, 0, 0, 16, 16};
            parityPatterns[15] = new byte[] {0, 16, 16, 0, 0, 16};
            parityPatterns[16] = new byte[] {0, 16, 16, 16, 0, 0};
            parityPatterns[17] = new byte[] {0, 16, 0, 16, 0, 16};
            parityPatterns[18] = new byte[] {0, 16, 0, 16, 16, 0};
            parityPatterns[19] = new byte[] {0, 16, 16, 0, 16, 0};

            symbols['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[] { 0, 1, 1, 1, 1, 1, 1 });
        }

        protected override string GetBarcodeText()
        {
            // The check digit comes from the expanded form, not from the seven digits themselves.
            // The text is the original data followed by that digit.
            string addin = ExpandToUpca(data);
            char[] checkSumSymbols = GetCheckSumSymbols(addin);
            var checkSum = new string(checkSumSymbols);

            return data + checkSum;
        }

        protected override string GetBarcodeSymbols()
        {
            string startS = startSymbol == 0 || !showStartStopCharacters ? "" : new string(startSymbol, 1);
            string stopS = stopSymbol == 0 || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
            // Drops the first digit, which leaves six digits, one for each entry in a
            // parityPatterns row.
            string formatted = startS + GetDataToEncode(data.Substring(1)) + stopS;

            return formatted;
        }

        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder sb = new StringBuilder();
            // The row is chosen from the data field, whatever originalData holds.
            string addin = ExpandToUpca(data);
            char[] checkSumSymbols = GetCheckSumSymbols(addin);
            int checkValue = checkSumSymbols[0] - 48;
            // Example: check 3 with a leading '0' uses row 3, and with a leading '1' it uses row
            // 13. The index therefore stays within 0..19.
            checkValue = data[0] == '0' ? checkValue : checkValue + 10;
            byte[] enabled = parityPatterns[checkValue];
            for (int i = 0; i < originalData.Length; i++)
            {
                int val = originalData[i] - 48;
                // Each digit's value is raised by the row's entry at the same position. For
                // example, '5' with an entry of 16 becomes (char)21. This means originalData may
                // hold at most six characters.
                sb.Append((char) (val + enabled[i]));
            }

            return sb.ToString();
        }

        private string ExpandToUpca(string upceData)
        {
            string newAddin = "";
            if (upceData[6] == '0' || upceData[6] == '1' || upceData[6] == '2')
            {
                // Example: "0123450" becomes "12" + "0" + "0000" + "345", which is returned as
                // "01200000345".
                newAddin = upceData.Substring(1, 2) + upceData.Substring(6, 1) + "0000" +
                           upceData.Substring(3, 3);
            }

            if (upceData[6] == '3')
            {
                // Example: "0123453" becomes "123" + "00000" + "45", which is returned as
                // "01230000045".
                newAddin = upceData.Substring(1, 3) + "00000" + upceData.Substring(4, 2);
            }

            if (upceData[6] == '4')
            {
                // Example: "0123454" becomes "1234" + "00000" + "5", which is returned as
                // "01234000005".
                newAddin = upceData.Substring(1, 4) + "00000" + upceData.Substring(5, 1);
            }

            if (upceData[6] == '5' || upceData[6] == '6' || upceData[6] == '7' ||
                upceData[6] == '8' || upceData[6] == '9')
            {
                // Example: "0123456" becomes "12345" + "0000" + "6", which is returned as
                // "01234500006".
                newAddin = upceData.Substring(1, 5) + "0000" + upceData.Substring(6, 1);
            }

            // The leading digit is kept in front. If the last character is not a digit, no branch
            // matches and only that leading digit is returned.
            return upceData.Substring(0, 1) + newAddin;
        }

        internal protected override bool ValidateData(string rawData)
        {
            bool isValid = base.ValidateData(rawData);
            // This applies only once the base checks pass. A leading '0' or '1' also keeps the
            // parityPatterns row index below 20.
            if (isValid && rawData[0] != '0' && rawData[0] != '1')
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
