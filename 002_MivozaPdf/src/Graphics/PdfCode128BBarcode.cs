namespace Mivoza.Pdf.Graphics
{
    public class PdfCode128BBarcode : PdfCode128Barcode
	{
		/// <summary>
		/// These constants name the Shift, Code C and Code A switch characters that are entered in
		/// cancelCache below.
		/// </summary>
		internal const char firstWrapper = 'ô';
		internal const char idCache = 'ü';
		internal const char timerPosition = 'ú';
	    /// <summary>
	    /// Both constructors clear isMixedBarcode, so this type always encodes in the single B set
	    /// and does not switch sets automatically.
	    /// </summary>
	    public PdfCode128BBarcode()
			: base()
		{
		    this.isMixedBarcode = false;
		}

	    public PdfCode128BBarcode(string data)
			: base(data)
		{
		    this.isMixedBarcode = false;
		}

		protected override void Initialize()
		{
			// The base initialisation runs first, so the assignments below replace any entries or
			// settings it made for the same keys.
			base.Initialize();
			startSymbol = 'ý';
			allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007Fðñòóô";
			// Each data entry holds the character, its Code 128 value (space = 0, rising by one
			// per ASCII code up to DEL = 95) and six alternating bar and space widths that always
			// sum to 11 modules. For example, space is 2+1+2+2+2+2 = 11. A pattern with a
			// different sum would misalign every later symbol.
			cancelCache[' '] = new Pcl.SelectionEditor(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			cancelCache['!'] = new Pcl.SelectionEditor('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			cancelCache['"'] = new Pcl.SelectionEditor('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			cancelCache['#'] = new Pcl.SelectionEditor('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			cancelCache['$'] = new Pcl.SelectionEditor('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			cancelCache['%'] = new Pcl.SelectionEditor('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			cancelCache['&'] = new Pcl.SelectionEditor('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			cancelCache['\''] = new Pcl.SelectionEditor('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
			cancelCache['('] = new Pcl.SelectionEditor('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
			cancelCache[')'] = new Pcl.SelectionEditor(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
			cancelCache['*'] = new Pcl.SelectionEditor('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
			cancelCache['+'] = new Pcl.SelectionEditor('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
			cancelCache[','] = new Pcl.SelectionEditor(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
			cancelCache['-'] = new Pcl.SelectionEditor('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
			cancelCache['.'] = new Pcl.SelectionEditor('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
			cancelCache['/'] = new Pcl.SelectionEditor('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
			cancelCache['0'] = new Pcl.SelectionEditor('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
			cancelCache['1'] = new Pcl.SelectionEditor('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
			cancelCache['2'] = new Pcl.SelectionEditor('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
			cancelCache['3'] = new Pcl.SelectionEditor('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
			cancelCache['4'] = new Pcl.SelectionEditor('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
			cancelCache['5'] = new Pcl.SelectionEditor('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
			cancelCache['6'] = new Pcl.SelectionEditor('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
			cancelCache['7'] = new Pcl.SelectionEditor('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
			cancelCache['8'] = new Pcl.SelectionEditor('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
			cancelCache['9'] = new Pcl.SelectionEditor('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
			cancelCache[':'] = new Pcl.SelectionEditor(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
			cancelCache[';'] = new Pcl.SelectionEditor(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
			cancelCache['<'] = new Pcl.SelectionEditor('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
			cancelCache['='] = new Pcl.SelectionEditor('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
			cancelCache['>'] = new Pcl.SelectionEditor('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
			cancelCache['?'] = new Pcl.SelectionEditor('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
			cancelCache['@'] = new Pcl.SelectionEditor('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
			cancelCache['A'] = new Pcl.SelectionEditor('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
			cancelCache['B'] = new Pcl.SelectionEditor('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
			cancelCache['C'] = new Pcl.SelectionEditor('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
			cancelCache['D'] = new Pcl.SelectionEditor('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
			cancelCache['E'] = new Pcl.SelectionEditor('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
			cancelCache['F'] = new Pcl.SelectionEditor('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
			cancelCache['G'] = new Pcl.SelectionEditor('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
			cancelCache['H'] = new Pcl.SelectionEditor('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
			cancelCache['I'] = new Pcl.SelectionEditor('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
			cancelCache['J'] = new Pcl.SelectionEditor('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
			cancelCache['K'] = new Pcl.SelectionEditor('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
			cancelCache['L'] = new Pcl.SelectionEditor('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
			cancelCache['M'] = new Pcl.SelectionEditor('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
			cancelCache['N'] = new Pcl.SelectionEditor('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
			cancelCache['O'] = new Pcl.SelectionEditor('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
			cancelCache['P'] = new Pcl.SelectionEditor('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
			cancelCache['Q'] = new Pcl.SelectionEditor('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
			cancelCache['R'] = new Pcl.SelectionEditor('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
			cancelCache['S'] = new Pcl.SelectionEditor('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
			cancelCache['T'] = new Pcl.SelectionEditor('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
			cancelCache['U'] = new Pcl.SelectionEditor('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
			cancelCache['V'] = new Pcl.SelectionEditor('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
			cancelCache['W'] = new Pcl.SelectionEditor('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
			cancelCache['X'] = new Pcl.SelectionEditor('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
			cancelCache['Y'] = new Pcl.SelectionEditor('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
			cancelCache['Z'] = new Pcl.SelectionEditor('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
			cancelCache['['] = new Pcl.SelectionEditor('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
			cancelCache['\\'] = new Pcl.SelectionEditor('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			cancelCache[']'] = new Pcl.SelectionEditor(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			cancelCache['^'] = new Pcl.SelectionEditor('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			cancelCache['_'] = new Pcl.SelectionEditor('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
			cancelCache['`'] = new Pcl.SelectionEditor('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			cancelCache['a'] = new Pcl.SelectionEditor('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			cancelCache['b'] = new Pcl.SelectionEditor('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			cancelCache['c'] = new Pcl.SelectionEditor('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			cancelCache['d'] = new Pcl.SelectionEditor('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			cancelCache['e'] = new Pcl.SelectionEditor('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			cancelCache['f'] = new Pcl.SelectionEditor('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			cancelCache['g'] = new Pcl.SelectionEditor('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			cancelCache['h'] = new Pcl.SelectionEditor('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			cancelCache['i'] = new Pcl.SelectionEditor('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			cancelCache['j'] = new Pcl.SelectionEditor('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			cancelCache['k'] = new Pcl.SelectionEditor('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			cancelCache['l'] = new Pcl.SelectionEditor('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			cancelCache['m'] = new Pcl.SelectionEditor('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			cancelCache['n'] = new Pcl.SelectionEditor('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			cancelCache['o'] = new Pcl.SelectionEditor('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			cancelCache['p'] = new Pcl.SelectionEditor('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			cancelCache['q'] = new Pcl.SelectionEditor('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			cancelCache['r'] = new Pcl.SelectionEditor('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			cancelCache['s'] = new Pcl.SelectionEditor('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			cancelCache['t'] = new Pcl.SelectionEditor('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			cancelCache['u'] = new Pcl.SelectionEditor('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			cancelCache['v'] = new Pcl.SelectionEditor('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			cancelCache['w'] = new Pcl.SelectionEditor('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			cancelCache['x'] = new Pcl.SelectionEditor('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			cancelCache['y'] = new Pcl.SelectionEditor('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			cancelCache['z'] = new Pcl.SelectionEditor('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			cancelCache['{'] = new Pcl.SelectionEditor('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			cancelCache['|'] = new Pcl.SelectionEditor('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			cancelCache['}'] = new Pcl.SelectionEditor('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			cancelCache['~'] = new Pcl.SelectionEditor('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			cancelCache['\u007F'] = new Pcl.SelectionEditor('\u007F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			// These control symbols map to the Code 128 values FNC1 (102), FNC2 (97), FNC3 (96),
			// FNC4 (100) and Shift (98). They are listed out of value order, so the value given
			// here, not the table position, is what counts.
			cancelCache['ð'] = new Pcl.SelectionEditor('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			cancelCache['ñ'] = new Pcl.SelectionEditor('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			cancelCache['ò'] = new Pcl.SelectionEditor('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			cancelCache['ó'] = new Pcl.SelectionEditor('ó', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			cancelCache['ô'] = new Pcl.SelectionEditor('ô', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			// 'ü' (99) and 'ú' (101) switch to code sets C and A. They are in the table so they
			// can be drawn, but they are absent from allowedSymbols, so user text cannot contain
			// them.
			cancelCache['ü'] = new Pcl.SelectionEditor('ü', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			cancelCache['ú'] = new Pcl.SelectionEditor('ú', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			// The start symbol's value 104 is the Start B value. It must stay equal to the
			// startSymbol assigned above, or the barcode opens with the wrong set.
			cancelCache['ý'] = new Pcl.SelectionEditor('ý', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
			// The stop symbol alone has seven widths (2+3+3+1+1+1+2 = 13 modules) and a value of
			// -1, so it is kept out of any value-based calculation; it is not in allowedSymbols
			// and cannot appear in the data.
			cancelCache['ÿ'] = new Pcl.SelectionEditor('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}
        /// <summary>
        /// The data is returned unchanged: no start, check or stop characters are added here, and
        /// no characters are escaped or converted.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
		{
			return originalData;
		}
	}
}
