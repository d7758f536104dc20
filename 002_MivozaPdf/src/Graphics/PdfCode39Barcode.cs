/*
 * Encodes Code 39 symbols for a one-dimensional barcode. Initialize fills the shared symbols
 * table, the start and stop character, the allowed characters and a default wide-to-narrow ratio
 * of 3. GetCheckSumSymbols, GetSymbolWidth and DrawSymbol all look characters up in that table, so
 * it must be filled before they run. Measuring and drawing both read the same wideToNarrowRatio
 * field.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Code 39 barcode: digits, uppercase letters and - . space $ / + %, between '*'
    /// start and stop characters, with an optional modulo 43 check character.
    /// </summary>
    public class PdfCode39Barcode : Pdf1DBarcode
    {
        /// <summary>
        /// Scales narrowWidth for every element whose table entry is above 1; with narrowWidth 0.5
        /// and ratio 3, a wide element is 1.5 units.
        /// </summary>
        protected double wideToNarrowRatio;

        /// <summary>
        /// Initializes a new instance of the PdfCode39Barcode class.
        /// </summary>
        public PdfCode39Barcode() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfCode39Barcode class with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfCode39Barcode(string data) : base(data)
        {
        }

        /// <summary>
        /// Gets or sets how many times wider than a narrow element a wide element is.
        /// </summary>
        public double WideToNarrowRatio
        {
            get { return wideToNarrowRatio; }
            // There is no range check, and the field is read again on each later GetSymbolWidth
            // and DrawSymbol call.
            set { wideToNarrowRatio = value; }
        }

        protected override void Initialize()
        {
            startSymbol = '*';
            stopSymbol = '*';
            allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
            // This default replaces any ratio set before Initialize runs.
            wideToNarrowRatio = 3;

            // Each symbol has nine elements alternating bar and space, starting with a bar; 3 means
            // wide and 1 narrow. The number is the symbol's value in the check sum.
            symbols['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
            symbols['1'] = new BarcodeSymbol('1', 1, new byte[] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
            symbols['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
            symbols['3'] = new BarcodeSymbol('3', 3, new byte[] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
            symbols['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
            symbols['5'] = new BarcodeSymbol('5', 5, new byte[] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
            symbols['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
            symbols['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
            symbols['8'] = new BarcodeSymbol('8', 8, new byte[] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
            symbols['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
            symbols['A'] = new BarcodeSymbol('A', 10, new byte[] { 3, 1, 1, 1, 1, 3, 1, 1, 3 });
            symbols['B'] = new BarcodeSymbol('B', 11, new byte[] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
            symbols['C'] = new BarcodeSymbol('C', 12, new byte[] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
            symbols['D'] = new BarcodeSymbol('D', 13, new byte[] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
            symbols['E'] = new BarcodeSymbol('E', 14, new byte[] { 3, 1, 1, 1, 3, 3, 1, 1, 1 });
            symbols['F'] = new BarcodeSymbol('F', 15, new byte[] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
            symbols['G'] = new BarcodeSymbol('G', 16, new byte[] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
            symbols['H'] = new BarcodeSymbol('H', 17, new byte[] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
            symbols['I'] = new BarcodeSymbol('I', 18, new byte[] { 1, 1, 3, 1, 1, 3, 3, 1, 1 });
            symbols['J'] = new BarcodeSymbol('J', 19, new byte[] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
            symbols['K'] = new BarcodeSymbol('K', 20, new byte[] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
            symbols['L'] = new BarcodeSymbol('L', 21, new byte[] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
            symbols['M'] = new BarcodeSymbol('M', 22, new byte[] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
            symbols['N'] = new BarcodeSymbol('N', 23, new byte[] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
            symbols['O'] = new BarcodeSymbol('O', 24, new byte[] { 3, 1, 1, 1, 3, 1, 1, 3, 1 });
            symbols['P'] = new BarcodeSymbol('P', 25, new byte[] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
            symbols['Q'] = new BarcodeSymbol('Q', 26, new byte[] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
            symbols['R'] = new BarcodeSymbol('R', 27, new byte[] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
            symbols['S'] = new BarcodeSymbol('S', 28, new byte[] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
            symbols['T'] = new BarcodeSymbol('T', 29, new byte[] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
            symbols['U'] = new BarcodeSymbol('U', 30, new byte[] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
            symbols['V'] = new BarcodeSymbol('V', 31, new byte[] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
            symbols['W'] = new BarcodeSymbol('W', 32, new byte[] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
            symbols['X'] = new BarcodeSymbol('X', 33, new byte[] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
            symbols['Y'] = new BarcodeSymbol('Y', 34, new byte[] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
            symbols['Z'] = new BarcodeSymbol('Z', 35, new byte[] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
            symbols['-'] = new BarcodeSymbol('-', 36, new byte[] { 1, 3, 1, 1, 1, 1, 3, 1, 3 });
            symbols['.'] = new BarcodeSymbol('.', 37, new byte[] { 3, 3, 1, 1, 1, 1, 3, 1, 1 });
            symbols[' '] = new BarcodeSymbol(' ', 38, new byte[] { 1, 3, 3, 1, 1, 1, 3, 1, 1 });
            symbols['$'] = new BarcodeSymbol('$', 39, new byte[] { 1, 3, 1, 3, 1, 3, 1, 1, 1 });
            symbols['/'] = new BarcodeSymbol('/', 40, new byte[] { 1, 3, 1, 3, 1, 1, 1, 3, 1 });
            symbols['+'] = new BarcodeSymbol('+', 41, new byte[] { 1, 3, 1, 1, 1, 3, 1, 3, 1 });
            symbols['%'] = new BarcodeSymbol('%', 42, new byte[] { 1, 1, 1, 3, 1, 3, 1, 3, 1 });
            // The start and stop symbol is put in the table so that GetSymbolWidth and DrawSymbol
            // can look it up like data, though allowedSymbols leaves it out.
            symbols['*'] = new BarcodeSymbol('*', 0, new byte[] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
        }

        protected internal override char[] GetCheckSumSymbols()
        {
            // With check sums off, null means no extra character follows the data.
            if (!enableCheckSum)
            {
                return null;
            }

            // The check character is the one whose value is the sum of the data values modulo 43.
            int sum = 0;
            // The sum runs over the string from GetDataToEncode, not over data directly. For
            // example, "AB1" gives 10 + 11 + 1 = 22, and 22 % 43 = 22 selects 'M'.
            string toEncode = GetDataToEncode(data);
            for (int i = 0; i < toEncode.Length; i++)
            {
                // Unlike the width and drawing methods, this line has no null check, so every
                // character of toEncode must have a table entry.
                sum += symbols[toEncode[i]].CheckSumValue;
            }

            // The modulo keeps the value in 0..42, the range of values the table assigns. For
            // example, "ZZ" gives 70 % 43 = 27, which is 'R'.
            return new char[] { GetSymbolByValue(sum % 43) };
        }

        internal override double GetSymbolWidth(char symbol)
        {
            BarcodeSymbol editor = symbols[symbol];

            // A character missing from the table measures 0 wide.
            return editor == null ? 0 : editor.GetWidth(wideToNarrowRatio);
        }

        internal override double DrawSymbol(char symbol, double x, double y, double height, double narrowWidth)
        {
            BarcodeSymbol editor = symbols[symbol];
            // startX is kept so that the method can return only this symbol's advance.
            double startX = x;

            // The offset in left moves the drawing, and the return statement subtracts it again.
            x += left;
            if (editor != null)
            {
                for (int pos = 0; pos < editor.Widths.Length; pos++)
                {
                    // Any entry above 1 counts as wide. The entry's own value is not a multiplier;
                    // the ratio is.
                    double width = editor.Widths[pos] > 1 ? narrowWidth * wideToNarrowRatio : narrowWidth;

                    // Even positions are bars and odd positions spaces; only bars are painted.
                    if (pos % 2 == 0)
                    {
                        // The bar is inset by half of barWidthReduction and narrowed by all of it,
                        // so it stays centred in its slot. x still advances by the full width, so
                        // the neighbouring spaces gain the reduction.
                        this.renderer.DrawBar(x + barWidthReduction / 2, y, width - barWidthReduction, height, barColor);
                    }
                    x += width;
                }
            }

            // This is the symbol's own width. For '0' with narrowWidth 1 and ratio 3, three wide
            // and six narrow elements give 15, whatever left and x were. A missing symbol returns
            // 0 and draws nothing.
            return x - left - startX;
        }
    }
}
