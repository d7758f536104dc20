/*
 * Encodes digits and the hyphen as Code 11, with '*' as both the start and the stop character and
 * check characters on by default. Initialize fills the symbol table with five-element width
 * patterns and check values 0–10. GetCheckSumSymbols computes one or two mod-11 check characters,
 * which the base class places between the data and the stop character.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode11Barcode
        : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of PdfCode11Barcode class.
        /// </summary>
        public PdfCode11Barcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfCode11Barcode class with the specified data.
        /// </summary>
        public PdfCode11Barcode(string data)
            : base(data)
        {
        }
        
        protected override void Initialize()
        {
            this.startSymbol = '*';
            this.stopSymbol = '*';
            this.allowedSymbols = "0123456789-";
            // Check characters are on by default, overriding the false that the base constructor
            // set before calling this.
            this.enableCheckSum = true;

            this.symbols['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 2 });
            this.symbols['1'] = new BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 2 });
            this.symbols['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 1, 2 });
            this.symbols['3'] = new BarcodeSymbol('3', 3, new byte[] { 2, 2, 1, 1, 1 });
            this.symbols['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 2, 1, 2 });
            this.symbols['5'] = new BarcodeSymbol('5', 5, new byte[] { 2, 1, 2, 1, 1 });
            this.symbols['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
            this.symbols['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 2, 2 });
            this.symbols['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
            this.symbols['9'] = new BarcodeSymbol('9', 9, new byte[] { 2, 1, 1, 1, 1 });
            this.symbols['-'] = new BarcodeSymbol('-', 10, new byte[] { 1, 1, 2, 1, 1 });
            this.symbols['*'] = new BarcodeSymbol('*', 0, new byte[] { 1, 1, 2, 2, 1 });
        }

        protected internal override char[] GetCheckSumSymbols()
        {
            if (this.enableCheckSum)
            {
                char symbol = '\0';
                char symbol2 = '\0';
                int symbolAsciiCode = 0;

                string data = this.data;

                int length = data.Length;
                // The first check character sums each data character's value times a weight that
                // counts 1, 2, …, 10 from the right end and then repeats. For "123", the weights
                // are 3, 2, 1, giving 3 + 4 + 3 = 10; 10 % 11 = 10 maps to '-'.
                for (int i = 0; i < length; i++)
                {
                    int weight = (length - i) % 10;
                    if (weight == 0)
                        weight = 10;
                    var code11 = this.symbols[data[i]];
                    if (code11 != null)
                        symbolAsciiCode += code11.CheckSumValue * weight;
                }
                symbolAsciiCode %= 11;
                symbol = this.GetSymbolByValue(symbolAsciiCode);
                if (symbol != '\0')
                    data += symbol;

                // A second check character is computed only when the data plus the first check
                // character is at least 10 long. It uses weights 1–9 from the right over that
                // extended string, again mod 11. "123-" has length 4, so only '-' is returned.
                if (data.Length >= 10)
                {
                    symbolAsciiCode = 0;
                    length = data.Length;
                    for (int i = 0; i < length; i++)
                    {
                        int weight = (length - i) % 9;
                        if (weight == 0)
                            weight = 9;

                        var code11 = this.symbols[data[i]];
                        if (code11 != null)
                            symbolAsciiCode += code11.CheckSumValue * weight;
                    }
                    symbolAsciiCode %= 11;
                    symbol2 = this.GetSymbolByValue(symbolAsciiCode);
                }

                // The array has one slot, or two when a second character was found.
                int resultLength = 1;

                if (symbol2 != '\0')
                    resultLength++;

                char[] result = new char[resultLength];
                result[0] = symbol;
                if (symbol2 != '\0')
                    result[1] = symbol2;

                return result;
            }

            return null;
        }
    }
 }
