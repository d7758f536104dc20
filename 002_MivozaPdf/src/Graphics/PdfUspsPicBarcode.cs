using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the USPS PIC Barcode.
    /// </summary>
    public class PdfUspsPicBarcode : PdfCode128CBarcode
    {
        /// <summary>
        /// Creates new instance of USPS PIC barcode class.
        /// </summary>
        public PdfUspsPicBarcode()
        {
        }

        /// <summary>
        /// Creates new instance of USPS PIC barcode class.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfUspsPicBarcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            allowedSymbols = "0123456789";
            requiredLength = new int[] {21, 29};
            showCheckSum = true;
            enableCheckSum = true;
        }

        protected override string GetBarcodeText()
        {
            // The formatted text includes the check digit that GetDataForChecksum appends.
            string barcodeData = GetDataForChecksum();
            // Data starting with "91", or of the shorter allowed length, is grouped in fours after
            // the first four digits; other data uses groups of 3, 5 and then fours. Both layouts
            // assume the lengths that Initialize allows.
            if (barcodeData.StartsWith("91") || barcodeData.Length <= 22)
            {
                return barcodeData.Substring(0, 4) + " " +
                       barcodeData.Substring(4, 4) + " " +
                       barcodeData.Substring(8, 4) + " " +
                       barcodeData.Substring(12, 4) + " " +
                       barcodeData.Substring(16, 4) + " " +
                       barcodeData.Substring(20);
            }

            return barcodeData.Substring(0, 3) + " " +
                   barcodeData.Substring(3, 5) + " " +
                   barcodeData.Substring(8, 4) + " " +
                   barcodeData.Substring(12, 4) + " " +
                   barcodeData.Substring(16, 4) + " " +
                   barcodeData.Substring(20, 4) + " " +
                   barcodeData.Substring(24, 4) + " " +
                   barcodeData.Substring(28);
        }

        internal protected override string GetDataForChecksum()
        {
            /*Ommit 420 pattern*/
            string temp = data;
            if (temp.StartsWith("420"))
            {
                // For data starting with "420", the first 8 characters are dropped from the
                // checksum input. The appended digit is still added to the full data.
                temp = temp.Substring(8);
            }

            int odd = 0;
            int even = 0;
            for (int i = 0; i < temp.Length; i++)
            {
                // Even positions counted from the left are weighted 3 and odd positions 1, e.g.
                // "12" gives 3 + 2 = 5, so the check is 5.
                if (i%2 == 0)
                {
                    even += 3*(temp[i] - 48);
                }
                else
                {
                    odd += temp[i] - 48;
                }
            }

            int checkSum = (odd + even)%10;
            // The outer "% 10" maps a remainder of 0 to the check digit 0 instead of 10.
            checkSum = (10 - checkSum)%10;

            return data + (char) (checkSum + 48);
        }


        protected override string GetBarcodeSymbols()
        {
            string startS = startSymbol == 0 || !showStartStopCharacters ? "" : new string(startSymbol, 1);
            string stopS = stopSymbol == 0 || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
            string fnc1 = new string('ð', 1);

            char[] checkSumSymbols = GetCheckSumSymbols();
            string formatted = GetDataForChecksum();

            // The data passed here already ends with its own check digit, and the Code 128
            // checksum symbol follows it.
            formatted = startS + fnc1 + GetDataToEncode(formatted) + checkSumSymbols[0] + stopS;

            return formatted;
        }
    }
}
