/*
 * Computes the CODE93 form of a one-dimensional barcode by filling the base class's symbol table
 * and settings, then deriving two check characters. Initialize sets the start and stop characters,
 * the allowed character set, checksum use and a zero intercharacter gap. It then maps each
 * character to a checksum value and a byte pattern. GetCheckSumSymbols reads that table twice:
 * once for a weighted sum of the data, then for a second sum that also includes the first check
 * character.
 */
namespace Mivoza.Pdf.Graphics
{
	///	<Summary>
	///		Represents a CODE93 barcode.
	///	</Summary>
	public class PdfCode93Barcode : Pdf1DBarcode
	{
		///	<Summary>
		///		Initializes a new instance of the <c>PdfCode93Barcode</c> class.
		///	</Summary>
		public PdfCode93Barcode()
		{
		}

		///	<Summary>
		///		Initializes a new instance of the <c>PdfCode93Barcode</c> class using the specified data.
		///	</Summary>
		///	<Param name="data">
		///		A <c>String</c> value that represents the data to encode in the barcode.
		///	</Param>
		public PdfCode93Barcode(string data) : this()
		{
			this.Data = data;
		}

		/// <summary>
		/// Each entry pairs a character with the value the checksum sums use and a byte pattern
		/// handed to Pcl.BarcodeSymbol.
		/// </summary>
		protected override void Initialize()
		{
			this.startSymbol = '*';
			this.stopSymbol = '\u00FF';
			// These are exactly the 43 characters given values 0 through 42 below; start, stop and
			// the four extra entries are not in this string.
			this.allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
			this.enableCheckSum = true;
			this.intercharacterGapSize = 0;

			this.symbols['0'] = new Pcl.BarcodeSymbol('0', 0, new byte[] { 1, 3, 1, 1, 1, 2 });
			this.symbols['1'] = new Pcl.BarcodeSymbol('1', 1, new byte[] { 1, 1, 1, 2, 1, 3 });
			this.symbols['2'] = new Pcl.BarcodeSymbol('2', 2, new byte[] { 1, 1, 1, 3, 1, 2 });
			this.symbols['3'] = new Pcl.BarcodeSymbol('3', 3, new byte[] { 1, 1, 1, 4, 1, 1 });
			this.symbols['4'] = new Pcl.BarcodeSymbol('4', 4, new byte[] { 1, 2, 1, 1, 1, 3 });
			this.symbols['5'] = new Pcl.BarcodeSymbol('5', 5, new byte[] { 1, 2, 1, 2, 1, 2 });
			this.symbols['6'] = new Pcl.BarcodeSymbol('6', 6, new byte[] { 1, 2, 1, 3, 1, 1 });
			this.symbols['7'] = new Pcl.BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 1, 1, 4 });
			this.symbols['8'] = new Pcl.BarcodeSymbol('8', 8, new byte[] { 1, 3, 1, 2, 1, 1 });
			this.symbols['9'] = new Pcl.BarcodeSymbol('9', 9, new byte[] { 1, 4, 1, 1, 1, 1 });
			this.symbols['A'] = new Pcl.BarcodeSymbol('A', 10, new byte[] { 2, 1, 1, 1, 1, 3 });
			this.symbols['B'] = new Pcl.BarcodeSymbol('B', 11, new byte[] { 2, 1, 1, 2, 1, 2 });
			this.symbols['C'] = new Pcl.BarcodeSymbol('C', 12, new byte[] { 2, 1, 1, 3, 1, 1 });
			this.symbols['D'] = new Pcl.BarcodeSymbol('D', 13, new byte[] { 2, 2, 1, 1, 1, 2 });
			this.symbols['E'] = new Pcl.BarcodeSymbol('E', 14, new byte[] { 2, 2, 1, 2, 1, 1 });
			this.symbols['F'] = new Pcl.BarcodeSymbol('F', 15, new byte[] { 2, 3, 1, 1, 1, 1 });
			this.symbols['G'] = new Pcl.BarcodeSymbol('G', 16, new byte[] { 1, 1, 2, 1, 1, 3 });
			this.symbols['H'] = new Pcl.BarcodeSymbol('H', 17, new byte[] { 1, 1, 2, 2, 1, 2 });
			this.symbols['I'] = new Pcl.BarcodeSymbol('I', 18, new byte[] { 1, 1, 2, 3, 1, 1 });
			this.symbols['J'] = new Pcl.BarcodeSymbol('J', 19, new byte[] { 1, 2, 2, 1, 1, 2 });
			this.symbols['K'] = new Pcl.BarcodeSymbol('K', 20, new byte[] { 1, 3, 2, 1, 1, 1 });
			this.symbols['L'] = new Pcl.BarcodeSymbol('L', 21, new byte[] { 1, 1, 1, 1, 2, 3 });
			this.symbols['M'] = new Pcl.BarcodeSymbol('M', 22, new byte[] { 1, 1, 1, 2, 2, 2 });
			this.symbols['N'] = new Pcl.BarcodeSymbol('N', 23, new byte[] { 1, 1, 1, 3, 2, 1 });
			this.symbols['O'] = new Pcl.BarcodeSymbol('O', 24, new byte[] { 1, 2, 1, 1, 2, 2 });
			this.symbols['P'] = new Pcl.BarcodeSymbol('P', 25, new byte[] { 1, 3, 1, 1, 2, 1 });
			this.symbols['Q'] = new Pcl.BarcodeSymbol('Q', 26, new byte[] { 2, 1, 2, 1, 1, 2 });
			this.symbols['R'] = new Pcl.BarcodeSymbol('R', 27, new byte[] { 2, 1, 2, 2, 1, 1 });
			this.symbols['S'] = new Pcl.BarcodeSymbol('S', 28, new byte[] { 2, 1, 1, 1, 2, 2 });
			this.symbols['T'] = new Pcl.BarcodeSymbol('T', 29, new byte[] { 2, 1, 1, 2, 2, 1 });
			this.symbols['U'] = new Pcl.BarcodeSymbol('U', 30, new byte[] { 2, 2, 1, 1, 2, 1 });
			this.symbols['V'] = new Pcl.BarcodeSymbol('V', 31, new byte[] { 2, 2, 2, 1, 1, 1 });
			this.symbols['W'] = new Pcl.BarcodeSymbol('W', 32, new byte[] { 1, 1, 2, 1, 2, 2 });
			this.symbols['X'] = new Pcl.BarcodeSymbol('X', 33, new byte[] { 1, 1, 2, 2, 2, 1 });
			this.symbols['Y'] = new Pcl.BarcodeSymbol('Y', 34, new byte[] { 1, 2, 2, 1, 2, 1 });
			this.symbols['Z'] = new Pcl.BarcodeSymbol('Z', 35, new byte[] { 1, 2, 3, 1, 1, 1 });
			this.symbols['-'] = new Pcl.BarcodeSymbol('-', 36, new byte[] { 1, 2, 1, 1, 3, 1 });
			this.symbols['.'] = new Pcl.BarcodeSymbol('.', 37, new byte[] { 3, 1, 1, 1, 1, 2 });
			this.symbols[' '] = new Pcl.BarcodeSymbol(' ', 38, new byte[] { 3, 1, 1, 2, 1, 1 });
			this.symbols['$'] = new Pcl.BarcodeSymbol('$', 39, new byte[] { 3, 2, 1, 1, 1, 1 });
			this.symbols['/'] = new Pcl.BarcodeSymbol('/', 40, new byte[] { 1, 1, 2, 1, 3, 1 });
			this.symbols['+'] = new Pcl.BarcodeSymbol('+', 41, new byte[] { 1, 1, 3, 1, 2, 1 });
			this.symbols['%'] = new Pcl.BarcodeSymbol('%', 42, new byte[] { 2, 1, 1, 1, 3, 1 });

