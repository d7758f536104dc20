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
        /// Private-use character that stands in for Code 128 value 98 (Shift). It is the last
        /// character in the allowed list, so it may appear in the data.
        /// </summary>
        internal const char shiftSymbol = '\u00f4';
        /// <summary>
        /// Stands in for value 99, the switch to character set C. It is not in the allowed list, so
        /// it only has a table entry.
        /// </summary>
        internal const char codeCSymbol = '\u00fc';
        /// <summary>
        /// Stands in for value 100, the switch to character set B. Like the set C switch, it has a
        /// table entry but is not in the allowed list.
        /// </summary>
        internal const char codeBSymbol = '\u00fb';

        /// <summary>
        /// Constructs default PdfCode128ABarcode instance.
        /// </summary>
        public PdfCode128ABarcode()
          {
            // A set A barcode never mixes character sets, so switching between sets is turned off.
            isMixedBarcode = false;
          }

        /// <summary>
        /// Constructs PdfCode128ABarcode instance with specified argument.
        /// </summary>
        /// <param name="data">Specifies barcode data.</param>
        public PdfCode128ABarcode(string data)
          : base(data)
          {
            // Same setting as the default constructor, so both ways of building the barcode encode
            // with set A only.
            isMixedBarcode = false;
          }

        /// <inheritdoc />
        protected override void Initialize()
          {
            // The base setup runs first. Every table entry written afterwards replaces any base
            // entry for the same character, so moving this call to the end would let the base
            // values win.
            base.Initialize();

            // Value 103 is the Code 128 Start A symbol, whose entry is added below. Data placed
            // after it is read with character set A.
            startSymbol = '\u00f9';

            allowedSymbols = "\u0000\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008\t\n\u000b\u000c\r\u000e\u000f\u0010\u0011\u0012\u0013\u0014" +
                             "\u0015\u0016\u0017\u0018\u0019\u001a\u001b\u001c\u001d\u001e\u001f !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJ" +
                             "KLMNOPQRSTUVWXYZ[\\]^_\u00f0\u00f1\u00f2\u00f3\u00f4";

            //0
            cancelCache['\u0000'] = new BarcodeSymbol('\u0000', 64, new byte[] { 1, 1, 1, 4, 2, 2 });

            //1
            cancelCache['\u0001'] = new BarcodeSymbol('\u0001', 65, new byte[] { 1, 2, 1, 1, 2, 4 });

            //2
            cancelCache['\u0002'] = new BarcodeSymbol('\u0002', 66, new byte[] { 1, 2, 1, 4, 2, 1 });

            //3
            cancelCache['\u0003'] = new BarcodeSymbol('\u0003', 67, new byte[] { 1, 4, 1, 1, 2, 2 });

            //4
            cancelCache['\u0004'] = new BarcodeSymbol('\u0004', 68, new byte[] { 1, 4, 1, 2, 2, 1 });

            //5
            cancelCache['\u0005'] = new BarcodeSymbol('\u0005', 69, new byte[] { 1, 1, 2, 2, 1, 4 });

            //6
            cancelCache['\u0006'] = new BarcodeSymbol('\u0006', 70, new byte[] { 1, 1, 2, 4, 1, 2 });

            //7
            cancelCache['\u0007'] = new BarcodeSymbol('\u0007', 71, new byte[] { 1, 2, 2, 1, 1, 4 });

            //8
            cancelCache['\u0008'] = new BarcodeSymbol('\u0008', 72, new byte[] { 1, 2, 2, 4, 1, 1 });

            //9
            cancelCache['\u0009'] = new BarcodeSymbol('\u0009', 73, new byte[] { 1, 4, 2, 1, 1, 2 });

            //10
            cancelCache['\u000a'] = new BarcodeSymbol('\u000a', 74, new byte[] { 1, 4, 2, 2, 1, 1 });

            //11
            cancelCache['\u000b'] = new BarcodeSymbol('\u000b', 75, new byte[] { 2, 4, 1, 2, 1, 1 });

            //12
            cancelCache['\u000c'] = new BarcodeSymbol('\u000c', 76, new byte[] { 2, 2, 1, 1, 1, 4 });

            //13
            cancelCache['\u000d'] = new BarcodeSymbol('\u000d', 77, new byte[] { 4, 1, 3, 1, 1, 1 });

            //14
            cancelCache['\u000e'] = new BarcodeSymbol('\u000e', 78, new byte[] { 2, 4, 1, 1, 1, 2 });

            //15
            cancelCache['\u000f'] = new BarcodeSymbol('\u000f', 79, new byte[] { 1, 3, 4, 1, 1, 1 });

            //16
            cancelCache['\u0010'] = new BarcodeSymbol('\u0010', 80, new byte[] { 1, 1, 1, 2, 4, 2 });

            //17
            cancelCache['\u0011'] = new BarcodeSymbol('\u0011', 81, new byte[] { 1, 2, 1, 1, 4, 2 });

            //18
            cancelCache['\u0012'] = new BarcodeSymbol('\u0012', 82, new byte[] { 1, 2, 1, 2, 4, 1 });

            //19
            cancelCache['\u0013'] = new BarcodeSymbol('\u0013', 83, new byte[] { 1, 1, 4, 2, 1, 2 });

            //20
            cancelCache['\u0014'] = new BarcodeSymbol('\u0014', 84, new byte[] { 1, 2, 4, 1, 1, 2 });

            //21
            cancelCache['\u0015'] = new BarcodeSymbol('\u0015', 85, new byte[] { 1, 2, 4, 2, 1, 1 });

            //22
            cancelCache['\u0016'] = new BarcodeSymbol('\u0016', 86, new byte[] { 4, 1, 1, 2, 1, 2 });

            //23
            cancelCache['\u0017'] = new BarcodeSymbol('\u0017', 87, new byte[] { 4, 2, 1, 1, 1, 2 });

            //24
            cancelCache['\u0018'] = new BarcodeSymbol('\u0018', 88, new byte[] { 4, 2, 1, 2, 1, 1 });

            //25
            cancelCache['\u0019'] = new BarcodeSymbol('\u0019', 89, new byte[] { 2, 1, 2, 1, 4, 1 });

            //26
            cancelCache['\u001a'] = new BarcodeSymbol('\u001a', 90, new byte[] { 2, 1, 4, 1, 2, 1 });

            //27
            cancelCache['\u001b'] = new BarcodeSymbol('\u001b', 91, new byte[] { 4, 1, 2, 1, 2, 1 });

            //28
            cancelCache['\u001c'] = new BarcodeSymbol('\u001c', 92, new byte[] { 1, 1, 1, 1, 4, 3 });

            //29
            cancelCache['\u001d'] = new BarcodeSymbol('\u001d', 93, new byte[] { 1, 1, 1, 3, 4, 1 });

            //30
            cancelCache['\u001e'] = new BarcodeSymbol('\u001e', 94, new byte[] { 1, 3, 1, 1, 4, 1 });

            //31
            cancelCache['\u001f'] = new BarcodeSymbol('\u001f', 95, new byte[] { 1, 1, 4, 1, 1, 3 });

            //32
            cancelCache[' '] = new BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });

            //33
            cancelCache['!'] = new BarcodeSymbol('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });

            //34
            cancelCache['\"'] = new BarcodeSymbol('\"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });

            //35
            cancelCache['#'] = new BarcodeSymbol('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });

            //36
            cancelCache['$'] = new BarcodeSymbol('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });

            //37
            cancelCache['%'] = new BarcodeSymbol('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });

            //38
            cancelCache['&'] = new BarcodeSymbol('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });

            //39
            cancelCache['\''] = new BarcodeSymbol('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });

            //40
            cancelCache['('] = new BarcodeSymbol('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });

            //41
            cancelCache[')'] = new BarcodeSymbol(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });

            //42
            cancelCache['*'] = new BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });

            //43
            cancelCache['+'] = new BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });

            //44
            cancelCache[','] = new BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });

            //45
            cancelCache['-'] = new BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });

            //46
            cancelCache['.'] = new BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });

            //47
            cancelCache['/'] = new BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });

            //48
            cancelCache['0'] = new BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });

            //49
            cancelCache['1'] = new BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });

            //50
            cancelCache['2'] = new BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });

            //51
            cancelCache['3'] = new BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });

            //52
            cancelCache['4'] = new BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });

            //53
            cancelCache['5'] = new BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });

            //54
            cancelCache['6'] = new BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });

            //55
            cancelCache['7'] = new BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });

            //56
            cancelCache['8'] = new BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });

            //57
            cancelCache['9'] = new BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });

            //58
            cancelCache[':'] = new BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });

            //59
            cancelCache[';'] = new BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });

            //60
            cancelCache['<'] = new BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });

            //61
            cancelCache['='] = new BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });

            //62
            cancelCache['>'] = new BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });

            //63
            cancelCache['?'] = new BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });

            //64
            cancelCache['@'] = new BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });

            //65
            cancelCache['A'] = new BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });

            //66
            cancelCache['B'] = new BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });

            //67
            cancelCache['C'] = new BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });

            //68
            cancelCache['D'] = new BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });

            //69
            cancelCache['E'] = new BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });

            //70
            cancelCache['F'] = new BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });

            //71
            cancelCache['G'] = new BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });

            //72
            cancelCache['H'] = new BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });

            //73
            cancelCache['I'] = new BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });

            //74
            cancelCache['J'] = new BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });

            //75
            cancelCache['K'] = new BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });

            //76
            cancelCache['L'] = new BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });

            //77
            cancelCache['M'] = new BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });

            //78
            cancelCache['N'] = new BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });

            //79
            cancelCache['O'] = new BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });

            //80
            cancelCache['P'] = new BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });

            //81
            cancelCache['Q'] = new BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });

            //82
            cancelCache['R'] = new BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });

            //83
            cancelCache['S'] = new BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });

            //84
            cancelCache['T'] = new BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });

            //85
            cancelCache['U'] = new BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });

            //86
            cancelCache['V'] = new BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });

            //87
            cancelCache['W'] = new BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });

            //88
            cancelCache['X'] = new BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });

            //89
            cancelCache['Y'] = new BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });

            //90
            cancelCache['Z'] = new BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });

            //91
            cancelCache['['] = new BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });

            //92
            cancelCache['\\'] = new BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });

            //93
            cancelCache[']'] = new BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });

            //94
            cancelCache['^'] = new BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });

            //95
            cancelCache['_'] = new BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });

            //'\u00f0'
            cancelCache['\u00f0'] = new BarcodeSymbol('\u00f0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });

            //'\u00f1'
            cancelCache['\u00f1'] = new BarcodeSymbol('\u00f1', 97, new byte[] { 4, 1, 1, 1, 1, 3 });

            //'\u00f2'
            cancelCache['\u00f2'] = new BarcodeSymbol('\u00f2', 96, new byte[] { 1, 1, 4, 3, 1, 1 });

            //'\u00f3'
            cancelCache['\u00f3'] = new BarcodeSymbol('\u00f3', 101, new byte[] { 3, 1, 1, 1, 4, 1 });

            //'\u00f4'
            cancelCache['\u00f4'] = new BarcodeSymbol('\u00f4', 98, new byte[] { 4, 1, 1, 3, 1, 1 });

            //'\u00fc'
            cancelCache['\u00fc'] = new BarcodeSymbol('\u00fc', 99, new byte[] { 1, 1, 3, 1, 4, 1 });

            //'\u00fb'
            cancelCache['\u00fb'] = new BarcodeSymbol('\u00fb', 100, new byte[] { 1, 1, 4, 1, 3, 1 });

            //'\u00f9'
            cancelCache['\u00f9'] = new BarcodeSymbol('\u00f9', 103, new byte[] { 2, 1, 1, 4, 1, 2 });

            //'\u00ff'
            cancelCache['\u00ff'] = new BarcodeSymbol('\u00ff', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
          }

        /// <inheritdoc />
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        protected override string GetDataToEncode(string originalData)
          {
            // The data goes on unchanged, with no switch symbols inserted. Any character outside
            // the allowed list is therefore not turned into set B or C symbols at this point.
            return originalData;
          }
      }
  }
