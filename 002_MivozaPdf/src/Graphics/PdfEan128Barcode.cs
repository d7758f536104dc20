/*
 * Draws EAN128 barcodes by reusing the Code 128 drawing of its base class and overriding only the
 * steps that build the symbol table, the encoded symbol string and the readable text. Initialize
 * rebuilds the table that maps each character to an integer value and a width pattern.
 * ApplicationIdentifier is the state shared by the other overrides: GetDataToEncode places it
 * after (char)240 and before the data, and GetBarcodeText shows it in parentheses before the data.
 * GetBarcodeSymbols wraps the encoded data and its check character in the start and stop symbols.
 * Both the text and the symbols read the identifier when they are built, so it must be set before
 * either is requested.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Creates the EAN128 barcode in Content Stream.
    /// </summary>
    public class PdfEan128Barcode : PdfCode128Barcode
    {
        /// <summary>
        /// Backing field for ApplicationIdentifier, null until set. GetDataToEncode and
        /// GetBarcodeText concatenate it directly; C# concatenation treats null as an empty string,
        /// so an unset identifier adds nothing to the encoded string and leaves "()" in the text.
        /// </summary>
        private string userDataList;
        /// <summary>
        /// Creates instance of the EAN128 barcode.
        /// </summary>
        public PdfEan128Barcode()
        {
            // Both constructors set the base field isMixedBarcode to false, so an instance starts
            // in the same state whichever constructor is used.
            this.isMixedBarcode = false;
        }

        /// <summary>
        /// Creates instance of the EAN128 barcode with specified barcode data.
        /// </summary>
        /// <param name="data">The barcode data.</param>
        public PdfEan128Barcode(string data)
            : base(data)
        {
            // The data is passed to the base constructor first, and this assignment runs after it.
            this.isMixedBarcode = false;
        }

        /// <summary>
        /// Stored exactly as given, with no check or trimming. Its characters are inserted between
        /// (char)240 and the data in the encoded string, so they are looked up in the same symbol
        /// table as the data.
        /// </summary>
        public string ApplicationIdentifier
        {
            get
            {
                return this.userDataList;
            }
            set
            {
                this.userDataList = value;
            }
        }
        /// <summary>
        /// Initialize EAN128 barcode.
        /// </summary>
        protected override void Initialize()
        {
            // The base table is built first, so the assignments below replace any entry
            // base.Initialize left under the same key. Calling it after them would let the base
            // values win.
            base.Initialize();
            // The start symbol must be a key in symbols; (char)253 is defined further down
            // with value 104.
            startSymbol = (char)253;
            // Lists the printable ASCII range from space to '~', plus (char)127 and (char)240 to
            // (char)244. The table also holds (char)245, (char)246, (char)253 and (char)255, which
            // are not listed here. The start symbol (char)253 enters the symbol string through
            // GetBarcodeSymbols, not through the data.
            allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~" + (char)127 + (char)240 + (char)241 + (char)242 + (char)243 + (char)244;
            // Each entry pairs a character with an integer value and six widths. From ' ' to
            // (char)127 the value is the character code minus 32. For example, 'A' has code 65 and
            // value 33, and '~' has code 126 and value 94.
            symbols[' '] = new BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            symbols['!'] = new BarcodeSymbol('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            symbols['"'] = new BarcodeSymbol('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            symbols['#'] = new BarcodeSymbol('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            symbols['$'] = new BarcodeSymbol('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            symbols['%'] = new BarcodeSymbol('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            symbols['&'] = new BarcodeSymbol('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            symbols['\''] = new BarcodeSymbol('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            symbols['('] = new BarcodeSymbol('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            symbols[')'] = new BarcodeSymbol(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            symbols['*'] = new BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            symbols['+'] = new BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            symbols[','] = new BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            symbols['-'] = new BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            symbols['.'] = new BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            symbols['/'] = new BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            symbols['0'] = new BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            symbols['1'] = new BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            symbols['2'] = new BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            symbols['3'] = new BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            symbols['4'] = new BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            symbols['5'] = new BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            symbols['6'] = new BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            symbols['7'] = new BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            symbols['8'] = new BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            symbols['9'] = new BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            symbols[':'] = new BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            symbols[';'] = new BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            symbols['<'] = new BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            symbols['='] = new BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            symbols['>'] = new BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            symbols['?'] = new BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            symbols['@'] = new BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            symbols['A'] = new BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            symbols['B'] = new BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            symbols['C'] = new BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            symbols['D'] = new BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            symbols['E'] = new BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            symbols['F'] = new BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            symbols['G'] = new BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            symbols['H'] = new BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            symbols['I'] = new BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            symbols['J'] = new BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            symbols['K'] = new BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            symbols['L'] = new BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            symbols['M'] = new BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            symbols['N'] = new BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            symbols['O'] = new BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            symbols['P'] = new BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            symbols['Q'] = new BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            symbols['R'] = new BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            symbols['S'] = new BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            symbols['T'] = new BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            symbols['U'] = new BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            symbols['V'] = new BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            symbols['W'] = new BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            symbols['X'] = new BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            symbols['Y'] = new BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            symbols['Z'] = new BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            symbols['['] = new BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            symbols['\\'] = new BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            symbols[']'] = new BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            symbols['^'] = new BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            symbols['_'] = new BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            symbols['`'] = new BarcodeSymbol('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            symbols['a'] = new BarcodeSymbol('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            symbols['b'] = new BarcodeSymbol('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            symbols['c'] = new BarcodeSymbol('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            symbols['d'] = new BarcodeSymbol('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            symbols['e'] = new BarcodeSymbol('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            symbols['f'] = new BarcodeSymbol('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            symbols['g'] = new BarcodeSymbol('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            symbols['h'] = new BarcodeSymbol('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            symbols['i'] = new BarcodeSymbol('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            symbols['j'] = new BarcodeSymbol('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            symbols['k'] = new BarcodeSymbol('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            symbols['l'] = new BarcodeSymbol('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            symbols['m'] = new BarcodeSymbol('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            symbols['n'] = new BarcodeSymbol('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            symbols['o'] = new BarcodeSymbol('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            symbols['p'] = new BarcodeSymbol('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            symbols['q'] = new BarcodeSymbol('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            symbols['r'] = new BarcodeSymbol('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            symbols['s'] = new BarcodeSymbol('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            symbols['t'] = new BarcodeSymbol('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            symbols['u'] = new BarcodeSymbol('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            symbols['v'] = new BarcodeSymbol('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            symbols['w'] = new BarcodeSymbol('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            symbols['x'] = new BarcodeSymbol('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            symbols['y'] = new BarcodeSymbol('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            symbols['z'] = new BarcodeSymbol('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            symbols['{'] = new BarcodeSymbol('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            symbols['|'] = new BarcodeSymbol('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            symbols['}'] = new BarcodeSymbol('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            symbols['~'] = new BarcodeSymbol('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            symbols[(char)127] = new BarcodeSymbol((char)127, 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            // For (char)240 to (char)246 the values do not follow character order: 240 gets 102,
            // 241 gets 97, 242 gets 96, 243 gets 100, 244 gets 98, 245 gets 99 and 246 gets 101.
            // They cannot be derived from the character code the way the printable entries are.
            symbols[(char)240] = new BarcodeSymbol((char)240, 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            symbols[(char)241] = new BarcodeSymbol((char)241, 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            symbols[(char)242] = new BarcodeSymbol((char)242, 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            symbols[(char)243] = new BarcodeSymbol((char)243, 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            symbols[(char)244] = new BarcodeSymbol((char)244, 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            symbols[(char)245] = new BarcodeSymbol((char)245, 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            symbols[(char)246] = new BarcodeSymbol((char)246, 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            // This is the entry that startSymbol points to. Removing it would leave the start
            // symbol with no entry in the table.
            symbols[(char)253] = new BarcodeSymbol((char)253, 104, new byte[] { 2, 1, 1, 2, 1, 4 });
            // This is the only entry with seven widths instead of six, and the only one with the
            // value -1.
            symbols[(char)255] = new BarcodeSymbol((char)255, -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        /// <summary>
        /// Every encoded string starts with (char)240, then the identifier, then the given data.
        /// For example, with identifier "01" and input "123X", the result is (char)240 followed by
        /// "01123X".
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            return ((char)240).ToString() + this.userDataList + originalData;
        }

        /// <summary>
        /// Get the text string that will be drawn as a barcode text.
        /// </summary>
        /// <returns>The barcode text.</returns>
        protected override string GetBarcodeText()
        {
            // Empty by default, so the text carries no check character when showCheckSum is false
            // or no check symbols are returned.
            string checkSumSymbol = "";
            if (showCheckSum)
            {
                char[] checkSymbols = GetCheckSumSymbols();
                if (checkSymbols != null)
                {
                    // Only the first returned check character is shown, even if the array holds
                    // more than one.
                    checkSumSymbol = new string(checkSymbols[0], 1);
                }
            }
            // For example, identifier "01", data "123" and a shown check character 'X' give
            // "(01)123X". The (char)240 prefix used in the encoded string never appears in this
            // text.
            return "(" + this.userDataList + ")" + data + checkSumSymbol;
        }

        /// <summary>
        /// Get the symbols that need to be used to draw Barcode.
        /// </summary>
        /// <returns>The barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            // A '\0' start or stop symbol counts as unset. Both symbols also depend on
            // showStartStopCharacters; when it is false, the symbol string carries neither.
            string startSymbolString = (startSymbol != '\0' && showStartStopCharacters) ? new string(startSymbol, 1) : "";
            string stopSymbolString = (stopSymbol != '\0' && showStartStopCharacters) ? new string(stopSymbol, 1) : "";

            // Unlike GetBarcodeText, this indexes the result directly. It therefore requires
            // GetCheckSumSymbols to return an array with at least one character.
            char[] checkSymbol = GetCheckSumSymbols();
            string checkSymbolString = new string(checkSymbol[0], 1);
            // The check character is appended to the data before GetDataToEncode runs, so it ends
            // up after the identifier and the data. With identifier "01", data "123" and check
            // 'X', the result is the start symbol, (char)240, "01123X", then the stop symbol.
            string symbols = startSymbolString + GetDataToEncode(data + checkSymbolString) + stopSymbolString;

            return symbols;
        }
    }
}