			// Start and stop both carry checksum value 0; the stop pattern has seven entries where
			// every other has six.
			this.symbols['*'] = new Pcl.BarcodeSymbol('*', 0, new byte[] { 1, 1, 1, 1, 4, 1 });
			this.symbols['\u00FF'] = new Pcl.BarcodeSymbol('\u00FF', 0, new byte[] { 1, 1, 1, 1, 4, 1, 1 });

			// These four entries take values 43 to 46, so with 0 to 42 every remainder modulo 47
			// has an entry in the table.
			this.symbols['\u00FB'] = new Pcl.BarcodeSymbol('\u00FB', 43, new byte[] { 1, 2, 1, 2, 2, 1 });
			this.symbols['\u00FC'] = new Pcl.BarcodeSymbol('\u00FC', 44, new byte[] { 3, 1, 2, 1, 1, 1 });
			this.symbols['\u00FD'] = new Pcl.BarcodeSymbol('\u00FD', 45, new byte[] { 3, 1, 1, 1, 2, 1 });
			this.symbols['\u00FE'] = new Pcl.BarcodeSymbol('\u00FE', 46, new byte[] { 1, 2, 2, 2, 1, 1 });
		}

		///	<Summary>
		///		Returns the necessary characters to represent checksum.
		///	</Summary>
		protected internal override char[] GetCheckSumSymbols()
		{
			// Initialize turns this on, so the null result below comes only if enableCheckSum is
			// cleared later.
			if (this.enableCheckSum)
			{
				// A slot stays '\0' when GetSymbolByValue returns 0 for its sum.
				char[] charsum = new char[2];
				int sum = 0;

				// Both sums run over the string GetDataToEncode returns, not over Data directly.
				string strdata = this.GetDataToEncode(data);

				int datalen = strdata.Length;
				int weight;
				Pcl.BarcodeSymbol cancelEntry;

				for (int i = 0; i < datalen; i++)
				{
					// Weights count up from 1 at the rightmost character and wrap after 20. For
					// "AB", 'A' gets weight 2 and 'B' weight 1.
					weight = (datalen - i) % 20;

					if (weight == 0)
					{
						weight = 20;
					}

					// A character whose lookup yields null adds nothing to the sum.
					cancelEntry  = this.symbols[strdata[i]];

					if (cancelEntry != null)
					{
						sum += cancelEntry.CheckSumValue * weight;
					}
				}

				// For "AB": 10*2 + 11*1 = 31, and 31 mod 47 = 31, which the table gives to 'V'.
				sum = sum % 47;

				char sumsymbol = this.GetSymbolByValue(sum);

				if (sumsymbol != 0)
				{
					charsum[0] = sumsymbol;
					// The second sum covers the data plus this first check character, so the
					// second character depends on the first.
					strdata = strdata + sumsymbol;
				}

				sum = 0;

				datalen = strdata.Length;

				for (int i = 0; i < datalen; i++)
				{
					// Same scheme as the first pass, but the weights wrap after 15. For "ABV" the
					// weights are 3, 2, 1.
					weight = (datalen - i) % 15;

					if (weight == 0)
					{
						weight = 15;
					}

					cancelEntry = this.symbols[strdata[i]];

					if (cancelEntry != null)
					{
						sum += cancelEntry.CheckSumValue * weight;
					}
				}

				// For "ABV": 10*3 + 11*2 + 31*1 = 83, and 83 mod 47 = 36, which the table gives to
				// '-'.
				sum = sum % 47;

				sumsymbol = this.GetSymbolByValue(sum);

				if (sumsymbol != 0)
				{
					charsum[1] = sumsymbol;
				}

				return charsum;
			}

			// With checksums off no check characters are returned at all.
			return null;
		}
	}
}
