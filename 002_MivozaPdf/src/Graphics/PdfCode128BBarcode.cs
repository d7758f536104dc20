/*
 * Configures a Code 128 barcode that encodes text character by character from one table of
 * symbols. The constructors pass any data to the base class and then clear isMixedBarcode.
 * Initialize runs the base setup first, then replaces the start character, the allowed-character
 * string and the symbol table with this class's own entries. GetDataToEncode hands the input back
 * unchanged. The three internal constants give names to characters that also appear as keys in
 * that table.
 */
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Adds only two constructors, three constants and two overrides, so all other behaviour is
    /// inherited from PdfCode128Barcode.
    /// </summary>
    public class PdfCode128BBarcode : PdfCode128Barcode
	{
		/// <summary>
		/// These constants name the Shift, Code C and Code A switch characters that are entered in
		/// symbols below.
		/// </summary>
		internal const char firstWrapper = 'ô';
		/// <summary>
		/// These constants are keys in the table that Initialize fills: firstWrapper has value 98,
		/// idCache 99 and timerPosition 101. If a character here changes without its table entry,
		/// the name points at a character this class adds no entry for. Of the three, only 'ô' is
		/// listed in allowedSymbols.
		/// </summary>
		internal const char idCache = 'ü';
		internal const char timerPosition = 'ú';
	    public PdfCode128BBarcode()
			: base()
		{
		    // This runs after the base constructor, so it replaces whatever value the base gave
		    // isMixedBarcode; this class never sets it to true.
		    this.isMixedBarcode = false;
		}

	    public PdfCode128BBarcode(string data)
			: base(data)
		{
		    // Same as the parameterless constructor; the data argument is handled only by the base
		    // constructor.
		    this.isMixedBarcode = false;
		}

		protected override void Initialize()
		{
			// Base setup comes first so that the assignments after it override the base's
			// startSymbol, allowedSymbols and any symbol entries with the same keys. If this call
			// moved to the end, the base values would win.
			base.Initialize();
			// 'ý' is also the key of the value-104 entry near the end of the table, so the two
			// must stay in step.
			startSymbol = 'ý';
			// Lists every character from space (32) to DEL (127), plus ð, ñ, ò, ó and ô. The
			// characters ü, ú, ý and ÿ have table entries but are left out of this string.
			allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007Fðñòóô";
			// Each entry takes its key character, a value and a width array. For the characters
			// from space to DEL, the value is the character code minus 32: ' ' gives 32−32=0, 'A'
			// gives 65−32=33 and '~' gives 126−32=94.
			symbols[' '] = new Pcl.BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			symbols['!'] = new Pcl.BarcodeSymbol('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			symbols['"'] = new Pcl.BarcodeSymbol('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			symbols['#'] = new Pcl.BarcodeSymbol('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			symbols['$'] = new Pcl.BarcodeSymbol('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			symbols['%'] = new Pcl.BarcodeSymbol('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			symbols['&'] = new Pcl.BarcodeSymbol('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			symbols['\''] = new Pcl.BarcodeSymbol('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
			symbols['('] = new Pcl.BarcodeSymbol('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
			symbols[')'] = new Pcl.BarcodeSymbol(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
			symbols['*'] = new Pcl.BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
			symbols['+'] = new Pcl.BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
			symbols[','] = new Pcl.BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
			symbols['-'] = new Pcl.BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
			symbols['.'] = new Pcl.BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
			symbols['/'] = new Pcl.BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
			symbols['0'] = new Pcl.BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
			symbols['1'] = new Pcl.BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
			symbols['2'] = new Pcl.BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
			symbols['3'] = new Pcl.BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
			symbols['4'] = new Pcl.BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
			symbols['5'] = new Pcl.BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
			symbols['6'] = new Pcl.BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
			symbols['7'] = new Pcl.BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
			symbols['8'] = new Pcl.BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
			symbols['9'] = new Pcl.BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
			symbols[':'] = new Pcl.BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
			symbols[';'] = new Pcl.BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
			symbols['<'] = new Pcl.BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
			symbols['='] = new Pcl.BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
			symbols['>'] = new Pcl.BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
			symbols['?'] = new Pcl.BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
			symbols['@'] = new Pcl.BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
			symbols['A'] = new Pcl.BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
			symbols['B'] = new Pcl.BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
			symbols['C'] = new Pcl.BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
			symbols['D'] = new Pcl.BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
			symbols['E'] = new Pcl.BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
			symbols['F'] = new Pcl.BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
			symbols['G'] = new Pcl.BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
			symbols['H'] = new Pcl.BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
			symbols['I'] = new Pcl.BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
			symbols['J'] = new Pcl.BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
			symbols['K'] = new Pcl.BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
			symbols['L'] = new Pcl.BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
			symbols['M'] = new Pcl.BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
			symbols['N'] = new Pcl.BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
			symbols['O'] = new Pcl.BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
			symbols['P'] = new Pcl.BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
			symbols['Q'] = new Pcl.BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
			symbols['R'] = new Pcl.BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
			symbols['S'] = new Pcl.BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
			symbols['T'] = new Pcl.BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
			symbols['U'] = new Pcl.BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
			symbols['V'] = new Pcl.BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
			symbols['W'] = new Pcl.BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
			symbols['X'] = new Pcl.BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
			symbols['Y'] = new Pcl.BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
			symbols['Z'] = new Pcl.BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
			symbols['['] = new Pcl.BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
			symbols['\\'] = new Pcl.BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			symbols[']'] = new Pcl.BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			symbols['^'] = new Pcl.BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			symbols['_'] = new Pcl.BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
			symbols['`'] = new Pcl.BarcodeSymbol('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			symbols['a'] = new Pcl.BarcodeSymbol('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			symbols['b'] = new Pcl.BarcodeSymbol('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			symbols['c'] = new Pcl.BarcodeSymbol('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			symbols['d'] = new Pcl.BarcodeSymbol('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			symbols['e'] = new Pcl.BarcodeSymbol('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			symbols['f'] = new Pcl.BarcodeSymbol('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			symbols['g'] = new Pcl.BarcodeSymbol('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			symbols['h'] = new Pcl.BarcodeSymbol('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			symbols['i'] = new Pcl.BarcodeSymbol('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			symbols['j'] = new Pcl.BarcodeSymbol('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			symbols['k'] = new Pcl.BarcodeSymbol('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			symbols['l'] = new Pcl.BarcodeSymbol('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			symbols['m'] = new Pcl.BarcodeSymbol('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			symbols['n'] = new Pcl.BarcodeSymbol('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			symbols['o'] = new Pcl.BarcodeSymbol('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			symbols['p'] = new Pcl.BarcodeSymbol('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			symbols['q'] = new Pcl.BarcodeSymbol('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			symbols['r'] = new Pcl.BarcodeSymbol('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			symbols['s'] = new Pcl.BarcodeSymbol('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			symbols['t'] = new Pcl.BarcodeSymbol('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			symbols['u'] = new Pcl.BarcodeSymbol('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			symbols['v'] = new Pcl.BarcodeSymbol('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			symbols['w'] = new Pcl.BarcodeSymbol('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			symbols['x'] = new Pcl.BarcodeSymbol('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			symbols['y'] = new Pcl.BarcodeSymbol('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			symbols['z'] = new Pcl.BarcodeSymbol('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			symbols['{'] = new Pcl.BarcodeSymbol('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			symbols['|'] = new Pcl.BarcodeSymbol('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			symbols['}'] = new Pcl.BarcodeSymbol('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			symbols['~'] = new Pcl.BarcodeSymbol('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			symbols['\u007F'] = new Pcl.BarcodeSymbol('\u007F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			// The extra characters are not numbered in the order they appear in allowedSymbols. ò
			// is 96, ñ 97, ô 98, ü 99, ó 100, ú 101 and ð 102, so any lookup by value must use
			// these numbers and not the string order.
			symbols['ð'] = new Pcl.BarcodeSymbol('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			symbols['ñ'] = new Pcl.BarcodeSymbol('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			symbols['ò'] = new Pcl.BarcodeSymbol('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			symbols['ó'] = new Pcl.BarcodeSymbol('ó', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			symbols['ô'] = new Pcl.BarcodeSymbol('ô', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			symbols['ü'] = new Pcl.BarcodeSymbol('ü', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			symbols['ú'] = new Pcl.BarcodeSymbol('ú', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			symbols['ý'] = new Pcl.BarcodeSymbol('ý', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
			// 'ÿ' is the only entry with value −1 and the only one with seven widths instead of
			// six. It is also left out of allowedSymbols.
			symbols['ÿ'] = new Pcl.BarcodeSymbol('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}
        /// <summary>
        /// Passes the text through as given: no character is added, removed or mapped. Any switch
        /// characters named by the constants must therefore already be in originalData, and a null
        /// input comes back as null.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
		{
			return originalData;
		}
	}
}
