/*
 * Encodes numeric data as Code 128 set C. Initialize fills the symbol table that maps characters
 * to checksum values and width patterns. GetDataToEncode turns each pair of digits into one
 * character whose code equals the pair's value, and GetCheckSumSymbols computes a weighted
 * modulo-103 check symbol from the same pairs. Both methods pad an odd digit count with a leading
 * zero in the same way, so their pairs stay aligned only while those two padding steps match, and
 * both carry an FNC1 character through as a single symbol.
 */
using System.Text;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents the PdfCode128CBarcode class.
  /// </summary>
  public class PdfCode128CBarcode : PdfCode128Barcode
  {
    /// <summary>
    /// Same character as the table key given checksum value 101 in Initialize.
    /// </summary>
    internal const char timerPosition = '\x00fa';
    /// <summary>
    /// Same character as the table key given checksum value 100 in Initialize.
    /// </summary>
    internal const char pathInitialized = '\x00fb';

    /// <summary>
    /// Initializes new instance of PdfCode128CBarcode class.
    /// </summary>
    public PdfCode128CBarcode() : base()
    {
    }

    /// <summary>
    /// Initializes new instance of PdfCode128CBarcode class.
    /// </summary>
    /// <param name="data">Barcode data.</param>
    public PdfCode128CBarcode(string data) : base(data)
    {
    }

    /// <summary>
    /// Fills the start symbol and the symbol table read by GetCheckSumSymbols; each entry pairs a
    /// key character with its checksum value and a width pattern.
    /// </summary>
    protected override void Initialize()
    {
      // Runs before the assignments below, so startSymbol, allowedSymbols and any table entries
      // set here replace the base class values rather than being overwritten by them.
      base.Initialize();

      // The entry for this character carries value 105, which seeds the checksum sum before any
      // data pairs are weighted.
      startSymbol = '\x00fe'; // START C

      // Only digits and FNC1 are accepted as input; other table keys come from digit pairs
      // converted by GetDataToEncode or are returned as the check symbol.
      allowedSymbols = "0123456789\x00f0"; // 0-9 and FNC1.

      // For every key from '\x00' through 'c' the character code equals its checksum value (for
      // example '-' is 45 and 'c' is 99), so casting a two-digit pair to char, as GetDataToEncode
      // and GetCheckSumSymbols do, lands on the entry for that pair.
      symbols['\x00'] = new BarcodeSymbol('\x00', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
      symbols['\x0001'] = new BarcodeSymbol('\x0001', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
      symbols['\x0002'] = new BarcodeSymbol('\x0002', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
      symbols['\x0003'] = new BarcodeSymbol('\x0003', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
      symbols['\x0004'] = new BarcodeSymbol('\x0004', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
      symbols['\x0005'] = new BarcodeSymbol('\x0005', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
      symbols['\x0006'] = new BarcodeSymbol('\x0006', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
      symbols['\x0007'] = new BarcodeSymbol('\x0007', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
      symbols['\x0008'] = new BarcodeSymbol('\x0008', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
      symbols['\x0009'] = new BarcodeSymbol('\x0009', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
      symbols['\x000a'] = new BarcodeSymbol('\x000a', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
      symbols['\x000b'] = new BarcodeSymbol('\x000b', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
      symbols['\x000c'] = new BarcodeSymbol('\x000c', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
      symbols['\x000d'] = new BarcodeSymbol('\x000d', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
      symbols['\x000e'] = new BarcodeSymbol('\x000e', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
      symbols['\x000f'] = new BarcodeSymbol('\x000f', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
      symbols['\x0010'] = new BarcodeSymbol('\x0010', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
      symbols['\x0011'] = new BarcodeSymbol('\x0011', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
      symbols['\x0012'] = new BarcodeSymbol('\x0012', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
      symbols['\x0013'] = new BarcodeSymbol('\x0013', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
      symbols['\x0014'] = new BarcodeSymbol('\x0014', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
      symbols['\x0015'] = new BarcodeSymbol('\x0015', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
      symbols['\x0016'] = new BarcodeSymbol('\x0016', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
      symbols['\x0017'] = new BarcodeSymbol('\x0017', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
      symbols['\x0018'] = new BarcodeSymbol('\x0018', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
      symbols['\x0019'] = new BarcodeSymbol('\x0019', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
      symbols['\x001a'] = new BarcodeSymbol('\x001a', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
      symbols['\x001b'] = new BarcodeSymbol('\x001b', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
      symbols['\x001c'] = new BarcodeSymbol('\x001c', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
      symbols['\x001d'] = new BarcodeSymbol('\x001d', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
      symbols['\x001e'] = new BarcodeSymbol('\x001e', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
      symbols['\x001f'] = new BarcodeSymbol('\x001f', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
      symbols[' '] = new BarcodeSymbol(' ', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
      symbols['!'] = new BarcodeSymbol('!', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
      symbols['"'] = new BarcodeSymbol('"', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
      symbols['#'] = new BarcodeSymbol('#', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
      symbols['$'] = new BarcodeSymbol('$', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
      symbols['%'] = new BarcodeSymbol('%', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
      symbols['&'] = new BarcodeSymbol('&', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
      symbols['\''] = new BarcodeSymbol('\'', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
      symbols['('] = new BarcodeSymbol('(', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
      symbols[')'] = new BarcodeSymbol(')', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
      symbols['*'] = new BarcodeSymbol('*', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
      symbols['+'] = new BarcodeSymbol('+', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
      symbols[','] = new BarcodeSymbol(',', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
      symbols['-'] = new BarcodeSymbol('-', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
      symbols['.'] = new BarcodeSymbol('.', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
      symbols['/'] = new BarcodeSymbol('/', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
      symbols['0'] = new BarcodeSymbol('0', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
      symbols['1'] = new BarcodeSymbol('1', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
      symbols['2'] = new BarcodeSymbol('2', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
      symbols['3'] = new BarcodeSymbol('3', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
      symbols['4'] = new BarcodeSymbol('4', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
      symbols['5'] = new BarcodeSymbol('5', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
      symbols['6'] = new BarcodeSymbol('6', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
      symbols['7'] = new BarcodeSymbol('7', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
      symbols['8'] = new BarcodeSymbol('8', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
      symbols['9'] = new BarcodeSymbol('9', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
      symbols[':'] = new BarcodeSymbol(':', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
      symbols[';'] = new BarcodeSymbol(';', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
      symbols['<'] = new BarcodeSymbol('<', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
      symbols['='] = new BarcodeSymbol('=', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
      symbols['>'] = new BarcodeSymbol('>', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
      symbols['?'] = new BarcodeSymbol('?', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
      symbols['@'] = new BarcodeSymbol('@', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
      symbols['A'] = new BarcodeSymbol('A', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
      symbols['B'] = new BarcodeSymbol('B', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
      symbols['C'] = new BarcodeSymbol('C', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
      symbols['D'] = new BarcodeSymbol('D', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
      symbols['E'] = new BarcodeSymbol('E', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
      symbols['F'] = new BarcodeSymbol('F', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
      symbols['G'] = new BarcodeSymbol('G', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
      symbols['H'] = new BarcodeSymbol('H', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
      symbols['I'] = new BarcodeSymbol('I', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
      symbols['J'] = new BarcodeSymbol('J', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
      symbols['K'] = new BarcodeSymbol('K', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
      symbols['L'] = new BarcodeSymbol('L', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
      symbols['M'] = new BarcodeSymbol('M', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
      symbols['N'] = new BarcodeSymbol('N', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
      symbols['O'] = new BarcodeSymbol('O', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
      symbols['P'] = new BarcodeSymbol('P', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
      symbols['Q'] = new BarcodeSymbol('Q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
      symbols['R'] = new BarcodeSymbol('R', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
      symbols['S'] = new BarcodeSymbol('S', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
      symbols['T'] = new BarcodeSymbol('T', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
      symbols['U'] = new BarcodeSymbol('U', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
      symbols['V'] = new BarcodeSymbol('V', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
      symbols['W'] = new BarcodeSymbol('W', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
      symbols['X'] = new BarcodeSymbol('X', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
      symbols['Y'] = new BarcodeSymbol('Y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
      symbols['Z'] = new BarcodeSymbol('Z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
      symbols['['] = new BarcodeSymbol('[', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
      symbols['\\'] = new BarcodeSymbol('\\', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
      symbols[']'] = new BarcodeSymbol(']', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
      symbols['^'] = new BarcodeSymbol('^', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
      symbols['_'] = new BarcodeSymbol('_', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
      symbols['`'] = new BarcodeSymbol('`', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
      symbols['a'] = new BarcodeSymbol('a', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
      symbols['b'] = new BarcodeSymbol('b', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
      symbols['c'] = new BarcodeSymbol('c', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
      // FNC1 is keyed by a character outside the 0–99 range and carries value 102, so it cannot
      // collide with any digit pair.
      symbols['\x00f0'] = new BarcodeSymbol('\x00f0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
      symbols['\x00fa'] = new BarcodeSymbol('\x00fa', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
      symbols['\x00fb'] = new BarcodeSymbol('\x00fb', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
      symbols['\x00fe'] = new BarcodeSymbol('\x00fe', 105, new byte[] { 2, 1, 1, 2, 3, 2 });
      // The only entry with seven widths and a negative checksum value; the pair conversion never
      // produces it, since its results stop at 99.
      symbols['\x00ff'] = new BarcodeSymbol('\x00ff', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
    }

    /// <summary>
    /// Returns a one-element array holding the check character, or null when enableCheckSum is off.
    /// The sum starts at the start symbol's value, adds each symbol's value times its 1-based
    /// position, and is then reduced modulo 103. For "123": padded to "0123", pairs 01 and 23 give
    /// 105 + 1×1 + 23×2 = 152, and 152 % 103 = 49, which GetSymbolByValue turns back into a
    /// character.
    /// </summary>
    protected internal override char[] GetCheckSumSymbols()
    {
      if (enableCheckSum)
      {
        BarcodeSymbol em = symbols[startSymbol];
        int res = em.CheckSumValue;

        // Read through the virtual GetDataForChecksum, so a derived type can supply different text
        // for the sum; the padding below is then applied to that text.
        string data = GetDataForChecksum();

        // Pads an odd count of digits with a zero before the first digit (after any leading FNC1)
        // so the pairs match the ones GetDataToEncode produces; without it the weights would fall
        // on different pairs.
        if (data.Replace("\x00f0", "").Length % 2 == 1)
          data = data.Insert(data.Length - data.TrimStart('\x00f0').Length, "0");

        // The zero is inserted at the count of leading FNC1 characters (full length minus the
        // length after trimming them), so "\xf0123" becomes "\xf00123". Positions start at 1, and
        // the start value above was added unweighted.
        int position = 1;
        for (int i = 0; i < data.Length; i += 2)
        {
          // Takes two digits at a time; the FNC1 marker takes a single position of its own.
          if (data[i] == '\x00f0')
          {
            em = symbols['\x00f0'];
            // Stepping back one makes the loop's i += 2 resume at the character right after FNC1,
            // which then begins the next pair; FNC1 itself still takes the current position as its
            // weight.
            i--;
          }
          else
          {
            string str = data.Substring(i, 2);
            // Two digits parse to a number from 0 to 99, so "07" gives 7 and selects the entry
            // keyed '\x07'.
            int val = int.Parse(str);

            em = symbols[(char)val];
          }

          // A null lookup adds nothing, but the position still advances, so later pairs keep their
          // weights.
          if (em != null)
            res += em.CheckSumValue * position;
          position++;
        }

        // The remainder falls in 0–102, the range covered by the data, FNC1 and other entries in
        // the table.
        res %= 103;

        char symbol = GetSymbolByValue(res);

        return new char[] { symbol };
      }

      return null;
    }

    /// <summary>
    /// Returns the stored data unchanged. GetCheckSumSymbols pads and pairs this text itself, so an
    /// override should return raw digits and FNC1 characters in the same form as the encoded input.
    /// </summary>
    protected internal virtual string GetDataForChecksum()
    {
      return data;
    }

    /// <summary>
    /// Converts raw digits into set C characters: each pair becomes the char whose code is the
    /// pair's value, and FNC1 is copied as one character. For "12345" the padded "012345" yields
    /// codes 1, 23 and 45, that is '\x01', '\x17' and '-'.
    /// </summary>
    protected override string GetDataToEncode(string originalData)
    {
      StringBuilder stringBuilder = new StringBuilder();

      // The odd-length test below counts only digits (FNC1 removed), matching the checksum, and
      // the zero goes after any leading FNC1 characters, so "\xf0123" becomes "\xf00123".
      string data = originalData;

      // A zero is added before the first digit (after any leading FNC1), never a trailing one, so
      // the numeric value is preserved and the pairs stay aligned with the checksum.
      if (originalData.Replace("\x00f0", "").Length % 2 == 1)
        data = data.Insert(data.Length - data.TrimStart('\x00f0').Length, "0");

      for (int i = 0; i < data.Length; i += 2)
      {
        if (data[i] == '\x00f0')
        {
          stringBuilder.Append('\x00f0');
          // i-- followed by the loop's i += 2 moves on by one character, so the digit after FNC1
          // starts a new pair.
          i--;
          continue;
        }

        string digits = data.Substring(i, 2);
        // A digit pair parses to 0–99, the range whose table keys have codes equal to their
        // values.
        char character = (char)int.Parse(digits);

        stringBuilder.Append(character);
      }

      return stringBuilder.ToString();
    }
  }
}
