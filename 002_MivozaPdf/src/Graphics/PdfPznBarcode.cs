/*
 * Builds a PZN barcode on top of the Code 39 base class. It takes six digits, adds a weighted
 * modulo-11 check character, inserts a hyphen into the encoded symbol string and prefixes the
 * readable text with "PZN-". GetBarcodeText calls GetCheckSumSymbols, which works on the data
 * after GetDataToEncode and can return null.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the PZN Barcode class.
    /// </summary>
    public class PdfPznBarcode : PdfCode39Barcode
    {
        /// <summary>
        /// Creates new instance of PZN barcode class.
        /// </summary>
        public PdfPznBarcode()
        {
        }
        /// <summary>
        /// Creates new instance of PZN barcode class. Data to encode will be set to value passed to this constructor.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfPznBarcode(string data)
        {
            this.Data = data;
        }

        protected override void Initialize()
        {
            base.Initialize();
            allowedSymbols = "0123456789";
            requiredLength = new int[] {6};
            showCheckSum = true;
        }

        internal protected override char[] GetCheckSumSymbols()
        {
            int checkSum = 0;
            // The weights start at 2 and rise by one for each character. For "123456", if each
            // check value equals its digit, the sum is 2+6+12+20+30+42 = 112, and 112 % 11 = 2.
            int multiplier = 2;
            string toEncode = GetDataToEncode(data);
            for (int i = 0; i < toEncode.Length; i++)
            {
                BarcodeSymbol element = symbols[toEncode[i]];
                checkSum += element.CheckSumValue*multiplier;
                multiplier++;
            }

            checkSum %= 11;
            // A remainder of 10 has no check symbol, so null is returned and the text gets no
            // check character.
            if (checkSum != 10)
            {
                char checkSymbol = GetSymbolByValue(checkSum);
                // default(char) from GetSymbolByValue means that no symbol has this value, so null
                // is returned in that case too.
                if (checkSymbol != default(char))
                {
                    return new char[] {checkSymbol};
                }
            }

            return null;
        }

        protected override string GetBarcodeSymbols()
        {
            string barcodeSymbols = base.GetBarcodeSymbols();
            // Puts "-" after the first character of the base class's symbol string.
            barcodeSymbols = barcodeSymbols.Insert(1, "-");
            return barcodeSymbols;
        }


        protected override string GetBarcodeText()
        {
            char checkSum = default(char);
            if (showCheckSum)
            {
                char[] cs = GetCheckSumSymbols();
                if (cs != null)
                {
                    checkSum = cs[0];
                }
            }

            // Example: data "123456" with check '2' gives "PZN-1234562". With no check character,
            // only "PZN-123456" is returned.
            string pzn = "PZN-" + data;
            if (checkSum != default(char))
            {
                pzn += checkSum;
            }

            return pzn;
        }
    }
}
