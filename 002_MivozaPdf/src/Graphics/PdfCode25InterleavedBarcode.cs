/*
 * Turns digit data into a string of lookup keys for an interleaved 2-of-5 barcode, and supplies
 * the table those keys index. Initialize sets the inherited start and stop characters, allowed
 * input, spacing values and the symbols table. The table holds one entry for each char code 0 to
 * 99 and two more for the start and stop codes. GetBarcodeSymbols appends any checksum characters
 * to the data and passes the result through GetDataToEncode, which packs each pair of digits into
 * one char. It then wraps that in the optional start and stop chars. Each char of the result is a
 * key into the table, so both methods must keep to the same pair-code scheme.
 */
using System;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Code 2 of 5 Interleaved barcode only encodes digits (0-9).
    /// </summary>
    public class PdfCode25InterleavedBarcode : PdfCode25Barcode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PdfCode25InterleavedBarcode()
            : base()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfCode25InterleavedBarcode(string data)
            : base(data)
        { }

        /// <summary>
        /// Barcode initialization.
        /// </summary>
        protected override void Initialize()
        {
            // The start key is a char above the pair-code range (pair codes stop at 99), so it can
            // never clash with a packed data pair.
            startSymbol = '\xfe';
            // The stop key is also outside 0 to 99. GetBarcodeSymbols adds it after the packed
            // data when start and stop characters are shown.
            stopSymbol = '\xff';
            // Only the decimal digits are accepted as input. The non-digit keys in symbols are
            // packed pair codes and are never entered directly as data.
            allowedSymbols = "0123456789";
            // Sets the gap between symbols to zero, overriding any gap value set for the base
            // barcode type.
            intercharacterGapSize = 0.0;
            // Sets the wide-to-narrow ratio for this barcode type to 3.0.
            wideToNarrowRatio = 3.0;

            // The first pair-code entry starts a run keyed by char codes 0 through 99. In each run
            // entry, the second constructor argument equals the key's code. Here the key is the
            // null char, code 0, so the digit pair "00" looks up this entry. Each entry also
            // carries a pattern array; this one has ten entries.
            symbols['\u0000'] = new BarcodeSymbol('\0', 0, new byte[]
            {
                1,
                1,
                1,
                1,
                2,
                2,
                2,
                2,
                1,
                1
            });
            // Code 1 is the key produced for the digit pair "01". The keys are control characters
            // written as Unicode escapes because they have no printable form.
            symbols['\u0001'] = new BarcodeSymbol('\u0001', 1, new byte[]
            {
                1,
                2,
                1,
                1,
                2,
                1,
                2,
                1,
                1,
                2
            });
            symbols['\u0002'] = new BarcodeSymbol('\u0002', 2, new byte[]
            {
                1,
                1,
                1,
                2,
                2,
                1,
                2,
                1,
                1,
                2
            });
            symbols['\u0003'] = new BarcodeSymbol('\u0003', 3, new byte[]
            {
                1,
                2,
                1,
                2,
                2,
                1,
                2,
                1,
                1,
                1
            });
            symbols['\u0004'] = new BarcodeSymbol('\u0004', 4, new byte[]
            {
                1,
                1,
                1,
                1,
                2,
                2,
                2,
                1,
                1,
                2
            });
            symbols['\u0005'] = new BarcodeSymbol('\u0005', 5, new byte[]
            {
                1,
                2,
                1,
                1,
                2,
                2,
                2,
                1,
                1,
                1
            });
            symbols['\u0006'] = new BarcodeSymbol('\u0006', 6, new byte[]
            {
                1,
                1,
                1,
                2,
                2,
                2,
                2,
                1,
                1,
                1
            });
            // '\a' is the C# escape for char code 7, so this entry is what the digit pair "07"
            // resolves to. The same key appears in the GetDataToEncode comment.
            symbols['\a'] = new BarcodeSymbol('\a', 7, new byte[]
            {
                1,
                1,
                1,
                1,
                2,
                1,
                2,
                2,
                1,
                2
            });
            // '\b' is the escape for code 8, matching the pair "08".
            symbols['\b'] = new BarcodeSymbol('\b', 8, new byte[]
            {
                1,
                2,
                1,
                1,
                2,
                1,
                2,
                2,
                1,
                1
            });
            // '\t' is the tab escape, code 9, matching the pair "09".
            symbols['\t'] = new BarcodeSymbol('\t', 9, new byte[]
            {
                1,
                1,
                1,
                2,
                2,
                1,
                2,
                2,
                1,
                1
            });
            // '\n' is the newline escape, code 10, the first two-digit value; the pair "10" packs
            // to this key.
            symbols['\n'] = new BarcodeSymbol('\n', 10, new byte[]
            {
                2,
                1,
                1,
                1,
                1,
                2,
                1,
                2,
                2,
                1
            });
            // '\v' is the vertical-tab escape, code 11, for the pair "11".
            symbols['\v'] = new BarcodeSymbol('\v', 11, new byte[]
            {
                2,
                2,
                1,
                1,
                1,
                1,
                1,
                1,
                2,
                2
            });
            // '\f' is the form-feed escape, code 12, for the pair "12".
            symbols['\f'] = new BarcodeSymbol('\f', 12, new byte[]
            {
                2,
                1,
                1,
                2,
                1,
                1,
                1,
                1,
                2,
                2
            });
            symbols['\r'] = new BarcodeSymbol('\r', 13, new byte[]
            {
                2,
                2,
                1,
                2,
                1,
                1,
                1,
                1,
                2,
                1
            });
            symbols['\u000e'] = new BarcodeSymbol('\u000e', 14, new byte[]
            {
                2,
                1,
                1,
                1,
                1,
                2,
                1,
                1,
                2,
                2
            });
            symbols['\u000f'] = new BarcodeSymbol('\u000f', 15, new byte[]
            {
                2,
                2,
                1,
                1,
                1,
                2,
                1,
                1,
                2,
                1
            });
            symbols['\u0010'] = new BarcodeSymbol('\u0010', 16, new byte[]
            {
                2,
                1,
                1,
                2,
                1,
                2,
                1,
                1,
                2,
                1
            });
            symbols['\u0011'] = new BarcodeSymbol('\u0011', 17, new byte[]
            {
                2,
                1,
                1,
                1,
                1,
                1,
                1,
                2,
                2,
                2
            });
            symbols['\u0012'] = new BarcodeSymbol('\u0012', 18, new byte[]
            {
                2,
                2,
                1,
                1,
                1,
                1,
                1,
                2,
                2,
                1
            });
            symbols['\u0013'] = new BarcodeSymbol('\u0013', 19, new byte[]
            {
                2,
                1,
                1,
                2,
                1,
                1,
                1,
                2,
                2,
                1
            });
            // Code 20 is the key for the digit pair "20". Its array is listed like the others and
            // is not derived from the entries before it.
            symbols['\u0014'] = new BarcodeSymbol('\u0014', 20, new byte[]
            {
                1,
                1,
                2,
                1,
                1,
                2,
                1,
                2,
                2,
                1
            });
            symbols['\u0015'] = new BarcodeSymbol('\u0015', 21, new byte[]
            {
                1,
                2,
                2,
                1,
                1,
                1,
                1,
                1,
                2,
                2
            });
            symbols['\u0016'] = new BarcodeSymbol('\u0016', 22, new byte[]
            {
                1,
                1,
                2,
                2,
                1,
                1,
                1,
                1,
                2,
                2
            });
            symbols['\u0017'] = new BarcodeSymbol('\u0017', 23, new byte[]
            {
                1,
                2,
                2,
                2,
                1,
                1,
                1,
                1,
                2,
                1
            });
            symbols['\u0018'] = new BarcodeSymbol('\u0018', 24, new byte[]
            {
                1,
                1,
                2,
                1,
                1,
                2,
                1,
                1,
                2,
                2
            });
            symbols['\u0019'] = new BarcodeSymbol('\u0019', 25, new byte[]
            {
                1,
                2,
                2,
                1,
                1,
                2,
                1,
                1,
                2,
                1
            });
            symbols['\u001a'] = new BarcodeSymbol('\u001a', 26, new byte[]
            {
                1,
                1,
                2,
                2,
                1,
                2,
                1,
                1,
                2,
                1
            });
            symbols['\u001b'] = new BarcodeSymbol('\u001b', 27, new byte[]
            {
                1,
                1,
                2,
                1,
                1,
                1,
                1,
                2,
                2,
                2
            });
            symbols['\u001c'] = new BarcodeSymbol('\u001c', 28, new byte[]
            {
                1,
                2,
                2,
                1,
                1,
                1,
                1,
                2,
                2,
                1
            });
            symbols['\u001d'] = new BarcodeSymbol('\u001d', 29, new byte[]
            {
                1,
                1,
                2,
                2,
                1,
                1,
                1,
                2,
                2,
                1
            });
            symbols['\u001e'] = new BarcodeSymbol('\u001e', 30, new byte[]
            {
                2,
                1,
                2,
                1,
                1,
                2,
                1,
                2,
                1,
                1
            });
            symbols['\u001f'] = new BarcodeSymbol('\u001f', 31, new byte[]
            {
                2,
                2,
                2,
                1,
                1,
                1,
                1,
                1,
                1,
                2
            });
            // The space character is code 32. It appears here only as a packed key for the pair
            // "32"; a space typed in the data is not turned into this key.
            symbols[' '] = new BarcodeSymbol(' ', 32, new byte[]
            {
                2,
                1,
                2,
                2,
                1,
                1,
                1,
                1,
                1,
                2
            });
            symbols['!'] = new BarcodeSymbol('!', 33, new byte[]
            {
                2,
                2,
                2,
                2,
                1,
                1,
                1,
                1,
                1,
                1
            });
            // The double-quote char is code 34, for the pair "34"; inside single quotes in C# it
            // needs no escape.
            symbols['"'] = new BarcodeSymbol('"', 34, new byte[]
            {
                2,
                1,
                2,
                1,
                1,
                2,
                1,
                1,
                1,
                2
            });
            symbols['#'] = new BarcodeSymbol('#', 35, new byte[]
            {
                2,
                2,
                2,
                1,
                1,
                2,
                1,
                1,
                1,
                1
            });
            symbols['$'] = new BarcodeSymbol('$', 36, new byte[]
            {
                2,
                1,
                2,
                2,
                1,
                2,
                1,
                1,
                1,
                1
            });
            symbols['%'] = new BarcodeSymbol('%', 37, new byte[]
            {
                2,
                1,
                2,
                1,
                1,
                1,
                1,
                2,
                1,
                2
            });
            symbols['&'] = new BarcodeSymbol('&', 38, new byte[]
            {
                2,
                2,
                2,
                1,
                1,
                1,
                1,
                2,
                1,
                1
            });
            // The single quote must be escaped as '\'' inside a char literal. Its code is 39, so
            // it serves as the key for the pair "39".
            symbols['\''] = new BarcodeSymbol('\'', 39, new byte[]
            {
                2,
                1,
                2,
                2,
                1,
                1,
                1,
                2,
                1,
                1
            });
            symbols['('] = new BarcodeSymbol('(', 40, new byte[]
            {
                1,
                1,
                1,
                1,
                2,
                2,
                1,
                2,
                2,
                1
            });
            symbols[')'] = new BarcodeSymbol(')', 41, new byte[]
            {
                1,
                2,
                1,
                1,
                2,
                1,
                1,
                1,
                2,
                2
            });
            // '*' is code 42, the worked example in GetDataToEncode: the pair "42" becomes this
            // key.
            symbols['*'] = new BarcodeSymbol('*', 42, new byte[]
            {
                1,
                1,
                1,
                2,
                2,
                1,
                1,
                1,
                2,
                2
            });
            symbols['+'] = new BarcodeSymbol('+', 43, new byte[]
            {
                1,
                2,
                1,
                2,
                2,
                1,
                1,
                1,
                2,
                1
            });
            symbols[','] = new BarcodeSymbol(',', 44, new byte[]
            {
                1,
                1,
                1,
                1,
                2,
                2,
                1,
                1,
                2,
                2
            });
            symbols['-'] = new BarcodeSymbol('-', 45, new byte[]
            {
                1,
                2,
                1,
                1,
                2,
                2,
                1,
                1,
                2,
                1
            });
            symbols['.'] = new BarcodeSymbol('.', 46, new byte[]
            {
                1,
                1,
                1,
                2,
                2,
                2,
                1,
                1,
                2,
                1
            });
            symbols['/'] = new BarcodeSymbol('/', 47, new byte[]
            {
                1,
                1,
                1,
                1,
                2,
                1,
                1,
                2,
                2,
                2
            });
            // The key '0' has char code 48, so it stands for the digit pair "48", not for the
            // digit zero. A digit typed in the data reaches this table only after GetDataToEncode
            // has packed it with its neighbour.
            symbols['0'] = new BarcodeSymbol('0', 48, new byte[]
            {
                1,
                2,
                1,
                1,
                2,
                1,
                1,
                2,
                2,
                1
            });
            // '1' is code 49, for the pair "49". The printable digit keys run from 48 to 57 here.
            symbols['1'] = new BarcodeSymbol('1', 49, new byte[]
            {
                1,
                1,
                1,
                2,
                2,
                1,
                1,
                2,
                2,
                1
            });
            symbols['2'] = new BarcodeSymbol('2', 50, new byte[]
            {
                2,
                1,
                1,
                1,
                2,
                2,
                1,
                2,
                1,
                1
            });
            symbols['3'] = new BarcodeSymbol('3', 51, new byte[]
            {
                2,
                2,
                1,
                1,
                2,
                1,
                1,
                1,
                1,
                2
            });
            symbols['4'] = new BarcodeSymbol('4', 52, new byte[]
            {
                2,
                1,
                1,
                2,
                2,
                1,
                1,
                1,
                1,
                2
            });
            symbols['5'] = new BarcodeSymbol('5', 53, new byte[]
            {
                2,
                2,
                1,
                2,
                2,
                1,
                1,
                1,
                1,
                1
            });
            symbols['6'] = new BarcodeSymbol('6', 54, new byte[]
            {
                2,
                1,
                1,
                1,
                2,
                2,
                1,
                1,
                1,
                2
            });
            symbols['7'] = new BarcodeSymbol('7', 55, new byte[]
            {
                2,
                2,
                1,
                1,
                2,
                2,
                1,
                1,
                1,
                1
            });
            symbols['8'] = new BarcodeSymbol('8', 56, new byte[]
            {
                2,
                1,
                1,
                2,
                2,
                2,
                1,
                1,
                1,
                1
            });
            // '9' is code 57, the last of the printable digit keys, for the pair "57".
            symbols['9'] = new BarcodeSymbol('9', 57, new byte[]
            {
                2,
                1,
                1,
                1,
                2,
                1,
                1,
                2,
                1,
                2
            });
            symbols[':'] = new BarcodeSymbol(':', 58, new byte[]
            {
                2,
                2,
                1,
                1,
                2,
                1,
                1,
                2,
                1,
                1
            });
            symbols[';'] = new BarcodeSymbol(';', 59, new byte[]
            {
                2,
                1,
                1,
                2,
                2,
                1,
                1,
                2,
                1,
                1
            });
            symbols['<'] = new BarcodeSymbol('<', 60, new byte[]
            {
                1,
                1,
                2,
                1,
                2,
                2,
                1,
                2,
                1,
                1
            });
            symbols['='] = new BarcodeSymbol('=', 61, new byte[]
            {
                1,
                2,
                2,
                1,
                2,
                1,
                1,
                1,
                1,
                2
            });
            symbols['>'] = new BarcodeSymbol('>', 62, new byte[]
            {
                1,
                1,
                2,
                2,
                2,
                1,
                1,
                1,
                1,
                2
            });
            symbols['?'] = new BarcodeSymbol('?', 63, new byte[]
            {
                1,
                2,
                2,
                2,
                2,
                1,
                1,
                1,
                1,
                1
            });
            symbols['@'] = new BarcodeSymbol('@', 64, new byte[]
            {
                1,
                1,
                2,
                1,
                2,
                2,
                1,
                1,
                1,
                2
            });
            // 'A' is code 65, for the pair "65". The uppercase letters cover pairs 65 to 90.
            symbols['A'] = new BarcodeSymbol('A', 65, new byte[]
            {
                1,
                2,
                2,
                1,
                2,
                2,
                1,
                1,
                1,
                1
            });
            symbols['B'] = new BarcodeSymbol('B', 66, new byte[]
            {
                1,
                1,
                2,
                2,
                2,
                2,
                1,
                1,
                1,
                1
            });
            symbols['C'] = new BarcodeSymbol('C', 67, new byte[]
            {
                1,
                1,
                2,
                1,
                2,
                1,
                1,
                2,
                1,
                2
            });
            symbols['D'] = new BarcodeSymbol('D', 68, new byte[]
            {
                1,
                2,
                2,
                1,
                2,
                1,
                1,
                2,
                1,
                1
            });
            symbols['E'] = new BarcodeSymbol('E', 69, new byte[]
            {
                1,
                1,
                2,
                2,
                2,
                1,
                1,
                2,
                1,
                1
            });
            symbols['F'] = new BarcodeSymbol('F', 70, new byte[]
            {
                1,
                1,
                1,
                1,
                1,
                2,
                2,
                2,
                2,
                1
            });
            symbols['G'] = new BarcodeSymbol('G', 71, new byte[]
            {
                1,
                2,
                1,
                1,
                1,
                1,
                2,
                1,
                2,
                2
            });
            symbols['H'] = new BarcodeSymbol('H', 72, new byte[]
            {
                1,
                1,
                1,
                2,
                1,
                1,
                2,
                1,
                2,
                2
            });
            symbols['I'] = new BarcodeSymbol('I', 73, new byte[]
            {
                1,
                2,
                1,
                2,
                1,
                1,
                2,
                1,
                2,
                1
            });
            symbols['J'] = new BarcodeSymbol('J', 74, new byte[]
            {
                1,
                1,
                1,
                1,
                1,
                2,
                2,
                1,
                2,
                2
            });
            symbols['K'] = new BarcodeSymbol('K', 75, new byte[]
            {
                1,
                2,
                1,
                1,
                1,
                2,
                2,
                1,
                2,
                1
            });
            symbols['L'] = new BarcodeSymbol('L', 76, new byte[]
            {
                1,
                1,
                1,
                2,
                1,
                2,
                2,
                1,
                2,
                1
            });
            symbols['M'] = new BarcodeSymbol('M', 77, new byte[]
            {
                1,
                1,
                1,
                1,
                1,
                1,
                2,
                2,
                2,
                2
            });
            symbols['N'] = new BarcodeSymbol('N', 78, new byte[]
            {
                1,
                2,
                1,
                1,
                1,
                1,
                2,
                2,
                2,
                1
            });
            symbols['O'] = new BarcodeSymbol('O', 79, new byte[]
            {
                1,
                1,
                1,
                2,
                1,
                1,
                2,
                2,
                2,
                1
            });
            symbols['P'] = new BarcodeSymbol('P', 80, new byte[]
            {
                2,
                1,
                1,
                1,
                1,
                2,
                2,
                2,
                1,
                1
            });
            symbols['Q'] = new BarcodeSymbol('Q', 81, new byte[]
            {
                2,
                2,
                1,
                1,
                1,
                1,
                2,
                1,
                1,
                2
            });
            symbols['R'] = new BarcodeSymbol('R', 82, new byte[]
            {
                2,
                1,
                1,
                2,
                1,
                1,
                2,
                1,
                1,
                2
            });
            symbols['S'] = new BarcodeSymbol('S', 83, new byte[]
            {
                2,
                2,
                1,
                2,
                1,
                1,
                2,
                1,
                1,
                1
            });
            symbols['T'] = new BarcodeSymbol('T', 84, new byte[]
            {
                2,
                1,
                1,
                1,
                1,
                2,
                2,
                1,
                1,
                2
            });
            symbols['U'] = new BarcodeSymbol('U', 85, new byte[]
            {
                2,
                2,
                1,
                1,
                1,
                2,
                2,
                1,
                1,
                1
            });
            symbols['V'] = new BarcodeSymbol('V', 86, new byte[]
            {
                2,
                1,
                1,
                2,
                1,
                2,
                2,
                1,
                1,
                1
            });
            symbols['W'] = new BarcodeSymbol('W', 87, new byte[]
            {
                2,
                1,
                1,
                1,
                1,
                1,
                2,
                2,
                1,
                2
            });
            symbols['X'] = new BarcodeSymbol('X', 88, new byte[]
            {
                2,
                2,
                1,
                1,
                1,
                1,
                2,
                2,
                1,
                1
            });
            symbols['Y'] = new BarcodeSymbol('Y', 89, new byte[]
            {
                2,
                1,
                1,
                2,
                1,
                1,
                2,
                2,
                1,
                1
            });
            // 'Z' is code 90, for the pair "90". The keys from here to 99 are punctuation and
            // lowercase letters.
            symbols['Z'] = new BarcodeSymbol('Z', 90, new byte[]
            {
                1,
                1,
                2,
                1,
                1,
                2,
                2,
                2,
                1,
                1
            });
            symbols['['] = new BarcodeSymbol('[', 91, new byte[]
            {
                1,
                2,
                2,
                1,
                1,
                1,
                2,
                1,
                1,
                2
            });
            // A backslash must be escaped as '\\' in a char literal. Its code is 92, so it is the
            // key for the pair "92".
            symbols['\\'] = new BarcodeSymbol('\\', 92, new byte[]
            {
                1,
                1,
                2,
                2,
                1,
                1,
                2,
                1,
                1,
                2
            });
            symbols[']'] = new BarcodeSymbol(']', 93, new byte[]
            {
                1,
                2,
                2,
                2,
                1,
                1,
                2,
                1,
                1,
                1
            });
            symbols['^'] = new BarcodeSymbol('^', 94, new byte[]
            {
                1,
                1,
                2,
                1,
                1,
                2,
                2,
                1,
                1,
                2
            });
            symbols['_'] = new BarcodeSymbol('_', 95, new byte[]
            {
                1,
                2,
                2,
                1,
                1,
                2,
                2,
                1,
                1,
                1
            });
            symbols['`'] = new BarcodeSymbol('`', 96, new byte[]
            {
                1,
                1,
                2,
                2,
                1,
                2,
                2,
                1,
                1,
                1
            });
            // 'a' is code 97, for the pair "97".
            symbols['a'] = new BarcodeSymbol('a', 97, new byte[]
            {
                1,
                1,
                2,
                1,
                1,
                1,
                2,
                2,
                1,
                2
            });
            symbols['b'] = new BarcodeSymbol('b', 98, new byte[]
            {
                1,
                2,
                2,
                1,
                1,
                1,
                2,
                2,
                1,
                1
            });
            // 'c' is code 99, the highest value two decimal digits can give, so it is the last
            // pair-code entry. No packed pair can produce a key above it.
            symbols['c'] = new BarcodeSymbol('c', 99, new byte[]
            {
                1,
                1,
                2,
                2,
                1,
                1,
                2,
                2,
                1,
                1
            });

            // The start entry is keyed by the start char assigned above. Unlike the pair entries,
            // its second argument is 0 rather than the key's code. Its pattern array has four
            // entries instead of ten.
            symbols['\xfe'] = new BarcodeSymbol('\xfe', 0, new byte[] { 1, 1, 1, 1 });
            // The stop entry also uses 0 as its second argument and has a three-entry pattern. Its
            // key matches the stop char set at the start of Initialize.
            symbols['\xff'] = new BarcodeSymbol('\xff', 0, new byte[] { 2, 1, 1 });
        }

        /// <summary>
        /// Gets the barcode unprocessed symbols string (composed from start symbol, barcode data and stop symbol).
        /// </summary>
        /// <returns>Composed barcode symbol string (start symbol + barcode data symbols + stop symbol).</returns>
        protected override string GetBarcodeSymbols()
        {
            // The start char is left out when it is the null char or when showStartStopCharacters
            // is false. With the values set in Initialize, the flag is what decides it.
            string startSymbolString = (this.startSymbol == '\0' || !this.showStartStopCharacters) ? String.Empty : new String(this.startSymbol, 1);
            // The stop char follows the same rule as the start char, so the two are shown or
            // hidden together whenever their values are non-null.
            string stopSymbolString = (this.stopSymbol == '\0' || !this.showStartStopCharacters) ? String.Empty : new String(this.stopSymbol, 1);

            // The checksum chars come from the base type and may be null. The check below handles
            // that case.
            char[] checksumChars = GetCheckSumSymbols();
            // Stays empty when there is no checksum array or when it has no entries, so only the
            // data is packed.
            string checksumString = "";

            // Skipping a null array here avoids touching Length on null.
            if (checksumChars != null)
            {
                // The loop keeps checksum chars in array order. The order matters because they
                // become the final digits before the data is packed into pairs.
                for (int i = 0; i < checksumChars.Length; i++)
                {
                    // Concatenating a string and a char appends the char's text. Two checksum
                    // chars '4' and '7' therefore give "47".
                    checksumString = checksumString + checksumChars[i];
                }
            }

            string symbols = startSymbolString + this.GetDataToEncode(this.data + checksumString) + stopSymbolString;
            // The result is start key, packed pair keys, stop key, each one a key of the symbols
            // table.
            return symbols;
        }

        /// <summary>
        /// Gets the processed (encoded) barcode data to encode.
        /// </summary>
        /// <param name="originalData">Original barcode data to encode.</param>
        /// <returns>Encoded barcode data to encode.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // The builder collects one char per digit pair, so its final length is half the padded
            // input length.
            StringBuilder sb = new StringBuilder();
            // Padding replaces only this local reference; the caller's string and this.data keep
            // their original values.
            string data = originalData;

            // An odd count of digits cannot be split into pairs. An empty string has length 0, is
            // even, and produces an empty result.
            if (data.Length % 2 == 1)
            {
                // A leading zero keeps the numeric value unchanged while making the count even.
                // "5" becomes "05", which packs to code 5, and "123" becomes "0123", which packs
                // to codes 1 and 23.
                data = "0" + data;
            }

            // Stepping by two over an even-length string means Substring(i, 2) always has two
            // chars left and never reads past the end.
            for (int i = 0; i < data.Length; i += 2)
            {
                string intString = data.Substring(i, 2);
                // Each digit pair becomes one char whose code is the pair's numeric value, so "07"
                // becomes '\a' (code 7) and "42" becomes '*' (code 42). That char is the key used
                // to look up the pattern in symbols, which is why the table is keyed by codes
                // 0 to 99 rather than by printable digits. int.Parse throws FormatException if a
                // pair contains a non-digit character.
                char c = (char)int.Parse(intString);
                // Chars are appended in input order, so the leftmost digit pair becomes the first
                // key after the start char.
                sb.Append(c);
            }

            // For six input digits such as "123456", this yields three chars with codes 12, 34 and
            // 56 ('\f', '"' and '8').
            string encoded = sb.ToString();
            // The string is returned without checking that each char exists in symbols. The pair
            // range 0 to 99 is what keeps every char within the table's pair-code keys.
            return encoded;
        }
    }
}
