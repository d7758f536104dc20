/*
 * Turns 7-bit ASCII text into a string made only of base Code 39 symbols by replacing each input
 * character with one or two symbols from a fixed table. Initialize first runs the inherited setup,
 * then widens the allowed symbol set to codes 0 through 127 and builds the lookup table.
 * GetDataToEncode walks the input and joins each character's table entry. The table is shared
 * state between the two methods, so Initialize must have run before any data is converted; for
 * example, "a1?" becomes "+A1%J".
 */
using System.Collections.Generic;
using System.Text;


namespace Mivoza.Pdf.Graphics
{
    /// <summary>
	/// The Code 39 Extended Barcode allows encoding all 128 characters of the ASCII character set.
	/// </summary>
	public class PdfCode39ExtendedBarcode : PdfCode39Barcode
    {

        /// <summary>
        /// Maps each character code from 0 to 127 to the one or two Code 39 symbols that stand for
        /// it; it is filled only by Initialize and read by GetDataToEncode.
        /// </summary>
        private Dictionary<char, char[]> userDataAvailable;


        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCode39ExtendedBarcode" /> class.
        /// </summary>
        public PdfCode39ExtendedBarcode() : base()
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCode39ExtendedBarcode" /> class.
        /// </summary>
        /// <param name="data">The encoded data value.</param>
        public PdfCode39ExtendedBarcode(string data) : base(data)
        {
        }


