using System.Text;

using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the Code32 Barcode.
    /// </summary>
    public class PdfCode32Barcode : PdfCode39Barcode
    {
        /// <summary>
        /// Each character's index here is its base-32 digit value, and it must match the value
        /// given to the same character in symbols. Every character must also have a symbols
        /// entry, or encoding it fails.
        /// </summary>
        private string activeCaption = "0123456789BCDFGHJKLMNPQRSTUVWXYZ";

        /// <summary>
        /// Initializes a new instance of the PdfCode32Barcode class.
        /// </summary>
        public PdfCode32Barcode()
        {
            // nothing to do				
        }

        /// <summary>
        /// Initializes a new instance of the PdfCode32Barcode class with the specified data.
        /// </summary>
        /// <param name="data">A string that specifies the data.</param>
        public PdfCode32Barcode(string data)
        {
            this.Data = data;
        }

        /// <summary>
        /// Method for the initialize
        /// </summary>
        protected override void Initialize()
        {
            startSymbol			= '*';
            stopSymbol			= '*';
            wideToNarrowRatio	= 3;
            allowedSymbols		= "0123456789";
            requiredLength		= new int[] {8};		
            showCheckSum		= true;
            
            // Every character that GetDataToEncode can emit needs an entry here, and so do the
            // start and stop symbols.
            symbols		    ['0'] = new BarcodeSymbol('0', 0,  new byte[]{ 1,1,1,3,3,1,3,1,1 });
            symbols		    ['1'] = new BarcodeSymbol('1', 1,  new byte[]{ 3,1,1,3,1,1,1,1,3 });
            symbols		    ['2'] = new BarcodeSymbol('2', 2,  new byte[]{ 1,1,3,3,1,1,1,1,3 });
            symbols		    ['3'] = new BarcodeSymbol('3', 3,  new byte[]{ 3,1,3,3,1,1,1,1,1 });
            symbols		    ['4'] = new BarcodeSymbol('4', 4,  new byte[]{ 1,1,1,3,3,1,1,1,3 });
            symbols		    ['5'] = new BarcodeSymbol('5', 5,  new byte[]{ 3,1,1,3,3,1,1,1,1 });
            symbols		    ['6'] = new BarcodeSymbol('6', 6,  new byte[]{ 1,1,3,3,3,1,1,1,1 });
            symbols		    ['7'] = new BarcodeSymbol('7', 7,  new byte[]{ 1,1,1,3,1,1,3,1,3 });
            symbols		    ['8'] = new BarcodeSymbol('8', 8,  new byte[]{ 3,1,1,3,1,1,3,1,1 });
            symbols		    ['9'] = new BarcodeSymbol('9', 9,  new byte[]{ 1,1,3,3,1,1,3,1,1 });
            symbols		    ['B'] = new BarcodeSymbol('B', 10, new byte[]{ 1,1,3,1,1,3,1,1,3 });
            symbols		    ['C'] = new BarcodeSymbol('C', 11, new byte[]{ 3,1,3,1,1,3,1,1,1 });
            symbols		    ['D'] = new BarcodeSymbol('D', 12, new byte[]{ 1,1,1,1,3,3,1,1,3 });
            symbols		    ['F'] = new BarcodeSymbol('F', 13, new byte[]{ 1,1,3,1,3,3,1,1,1 });
            symbols		    ['G'] = new BarcodeSymbol('G', 14, new byte[]{ 1,1,1,1,1,3,3,1,3 });
            symbols		    ['H'] = new BarcodeSymbol('H', 15, new byte[]{ 3,1,1,1,1,3,3,1,1 });
            symbols		    ['J'] = new BarcodeSymbol('J', 16, new byte[]{ 1,1,1,1,3,3,3,1,1 });
            symbols		    ['K'] = new BarcodeSymbol('K', 17, new byte[]{ 3,1,1,1,1,1,1,3,3 });
            symbols		    ['L'] = new BarcodeSymbol('L', 18, new byte[]{ 1,1,3,1,1,1,1,3,3 });
            symbols		    ['M'] = new BarcodeSymbol('M', 19, new byte[]{ 3,1,3,1,1,1,1,3,1 });
            symbols		    ['N'] = new BarcodeSymbol('N', 20, new byte[]{ 1,1,1,1,3,1,1,3,3 });
            symbols		    ['P'] = new BarcodeSymbol('P', 21, new byte[]{ 1,1,3,1,3,1,1,3,1 });
            symbols		    ['Q'] = new BarcodeSymbol('Q', 22, new byte[]{ 1,1,1,1,1,1,3,3,3 });
            symbols		    ['R'] = new BarcodeSymbol('R', 23, new byte[]{ 3,1,1,1,1,1,3,3,1 });
            symbols		    ['S'] = new BarcodeSymbol('S', 24, new byte[]{ 1,1,3,1,1,1,3,3,1 });
            symbols		    ['T'] = new BarcodeSymbol('T', 25, new byte[]{ 1,1,1,1,3,1,3,3,1 });
            symbols		    ['U'] = new BarcodeSymbol('U', 26, new byte[]{ 3,3,1,1,1,1,1,1,3 });
            symbols		    ['V'] = new BarcodeSymbol('V', 27, new byte[]{ 1,3,3,1,1,1,1,1,3 });
            symbols		    ['W'] = new BarcodeSymbol('W', 28, new byte[]{ 3,3,3,1,1,1,1,1,1 });
            symbols		    ['X'] = new BarcodeSymbol('X', 29, new byte[]{ 1,3,1,1,3,1,1,1,3 });
            symbols		    ['Y'] = new BarcodeSymbol('Y', 30, new byte[]{ 3,3,1,1,3,1,1,1,1 });
            symbols		    ['Z'] = new BarcodeSymbol('Z', 31, new byte[]{ 1,3,3,1,3,1,1,1,1 });
            symbols		    ['*'] = new BarcodeSymbol('*', 0,  new byte[]{ 1,3,1,1,3,1,3,1,1 });
        }

        /// <summary>
        /// Returns symbols for check sum value
        /// </summary>
        /// <returns>Check sum symbols</returns>
        protected internal override char[] GetCheckSumSymbols()
        {            			
            // Requires data to be exactly eight ASCII digits, as the length and symbol rules in
            // Initialize set; a shorter string throws here. Positions 0, 2, 4 and 6 are added as
            // they are.
            int even1		= data[0] - 0x30;
            // Positions 1, 3, 5 and 7 are doubled, and the digits of each product are added below.
            // For example, 7 becomes 14, which adds 1 + 4.
            int odd1		= (data[1] - 0x30) * 2;			
            int even2		= data[2] - 0x30;
            int odd2		= (data[3] - 0x30) * 2;			
            int even3		= data[4] - 0x30;
            int odd3		= (data[5] - 0x30) * 2;			    
            int even4		= data[6] - 0x30;
            int odd4		= (data[7] - 0x30) * 2;			

            // For "12345678" the doubled values are 4, 8, 12 and 16, so p = 0+0+1+1 + 4+8+2+6 =
            // 22.
            int p			= (odd1 / 10)  +  (odd2 / 10)  +  (odd3 / 10)  +  (odd4 / 10) +
                              (odd1 % 10)  +  (odd2 % 10)  +  (odd3 % 10)  +  (odd4 % 10); 

            // For "12345678", q = 1+3+5+7 = 16.
            int q			= (even1 + even2 + even3 + even4);

            // For "12345678", (22 + 16) % 10 = 8, so the check digit is '8' and the nine-digit
            // value is 123456788.
            int c		    = (p + q) % 10;
            
            return new char[]{(char)(c + 0x30)};
        }

        /// <summary>
        /// Method for getting the barcode symbols
        /// </summary>
        protected override string GetBarcodeSymbols()
        {
            string start = "";
            string stop = "";

            // Start and stop symbols are only added when they are set and showStartStopCharacters
            // is on.
            if (startSymbol > 0 && showStartStopCharacters == true)
                start = new string((char)startSymbol,1);
            
            if (stopSymbol > 0 && showStartStopCharacters == true)
                stop = new string((char)stopSymbol,1);
            
            char[] checkSumSymbols = null;
            string checkSumSymbolsString = "";

            // The check digit is always computed here, whatever the value of showCheckSum.
            checkSumSymbols = GetCheckSumSymbols();

            if (checkSumSymbols != null)
            {   
                for (int i = 0; i < checkSumSymbols.Length; i++)
                {
                    checkSumSymbolsString += checkSumSymbols[i];
                }
            }

            // The check digit is joined to the data before the base-32 conversion, so it is
            // encoded as part of the number and never appears on its own.
            string barcodeSymbols = start + GetDataToEncode(data + checkSumSymbolsString ) + stop;

            return barcodeSymbols;
        }

        /// <summary>
        /// Returns special Code32 data
        /// </summary>
        /// <param name="originalData">Data to encode</param>
        /// <returns>Data encoded to code32</returns>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder chars	= new StringBuilder();
            
            // Nine decimal digits are at most 999999999, which fits in an int. Anything that is
            // not plain digits makes int.Parse throw.
            int r		= int.Parse(originalData);	    
            
            // This is a repeated division by 32 that builds the digits from least to most
            // significant. For example, 100 gives 4 and then 3, so the result is "000034". An input
            // of 0 skips the loop and returns "000000".
            while(r != 0)
            {
                int x  = r % 32;
                		
                r /= 32;
                
                chars.Insert(0, activeCaption[x]);
            }

            // The result is padded on the left with "0" to exactly six characters; nine decimal
            // digits always fit in six base-32 digits.
            return chars.ToString().PadLeft(6, '0');
        }

        /// <summary>
        /// Returns the special Code32 text
        /// </summary>
        /// <returns>Additional text to barcode information</returns>
        protected override string GetBarcodeText()
        {
            // The "A" appears only in the human-readable text and is never drawn as bars.
            return "A" + base.GetBarcodeText();
        }
    }
}
