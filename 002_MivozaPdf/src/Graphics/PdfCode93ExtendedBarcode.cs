/*
 * Code 93 Extended support: extends the Code 93 barcode so it accepts every character from 0 to
 * 127, not a smaller set. Initialize runs the base setup, widens allowedSymbols, and builds a
 * lookup table from each input character to one or two replacement characters. GetDataToEncode
 * later uses that table to expand the user's text before it is encoded. Digits, uppercase letters
 * and space pass through unchanged. Every other character becomes a prefix character ('û', 'ü',
 * 'ý' or 'þ') followed by an uppercase letter.
 */
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the code 93 extended barcode.
    /// </summary>
    public class PdfCode93ExtendedBarcode : PdfCode93Barcode
    {
        #region Properties

        /// <summary>
        /// Lookup table from each character 0 to 127 to its replacement sequence. It is filled in
        /// Initialize and read only by GetDataToEncode, so Initialize must have run before any data
        /// is expanded.
        /// </summary>
        private Dictionary<char, char[]> userDataAvailable;

        #endregion

        #region .Ctors

        /// <summary>
        /// Represents the Code 93 Extended barcode.
        /// </summary>
        public PdfCode93ExtendedBarcode() { }

        /// <summary>
        /// Represents the Code 93 Extended barcode and set data to encode with barcode.
        /// </summary>
        /// <param name="data">data to encode</param>
        public PdfCode93ExtendedBarcode(string data) : base(data) { }

        #endregion

        #region Methods

        /// <summary>
        /// Sets up the wider character set and the expansion table. Each table value holds one
        /// character or a prefix plus a letter, so the expanded data can be up to twice as long as
        /// the input.
        /// </summary>
        protected override void Initialize()
        {
            // The base setup runs first so that the assignment below replaces the base value of
            // allowedSymbols, rather than being replaced by it.
            base.Initialize();

            allowedSymbols =
              '\u0000' +
              "\u0001\u0002\u0003\u0004\u0005\u0006\u0007\b\t\n" +
              "\u000B\u000C\r\u000E\u000F\u0010\u0011\u0012\u0013\u0014" +
              "\u0015\u0016\u0017\u0018\u0019\u001A\u001B\u001C\u001D\u001E\u001F" +
              @" !""#$%&'()*+,-./" +
              "0123456789:;<=>?@" +
              "ABCDEFGHIJKLMNO" +
              "PQRSTUVWXYZ" +
              "[\\]^_`abcdefg" +
              "hijklmnopqrstuvwxyz{|}~\u007F";

            // Every key from 0 to 127 is filled below, matching the allowedSymbols list above, so
            // any character that passes that list has an entry.
            userDataAvailable = new Dictionary<char, char[]>();
            // NUL takes the 'ü' prefix even though its neighbours 1 to 26 take 'û'. The letter
            // after 'û' follows the code number, so 1 gives 'A' and 26 gives 'Z'.
            userDataAvailable[(char)0] = new[] { 'ü', 'U' }; // NUL
            userDataAvailable[(char)1] = new[] { 'û', 'A' }; // SOH
            userDataAvailable[(char)2] = new[] { 'û', 'B' }; // STX
            userDataAvailable[(char)3] = new[] { 'û', 'C' }; // ETX
            userDataAvailable[(char)4] = new[] { 'û', 'D' }; // EOT
            userDataAvailable[(char)5] = new[] { 'û', 'E' }; // ENQ
            userDataAvailable[(char)6] = new[] { 'û', 'F' }; // ACK
            userDataAvailable[(char)7] = new[] { 'û', 'G' }; // BEL
            userDataAvailable[(char)8] = new[] { 'û', 'H' }; // BS
            userDataAvailable[(char)9] = new[] { 'û', 'I' }; // HT
            userDataAvailable[(char)10] = new[] { 'û', 'J' }; // LF
            userDataAvailable[(char)11] = new[] { 'û', 'K' }; // VT
            userDataAvailable[(char)12] = new[] { 'û', 'L' }; // FF
            userDataAvailable[(char)13] = new[] { 'û', 'M' }; // CR
            userDataAvailable[(char)14] = new[] { 'û', 'N' }; // SO
            userDataAvailable[(char)15] = new[] { 'û', 'O' }; // SI
            userDataAvailable[(char)16] = new[] { 'û', 'P' }; // DLE
            userDataAvailable[(char)17] = new[] { 'û', 'Q' }; // DC1
            userDataAvailable[(char)18] = new[] { 'û', 'R' }; // DC2
            userDataAvailable[(char)19] = new[] { 'û', 'S' }; // DC3
            userDataAvailable[(char)20] = new[] { 'û', 'T' }; // DC4
            userDataAvailable[(char)21] = new[] { 'û', 'U' }; // NAK
            userDataAvailable[(char)22] = new[] { 'û', 'V' }; // SYN
            userDataAvailable[(char)23] = new[] { 'û', 'W' }; // ETB
            userDataAvailable[(char)24] = new[] { 'û', 'X' }; // CAN
            userDataAvailable[(char)25] = new[] { 'û', 'Y' }; // EM
            userDataAvailable[(char)26] = new[] { 'û', 'Z' }; // SUB
            // Codes 27 to 31 continue with the 'ü' prefix, starting again from 'A'.
            userDataAvailable[(char)27] = new[] { 'ü', 'A' }; // ESC
            userDataAvailable[(char)28] = new[] { 'ü', 'B' }; // FS
            userDataAvailable[(char)29] = new[] { 'ü', 'C' }; // GS
            userDataAvailable[(char)30] = new[] { 'ü', 'D' }; // RS
            userDataAvailable[(char)31] = new[] { 'ü', 'E' }; // US
            // Space is the only punctuation character that maps to itself as a single character.
            userDataAvailable[(char)32] = new[] { ' ' }; // SPACE
            // Codes 33 to 47 use the 'ý' prefix with 'A' to 'O' in order, so '%' (37) gives
            // 'ý','E'.
            userDataAvailable[(char)33] = new[] { 'ý', 'A' }; // !
            userDataAvailable[(char)34] = new[] { 'ý', 'B' }; // "
            userDataAvailable[(char)35] = new[] { 'ý', 'C' }; // #
            userDataAvailable[(char)36] = new[] { 'ý', 'D' }; // $
            userDataAvailable[(char)37] = new[] { 'ý', 'E' }; // %
            userDataAvailable[(char)38] = new[] { 'ý', 'F' }; // &
            userDataAvailable[(char)39] = new[] { 'ý', 'G' }; // '
            userDataAvailable[(char)40] = new[] { 'ý', 'H' }; // (
            userDataAvailable[(char)41] = new[] { 'ý', 'I' }; // )
            userDataAvailable[(char)42] = new[] { 'ý', 'J' }; // *
            userDataAvailable[(char)43] = new[] { 'ý', 'K' }; // +
            userDataAvailable[(char)44] = new[] { 'ý', 'L' }; // ,
            userDataAvailable[(char)45] = new[] { 'ý', 'M' }; // -
            userDataAvailable[(char)46] = new[] { 'ý', 'N' }; // .
            userDataAvailable[(char)47] = new[] { 'ý', 'O' }; // /
            // Digits are stored as themselves, so a digit adds exactly one character to the
            // output.
            userDataAvailable[(char)48] = new[] { '0' }; // 0
            userDataAvailable[(char)49] = new[] { '1' }; // 1
            userDataAvailable[(char)50] = new[] { '2' }; // 2
            userDataAvailable[(char)51] = new[] { '3' }; // 3
            userDataAvailable[(char)52] = new[] { '4' }; // 4
            userDataAvailable[(char)53] = new[] { '5' }; // 5
            userDataAvailable[(char)54] = new[] { '6' }; // 6
            userDataAvailable[(char)55] = new[] { '7' }; // 7
            userDataAvailable[(char)56] = new[] { '8' }; // 8
            userDataAvailable[(char)57] = new[] { '9' }; // 9
            // Colon breaks the 'ý' run and takes 'Z'. The characters that follow switch to the 'ü'
            // prefix.
            userDataAvailable[(char)58] = new[] { 'ý', 'Z' }; // :
            userDataAvailable[(char)59] = new[] { 'ü', 'F' }; // ;
            userDataAvailable[(char)60] = new[] { 'ü', 'G' }; // <
            userDataAvailable[(char)61] = new[] { 'ü', 'H' }; // =
            userDataAvailable[(char)62] = new[] { 'ü', 'I' }; // >
            userDataAvailable[(char)63] = new[] { 'ü', 'J' }; // ?
            userDataAvailable[(char)64] = new[] { 'ü', 'V' }; // @
            // Uppercase letters map to themselves, one character each.
            userDataAvailable[(char)65] = new[] { 'A' };
            userDataAvailable[(char)66] = new[] { 'B' };
            userDataAvailable[(char)67] = new[] { 'C' };
            userDataAvailable[(char)68] = new[] { 'D' };
            userDataAvailable[(char)69] = new[] { 'E' };
            userDataAvailable[(char)70] = new[] { 'F' };
            userDataAvailable[(char)71] = new[] { 'G' };
            userDataAvailable[(char)72] = new[] { 'H' };
            userDataAvailable[(char)73] = new[] { 'I' };
            userDataAvailable[(char)74] = new[] { 'J' };
            userDataAvailable[(char)75] = new[] { 'K' };
            userDataAvailable[(char)76] = new[] { 'L' };
            userDataAvailable[(char)77] = new[] { 'M' };
            userDataAvailable[(char)78] = new[] { 'N' };
            userDataAvailable[(char)79] = new[] { 'O' };
            userDataAvailable[(char)80] = new[] { 'P' };
            userDataAvailable[(char)81] = new[] { 'Q' };
            userDataAvailable[(char)82] = new[] { 'R' };
            userDataAvailable[(char)83] = new[] { 'S' };
            userDataAvailable[(char)84] = new[] { 'T' };
            userDataAvailable[(char)85] = new[] { 'U' };
            userDataAvailable[(char)86] = new[] { 'V' };
            userDataAvailable[(char)87] = new[] { 'W' };
            userDataAvailable[(char)88] = new[] { 'X' };
            userDataAvailable[(char)89] = new[] { 'Y' };
            userDataAvailable[(char)90] = new[] { 'Z' };
            userDataAvailable[(char)91] = new[] { 'ü', 'K' }; // [
            userDataAvailable[(char)92] = new[] { 'ü', 'L' }; // \
            userDataAvailable[(char)93] = new[] { 'ü', 'M' }; // ]
            userDataAvailable[(char)94] = new[] { 'ü', 'N' }; // ^
            userDataAvailable[(char)95] = new[] { 'ü', 'O' }; // _
            userDataAvailable[(char)96] = new[] { 'ü', 'W' }; // `
            // Each lowercase letter becomes 'þ' followed by its uppercase form, so 'a' becomes
            // 'þ','A'.
            userDataAvailable[(char)97] = new[] { 'þ', 'A' }; // a
            userDataAvailable[(char)98] = new[] { 'þ', 'B' }; // b
            userDataAvailable[(char)99] = new[] { 'þ', 'C' }; // c
            userDataAvailable[(char)100] = new[] { 'þ', 'D' }; // d
            userDataAvailable[(char)101] = new[] { 'þ', 'E' }; // e
            userDataAvailable[(char)102] = new[] { 'þ', 'F' }; // f
            userDataAvailable[(char)103] = new[] { 'þ', 'G' }; // g
            userDataAvailable[(char)104] = new[] { 'þ', 'H' }; // h
            userDataAvailable[(char)105] = new[] { 'þ', 'I' }; // i
            userDataAvailable[(char)106] = new[] { 'þ', 'J' }; // j
            userDataAvailable[(char)107] = new[] { 'þ', 'K' }; // k
            userDataAvailable[(char)108] = new[] { 'þ', 'L' }; // l
            userDataAvailable[(char)109] = new[] { 'þ', 'M' }; // m
            userDataAvailable[(char)110] = new[] { 'þ', 'N' }; // n
            userDataAvailable[(char)111] = new[] { 'þ', 'O' }; // o
            userDataAvailable[(char)112] = new[] { 'þ', 'P' }; // p
            userDataAvailable[(char)113] = new[] { 'þ', 'Q' }; // q
            userDataAvailable[(char)114] = new[] { 'þ', 'R' }; // r
            userDataAvailable[(char)115] = new[] { 'þ', 'S' }; // s
            userDataAvailable[(char)116] = new[] { 'þ', 'T' }; // t
            userDataAvailable[(char)117] = new[] { 'þ', 'U' }; // u
            userDataAvailable[(char)118] = new[] { 'þ', 'V' }; // v
            userDataAvailable[(char)119] = new[] { 'þ', 'W' }; // w
            userDataAvailable[(char)120] = new[] { 'þ', 'X' }; // x
            userDataAvailable[(char)121] = new[] { 'þ', 'Y' }; // y
            userDataAvailable[(char)122] = new[] { 'þ', 'Z' }; // z
            userDataAvailable[(char)123] = new[] { 'ü', 'P' }; // {
            userDataAvailable[(char)124] = new[] { 'ü', 'Q' }; // |
            userDataAvailable[(char)125] = new[] { 'ü', 'R' }; // }
            userDataAvailable[(char)126] = new[] { 'ü', 'S' }; // ~
            // DEL (127) closes the table with 'ü','T', completing the 128 entries.
            userDataAvailable[(char)127] = new[] { 'ü', 'T' };
        }

        /// <summary>
        /// Builds the string to encode by replacing each input character with its table entry, in
        /// input order. For example "a1" gives 'þ','A','1' and "A%" gives 'A','ý','E'. Empty input
        /// gives an empty string.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder stringBuilder = new StringBuilder();

            // Walks the input once from left to right, so replacement sequences appear in the same
            // order as the characters they stand for.
            for (int i = 0; i < originalData.Length; i++)
            {
                // The Dictionary indexer throws KeyNotFoundException for a character outside 0 to
                // 127, because only those keys are added in Initialize.
                char[] readyData = userDataAvailable[originalData[i]];

                if (readyData != null)
                {
                    // Appends the one or two characters of the entry, keeping the prefix before
                    // its letter.
                    for (int j = 0; j < readyData.Length; j++)
                    {
                        stringBuilder.Append(readyData[j]);
                    }
                }
            }

            // The expanded text is returned for encoding; the original data itself is not changed.
            return stringBuilder.ToString();
        }

        #endregion
    }
}
