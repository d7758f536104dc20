/*
 * Configures a Code 128 barcode that uses character set A by filling the state it inherits with
 * that set's characters. Both constructors clear the inherited isMixedBarcode flag. Initialize
 * runs the base setup first, then assigns startSymbol, the allowedSymbols string and one symbols
 * entry per character. GetDataToEncode passes the input through unchanged, so the characters that
 * get looked up in symbols are exactly the ones the caller supplied. The three internal constants
 * name private-use characters that are also keys in the symbols table, so other code in the
 * assembly can use them by name.
 */
using System.Diagnostics.CodeAnalysis;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
  {
    /// <summary>
    /// The PdfCode128ABarcode class represents the Code128 barcode using the character set A to encode the barcode data.
    /// </summary>
    public class PdfCode128ABarcode : PdfCode128Barcode
      {
        /// <summary>
        /// Initialize maps this character to the integer 98. It is the only one of the three
        /// constants that also appears in allowedSymbols, as that string's last character.
        /// </summary>
        internal const char shiftSymbol = '\u00f4';
        /// <summary>
        /// Initialize maps this character to the integer 99 in symbols. It is not part of
        /// allowedSymbols, so it has a table entry without being one of the listed data characters.
        /// </summary>
        internal const char codeCSymbol = '\u00fc';
        /// <summary>
        /// Initialize maps this character to the integer 100 in symbols. Like codeCSymbol, it has a
        /// table entry but is absent from allowedSymbols.
        /// </summary>
        internal const char codeBSymbol = '\u00fb';

        /// <summary>
        /// Constructs default PdfCode128ABarcode instance.
        /// </summary>
        public PdfCode128ABarcode()
          {
            // Both constructors set this flag to false in their own bodies. An instance therefore
            // starts with isMixedBarcode false whichever constructor creates it.
            isMixedBarcode = false;
          }

        /// <summary>
        /// Constructs PdfCode128ABarcode instance with specified argument.
        /// </summary>
        /// <param name="data">Specifies barcode data.</param>
        public PdfCode128ABarcode(string data)
          : base(data)
          {
            // The data goes to the base constructor, which finishes before this body runs. Any
            // value that constructor left in isMixedBarcode is overwritten with false here.
            isMixedBarcode = false;
          }

        /// <inheritdoc />
        protected override void Initialize()
          {
            base.Initialize();

            startSymbol = '\u00f9';

            allowedSymbols = "\u0000\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008\t\n\u000b\u000c\r\u000e\u000f\u0010\u0011\u0012\u0013\u0014" +
                             "\u0015\u0016\u0017\u0018\u0019\u001a\u001b\u001c\u001d\u001e\u001f !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJ" +
                             "KLMNOPQRSTUVWXYZ[\\]^_\u00f0\u00f1\u00f2\u00f3\u00f4";

            //0
            symbols['\u0000'] = new BarcodeSymbol('\u0000', 64, new byte[] { 1, 1, 1, 4, 2, 2 });

            //1
            symbols['\u0001'] = new BarcodeSymbol('\u0001', 65, new byte[] { 1, 2, 1, 1, 2, 4 });

            //2
            symbols['\u0002'] = new BarcodeSymbol('\u0002', 66, new byte[] { 1, 2, 1, 4, 2, 1 });

            //3
            symbols['\u0003'] = new BarcodeSymbol('\u0003', 67, new byte[] { 1, 4, 1, 1, 2, 2 });

            //4
            symbols['\u0004'] = new BarcodeSymbol('\u0004', 68, new byte[] { 1, 4, 1, 2, 2, 1 });

            //5
            symbols['\u0005'] = new BarcodeSymbol('\u0005', 69, new byte[] { 1, 1, 2, 2, 1, 4 });

            //6
            symbols['\u0006'] = new BarcodeSymbol('\u0006', 70, new byte[] { 1, 1, 2, 4, 1, 2 });

            //7
            symbols['\u0007'] = new BarcodeSymbol('\u0007', 71, new byte[] { 1, 2, 2, 1, 1, 4 });

            //8
            symbols['\u0008'] = new BarcodeSymbol('\u0008', 72, new byte[] { 1, 2, 2, 4, 1, 1 });

            //9
            symbols['\u0009'] = new BarcodeSymbol('\u0009', 73, new byte[] { 1, 4, 2, 1, 1, 2 });

            //10
            symbols['\u000a'] = new BarcodeSymbol('\u000a', 74, new byte[] { 1, 4, 2, 2, 1, 1 });

            //11
            symbols['\u000b'] = new BarcodeSymbol('\u000b', 75, new byte[] { 2, 4, 1, 2, 1, 1 });

            //12
            symbols['\u000c'] = new BarcodeSymbol('\u000c', 76, new byte[] { 2, 2, 1, 1, 1, 4 });

            //13
            symbols['\u000d'] = new BarcodeSymbol('\u000d', 77, new byte[] { 4, 1, 3, 1, 1, 1 });

            //14
            symbols['\u000e'] = new BarcodeSymbol('\u000e', 78, new byte[] { 2, 4, 1, 1, 1, 2 });

            //15
            symbols['\u000f'] = new BarcodeSymbol('\u000f', 79, new byte[] { 1, 3, 4, 1, 1, 1 });

            //16
            symbols['\u0010'] = new BarcodeSymbol('\u0010', 80, new byte[] { 1, 1, 1, 2, 4, 2 });

            //17
            symbols['\u0011'] = new BarcodeSymbol('\u0011', 81, new byte[] { 1, 2, 1, 1, 4, 2 });

            //18
            symbols['\u0012'] = new BarcodeSymbol('\u0012', 82, new byte[] { 1, 2, 1, 2, 4, 1 });

            //19
            symbols['\u0013'] = new BarcodeSymbol('\u0013', 83, new byte[] { 1, 1, 4, 2, 1, 2 });

            //20
            symbols['\u0014'] = new BarcodeSymbol('\u0014', 84, new byte[] { 1, 2, 4, 1, 1, 2 });

            //21
            symbols['\u0015'] = new BarcodeSymbol('\u0015', 85, new byte[] { 1, 2, 4, 2, 1, 1 });

            //22
            symbols['\u0016'] = new BarcodeSymbol('\u0016', 86, new byte[] { 4, 1, 1, 2, 1, 2 });

            //23
            symbols['\u0017'] = new BarcodeSymbol('\u0017', 87, new byte[] { 4, 2, 1, 1, 1, 2 });

            //24
            symbols['\u0018'] = new BarcodeSymbol('\u0018', 88, new byte[] { 4, 2, 1, 2, 1, 1 });

            //25
            symbols['\u0019'] = new BarcodeSymbol('\u0019', 89, new byte[] { 2, 1, 2, 1, 4, 1 });

            //26
            symbols['\u001a'] = new BarcodeSymbol('\u001a', 90, new byte[] { 2, 1, 4, 1, 2, 1 });

            //27
            symbols['\u001b'] = new BarcodeSymbol('\u001b', 91, new byte[] { 4, 1, 2, 1, 2, 1 });

            //28
            symbols['\u001c'] = new BarcodeSymbol('\u001c', 92, new byte[] { 1, 1, 1, 1, 4, 3 });

            //29
            symbols['\u001d'] = new BarcodeSymbol('\u001d', 93, new byte[] { 1, 1, 1, 3, 4, 1 });

            //30
            symbols['\u001e'] = new BarcodeSymbol('\u001e', 94, new byte[] { 1, 3, 1, 1, 4, 1 });

            //31
            symbols['\u001f'] = new BarcodeSymbol('\u001f', 95, new byte[] { 1, 1, 4, 1, 1, 3 });

            //32
            symbols[' '] = new BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });

            //33
            symbols['!'] = new BarcodeSymbol('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });

            //34
            symbols['\"'] = new BarcodeSymbol('\"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });

            //35
            symbols['#'] = new BarcodeSymbol('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });

            //36
            symbols['$'] = new BarcodeSymbol('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });

            //37
            symbols['%'] = new BarcodeSymbol('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });

            //38
            symbols['&'] = new BarcodeSymbol('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });

            //39
            symbols['\''] = new BarcodeSymbol('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });

            //40
            symbols['('] = new BarcodeSymbol('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });

            //41
            symbols[')'] = new BarcodeSymbol(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });

            //42
            symbols['*'] = new BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });

            //43
            symbols['+'] = new BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });

            //44
            symbols[','] = new BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });

            //45
            symbols['-'] = new BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });

            //46
            symbols['.'] = new BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });

            //47
            symbols['/'] = new BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });

            //48
            symbols['0'] = new BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });

            //49
            symbols['1'] = new BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });

            //50
            symbols['2'] = new BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });

            //51
            symbols['3'] = new BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });

            //52
            symbols['4'] = new BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });

            //53
            symbols['5'] = new BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });

            //54
            symbols['6'] = new BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });

            //55
            symbols['7'] = new BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });

            //56
            symbols['8'] = new BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });

            //57
            symbols['9'] = new BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });

            //58
            symbols[':'] = new BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });

            //59
            symbols[';'] = new BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });

            //60
            symbols['<'] = new BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });

            //61
            symbols['='] = new BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });

            //62
            symbols['>'] = new BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });

            //63
            symbols['?'] = new BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });

            //64
            symbols['@'] = new BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });

            //65
            symbols['A'] = new BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });

            //66
            symbols['B'] = new BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });

            //67
            symbols['C'] = new BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });

            //68
            symbols['D'] = new BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });

            //69
            symbols['E'] = new BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });

            //70
            symbols['F'] = new BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });

            //71
            symbols['G'] = new BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });

            //72
            symbols['H'] = new BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });

            //73
            symbols['I'] = new BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });

            //74
            symbols['J'] = new BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });

            //75
            symbols['K'] = new BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });

            //76
            symbols['L'] = new BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });

            //77
            symbols['M'] = new BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });

            //78
            symbols['N'] = new BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });

            //79
            symbols['O'] = new BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });

            //80
            symbols['P'] = new BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });

            //81
            symbols['Q'] = new BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });

            //82
            symbols['R'] = new BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });

            //83
            symbols['S'] = new BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });

            //84
            symbols['T'] = new BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });

            //85
            symbols['U'] = new BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });

            //86
            symbols['V'] = new BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });

            //87
            symbols['W'] = new BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });

            //88
            symbols['X'] = new BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });

            //89
            symbols['Y'] = new BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });

            //90
            symbols['Z'] = new BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });

            //91
            symbols['['] = new BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });

            //92
            symbols['\\'] = new BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });

            //93
            symbols[']'] = new BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });

            //94
            symbols['^'] = new BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });

            //95
            symbols['_'] = new BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });

            //'\u00f0'
            symbols['\u00f0'] = new BarcodeSymbol('\u00f0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });

            //'\u00f1'
            symbols['\u00f1'] = new BarcodeSymbol('\u00f1', 97, new byte[] { 4, 1, 1, 1, 1, 3 });

            //'\u00f2'
            symbols['\u00f2'] = new BarcodeSymbol('\u00f2', 96, new byte[] { 1, 1, 4, 3, 1, 1 });

            //'\u00f3'
            symbols['\u00f3'] = new BarcodeSymbol('\u00f3', 101, new byte[] { 3, 1, 1, 1, 4, 1 });

            //'\u00f4'
            symbols['\u00f4'] = new BarcodeSymbol('\u00f4', 98, new byte[] { 4, 1, 1, 3, 1, 1 });

            //'\u00fc'
            symbols['\u00fc'] = new BarcodeSymbol('\u00fc', 99, new byte[] { 1, 1, 3, 1, 4, 1 });

            //'\u00fb'
            symbols['\u00fb'] = new BarcodeSymbol('\u00fb', 100, new byte[] { 1, 1, 4, 1, 3, 1 });

            //'\u00f9'
            symbols['\u00f9'] = new BarcodeSymbol('\u00f9', 103, new byte[] { 2, 1, 1, 4, 1, 2 });

            //'\u00ff'
            symbols['\u00ff'] = new BarcodeSymbol('\u00ff', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
          }

        /// <inheritdoc />
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        protected override string GetDataToEncode(string originalData)
          {
            // The input comes back untouched, with no translation or inserted characters. Only
            // characters that already have entries in symbols, such as the 101 listed in
            // allowedSymbols, can be matched directly.
            return originalData;
          }
      }
  }