        /// <summary>
        /// Initialize barcode.
        /// </summary>
        protected override void Initialize()
        {
            // The inherited setup runs first, so the values assigned below are the last ones this
            // method writes and take effect over anything the base setup stored in allowedSymbols.
            base.Initialize();
            // Lists every character from code 0 to code 127 in order, control characters included,
            // so the full 7-bit ASCII range counts as allowed input for this barcode.
            allowedSymbols = "\0\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008\t\n\u000B\u000C\r\u000E\u000F\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001A\u001B\u001C\u001D\u001E\u001F !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007F";
            // A new dictionary is created on each call, so running Initialize again rebuilds the
            // table from scratch instead of adding to the old one.
            userDataAvailable = new Dictionary<char, char[]>();
            // Keys are decimal character codes, and the leading zeros are only padding because C#
            // integer literals have no octal form, so (char)010 is code 10, line feed. Code 0 is
            // written as the two symbols %U.
            userDataAvailable[(char)000] = new char[2] { '%', 'U' };
            // Codes 1 to 26 use a dollar sign followed by the letters A to Z in order, so code 13,
            // carriage return, becomes $M.
            userDataAvailable[(char)001] = new char[2] { '$', 'A' };
            userDataAvailable[(char)002] = new char[2] { '$', 'B' };
            userDataAvailable[(char)003] = new char[2] { '$', 'C' };
            userDataAvailable[(char)004] = new char[2] { '$', 'D' };
            userDataAvailable[(char)005] = new char[2] { '$', 'E' };
            userDataAvailable[(char)006] = new char[2] { '$', 'F' };
            userDataAvailable[(char)007] = new char[2] { '$', 'G' };
            userDataAvailable[(char)008] = new char[2] { '$', 'H' };
            userDataAvailable[(char)009] = new char[2] { '$', 'I' };
            userDataAvailable[(char)010] = new char[2] { '$', 'J' };
            userDataAvailable[(char)011] = new char[2] { '$', 'K' };
            userDataAvailable[(char)012] = new char[2] { '$', 'L' };
            userDataAvailable[(char)013] = new char[2] { '$', 'M' };
            userDataAvailable[(char)014] = new char[2] { '$', 'N' };
            userDataAvailable[(char)015] = new char[2] { '$', 'O' };
            userDataAvailable[(char)016] = new char[2] { '$', 'P' };
            userDataAvailable[(char)017] = new char[2] { '$', 'Q' };
            userDataAvailable[(char)018] = new char[2] { '$', 'R' };
            userDataAvailable[(char)019] = new char[2] { '$', 'S' };
            userDataAvailable[(char)020] = new char[2] { '$', 'T' };
            userDataAvailable[(char)021] = new char[2] { '$', 'U' };
            userDataAvailable[(char)022] = new char[2] { '$', 'V' };
            userDataAvailable[(char)023] = new char[2] { '$', 'W' };
            userDataAvailable[(char)024] = new char[2] { '$', 'X' };
            userDataAvailable[(char)025] = new char[2] { '$', 'Y' };
            userDataAvailable[(char)026] = new char[2] { '$', 'Z' };
            // Codes 27 to 31 continue with a percent sign and the letters A to E.
            userDataAvailable[(char)027] = new char[2] { '%', 'A' };
            userDataAvailable[(char)028] = new char[2] { '%', 'B' };
            userDataAvailable[(char)029] = new char[2] { '%', 'C' };
            userDataAvailable[(char)030] = new char[2] { '%', 'D' };
            userDataAvailable[(char)031] = new char[2] { '%', 'E' };
            // Space is copied through unchanged as a single symbol.
            userDataAvailable[(char)032] = new char[1] { ' ' };
            // Punctuation from code 33 to 47 uses a slash followed by A to O, so '-' (45) becomes
            // /M and '.' (46) becomes /N, each taking two symbols.
            userDataAvailable[(char)033] = new char[2] { '/', 'A' };
            userDataAvailable[(char)034] = new char[2] { '/', 'B' };
            userDataAvailable[(char)035] = new char[2] { '/', 'C' };
            userDataAvailable[(char)036] = new char[2] { '/', 'D' };
            userDataAvailable[(char)037] = new char[2] { '/', 'E' };
            userDataAvailable[(char)038] = new char[2] { '/', 'F' };
            userDataAvailable[(char)039] = new char[2] { '/', 'G' };
            userDataAvailable[(char)040] = new char[2] { '/', 'H' };
            userDataAvailable[(char)041] = new char[2] { '/', 'I' };
            userDataAvailable[(char)042] = new char[2] { '/', 'J' };
            userDataAvailable[(char)043] = new char[2] { '/', 'K' };
            userDataAvailable[(char)044] = new char[2] { '/', 'L' };
            userDataAvailable[(char)045] = new char[2] { '/', 'M' };
            userDataAvailable[(char)046] = new char[2] { '/', 'N' };
            userDataAvailable[(char)047] = new char[2] { '/', 'O' };
            // Digits 0 to 9 map to themselves, one symbol each.
            userDataAvailable[(char)048] = new char[1] { '0' };
            userDataAvailable[(char)049] = new char[1] { '1' };
            userDataAvailable[(char)050] = new char[1] { '2' };
            userDataAvailable[(char)051] = new char[1] { '3' };
            userDataAvailable[(char)052] = new char[1] { '4' };
            userDataAvailable[(char)053] = new char[1] { '5' };
            userDataAvailable[(char)054] = new char[1] { '6' };
            userDataAvailable[(char)055] = new char[1] { '7' };
            userDataAvailable[(char)056] = new char[1] { '8' };
            userDataAvailable[(char)057] = new char[1] { '9' };
            // Colon (58) is /Z, and codes 59 to 63 then switch to %F through %J, so '?' becomes
            // %J.
            userDataAvailable[(char)058] = new char[2] { '/', 'Z' };
            userDataAvailable[(char)059] = new char[2] { '%', 'F' };
            userDataAvailable[(char)060] = new char[2] { '%', 'G' };
            userDataAvailable[(char)061] = new char[2] { '%', 'H' };
            userDataAvailable[(char)062] = new char[2] { '%', 'I' };
            userDataAvailable[(char)063] = new char[2] { '%', 'J' };
            // The at sign (64) becomes %V.
            userDataAvailable[(char)064] = new char[2] { '%', 'V' };
            // Uppercase letters A to Z map to themselves, one symbol each.
            userDataAvailable[(char)065] = new char[1] { 'A' };
            userDataAvailable[(char)066] = new char[1] { 'B' };
            userDataAvailable[(char)067] = new char[1] { 'C' };
            userDataAvailable[(char)068] = new char[1] { 'D' };
            userDataAvailable[(char)069] = new char[1] { 'E' };
            userDataAvailable[(char)070] = new char[1] { 'F' };
            userDataAvailable[(char)071] = new char[1] { 'G' };
            userDataAvailable[(char)072] = new char[1] { 'H' };
            userDataAvailable[(char)073] = new char[1] { 'I' };
            userDataAvailable[(char)074] = new char[1] { 'J' };
            userDataAvailable[(char)075] = new char[1] { 'K' };
            userDataAvailable[(char)076] = new char[1] { 'L' };
            userDataAvailable[(char)077] = new char[1] { 'M' };
            userDataAvailable[(char)078] = new char[1] { 'N' };
            userDataAvailable[(char)079] = new char[1] { 'O' };
            userDataAvailable[(char)080] = new char[1] { 'P' };
            userDataAvailable[(char)081] = new char[1] { 'Q' };
            userDataAvailable[(char)082] = new char[1] { 'R' };
            userDataAvailable[(char)083] = new char[1] { 'S' };
            userDataAvailable[(char)084] = new char[1] { 'T' };
            userDataAvailable[(char)085] = new char[1] { 'U' };
            userDataAvailable[(char)086] = new char[1] { 'V' };
            userDataAvailable[(char)087] = new char[1] { 'W' };
            userDataAvailable[(char)088] = new char[1] { 'X' };
            userDataAvailable[(char)089] = new char[1] { 'Y' };
            userDataAvailable[(char)090] = new char[1] { 'Z' };
            // Codes 91 to 95 use %K to %O, and the backtick (96) uses %W.
            userDataAvailable[(char)091] = new char[2] { '%', 'K' };
            userDataAvailable[(char)092] = new char[2] { '%', 'L' };
            userDataAvailable[(char)093] = new char[2] { '%', 'M' };
            userDataAvailable[(char)094] = new char[2] { '%', 'N' };
            userDataAvailable[(char)095] = new char[2] { '%', 'O' };
            userDataAvailable[(char)096] = new char[2] { '%', 'W' };
            // Lowercase letters share the uppercase symbols behind a plus sign, so 'a' (97) is +A
            // and 'z' (122) is +Z.
            userDataAvailable[(char)097] = new char[2] { '+', 'A' };
            userDataAvailable[(char)098] = new char[2] { '+', 'B' };
            userDataAvailable[(char)099] = new char[2] { '+', 'C' };
            userDataAvailable[(char)100] = new char[2] { '+', 'D' };
            userDataAvailable[(char)101] = new char[2] { '+', 'E' };
            userDataAvailable[(char)102] = new char[2] { '+', 'F' };
            userDataAvailable[(char)103] = new char[2] { '+', 'G' };
            userDataAvailable[(char)104] = new char[2] { '+', 'H' };
            userDataAvailable[(char)105] = new char[2] { '+', 'I' };
            userDataAvailable[(char)106] = new char[2] { '+', 'J' };
            userDataAvailable[(char)107] = new char[2] { '+', 'K' };
            userDataAvailable[(char)108] = new char[2] { '+', 'L' };
            userDataAvailable[(char)109] = new char[2] { '+', 'M' };
            userDataAvailable[(char)110] = new char[2] { '+', 'N' };
            userDataAvailable[(char)111] = new char[2] { '+', 'O' };
            userDataAvailable[(char)112] = new char[2] { '+', 'P' };
            userDataAvailable[(char)113] = new char[2] { '+', 'Q' };
            userDataAvailable[(char)114] = new char[2] { '+', 'R' };
            userDataAvailable[(char)115] = new char[2] { '+', 'S' };
            userDataAvailable[(char)116] = new char[2] { '+', 'T' };
            userDataAvailable[(char)117] = new char[2] { '+', 'U' };
            userDataAvailable[(char)118] = new char[2] { '+', 'V' };
            userDataAvailable[(char)119] = new char[2] { '+', 'W' };
            userDataAvailable[(char)120] = new char[2] { '+', 'X' };
            userDataAvailable[(char)121] = new char[2] { '+', 'Y' };
            userDataAvailable[(char)122] = new char[2] { '+', 'Z' };
            // Codes 123 to 127 close the table with %P through %T.
            userDataAvailable[(char)123] = new char[2] { '%', 'P' };
            userDataAvailable[(char)124] = new char[2] { '%', 'Q' };
            userDataAvailable[(char)125] = new char[2] { '%', 'R' };
            userDataAvailable[(char)126] = new char[2] { '%', 'S' };
            userDataAvailable[(char)127] = new char[2] { '%', 'T' };
        }


        /// <summary>
        /// Get the data to be encoded by bracode.
        /// </summary>
        /// <param name="originalData">The original data.</param>
        /// <returns>The data to be encoded.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // The output length is the input length plus one for every character whose entry has
            // two symbols; "abc" gives "+A+B+C", which is six symbols.
            StringBuilder sBuilder = new StringBuilder();
            // A null originalData throws at the Length read, and an empty string skips the loop
            // and returns an empty string.
            for (int i = 0; i < originalData.Length; i++)
            {
                // The dictionary indexer throws KeyNotFoundException for any character above code
                // 127, since only codes 0 to 127 have entries.
                char[] itemToAppend = userDataAvailable[originalData[i]];
                if (itemToAppend != null)
                {
                    // Appends the entry's symbols in order, so the prefix symbol always comes
                    // before its letter.
                    for (int j = 0; j < itemToAppend.Length; j++)
                    {
                        sBuilder.Append(itemToAppend[j]);
                    }
                }
            }

            return sBuilder.ToString();
        }
    }
}
