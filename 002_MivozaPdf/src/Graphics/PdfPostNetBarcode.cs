/*
 * Sets up a postal barcode that takes only digits, in lengths of 5, 9 or 11, and uses '*' as both
 * its start and its stop symbol. It also supplies one check digit that brings the sum of all the
 * digits to a multiple of 10. Initialize first calls the base class and then replaces its allowed
 * characters, lengths and symbol entries. GetCheckSumSymbols reads the data field and returns null
 * when checksums are disabled.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the PostNet Barcode class.
    /// </summary>
    public class PdfPostNetBarcode : PdfPostalBarcode
    {
        /// <summary>
        /// Creates new instance of PostNet barcode class.
        /// </summary>
        public PdfPostNetBarcode()
        {
        }
        /// <summary>
        /// Creates new instance of PostNet barcode class. Data to encode will be set to value passed to this constructor.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfPostNetBarcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Both ends use the same '*' entry, which is registered below with a single-element
            // pattern and a check value of 0.
            startSymbol = stopSymbol = '*';
            enableCheckSum = true;
            allowedSymbols = "0123456789";
            requiredLength = new int[] {5, 9, 11};

            symbols['0'] = new PostalBarcodeSymbol('0', 0, new byte[] {2, 2, 1, 1, 1});
            symbols['1'] = new PostalBarcodeSymbol('1', 1, new byte[] {1, 1, 1, 2, 2});
            symbols['2'] = new PostalBarcodeSymbol('2', 2, new byte[] {1, 1, 2, 1, 2});
            symbols['3'] = new PostalBarcodeSymbol('3', 3, new byte[] {1, 1, 2, 2, 1});
            symbols['4'] = new PostalBarcodeSymbol('4', 4, new byte[] {1, 2, 1, 1, 2});
            symbols['5'] = new PostalBarcodeSymbol('5', 5, new byte[] {1, 2, 1, 2, 1});
            symbols['6'] = new PostalBarcodeSymbol('6', 6, new byte[] {1, 2, 2, 1, 1});
            symbols['7'] = new PostalBarcodeSymbol('7', 7, new byte[] {2, 1, 1, 1, 2});
            symbols['8'] = new PostalBarcodeSymbol('8', 8, new byte[] {2, 1, 1, 2, 1});
            symbols['9'] = new PostalBarcodeSymbol('9', 9, new byte[] {2, 1, 2, 1, 1});


            symbols['*'] = new PostalBarcodeSymbol('*', 0, new byte[] { 2 });
        }

        internal protected override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char[] checkSumSymbol = new char[1];
                int checkSum = 0;
                for (int i = data.Length - 1; i >= 0; i--)
                {
                    // Subtracting 48 turns an ASCII digit into its value. The direction of the
                    // loop does not matter, because this is a plain sum with no weights.
                    int digit = data[i] - 48;
                    checkSum += digit;
                }

                // Example: "12345" sums to 15 and 15 % 10 = 5, so the check is (char)(48 + 5) =
                // '5', and the digits plus the check total 20. A sum that already ends in 0 gives
                // '0' here rather than 10 - 0.
                if (checkSum % 10 == 0)
                {
                    checkSumSymbol[0] = '0';
                }
                else
                {
                    checkSumSymbol[0] = (char) (48 + (10 - (checkSum % 10)));
                }

                return checkSumSymbol;
            }

            // Null means that no check character is added.
            return null;
        }
    }
}
