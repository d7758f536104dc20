/*
 * Encodes RM4SCC postal data over an alphabet of digits and uppercase letters, wrapping it in '('
 * and ')' and appending one check character. Initialize builds the symbol map and a six-by-six
 * check table. GetCheckSumSymbols later walks the data field through that same symbol map, so it
 * depends on Initialize having run. Each data symbol carries a packed row and column value, and
 * the check character is read from the table at the summed row and column, each taken modulo 6.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes RM4SCC barcode type.
	/// </summary>
	public class PdfRm4sccBarcode : PdfPostalBarcode
	{
		/// <summary>
		/// Table of check sum symbols indexed by the row and column sums.
		/// </summary>
		private char[][] checkSumTable;

		/// <summary>
		/// Initializes a new instance of the PdfRm4sccBarcode class.
		/// </summary>
		public PdfRm4sccBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfRm4sccBarcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfRm4sccBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			// Base setup runs first so that the start and stop symbols, checksum flag and alphabet
			// set below replace whatever the base class assigned.
			base.Initialize();

			startSymbol = '(';
			stopSymbol = ')';
			enableCheckSum = true;

			allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

			// The row index comes from the summed high bytes of the symbols' checksum values and
			// the column index from the summed low bytes, both reduced modulo 6.
			checkSumTable = new char[6][];

			checkSumTable[0] = new char[] { 'Z', 'U', 'V', 'W', 'X', 'Y' };
			checkSumTable[1] = new char[] { '5', '0', '1', '2', '3', '4' };
			checkSumTable[2] = new char[] { 'B', '6', '7', '8', '9', 'A' };
			checkSumTable[3] = new char[] { 'H', 'C', 'D', 'E', 'F', 'G' };
			checkSumTable[4] = new char[] { 'N', 'I', 'J', 'K', 'L', 'M' };
			checkSumTable[5] = new char[] { 'T', 'O', 'P', 'Q', 'R', 'S' };

			// The checksum value packs a row in the high byte and a column in the low byte: 257 =
			// 1*256 + 1 gives row 1, column 1, and checkSumTable[1][1] is '0'. Each group of three
			// lines shares one row value.
			symbols['0'] = new PostalBarcodeSymbol('0', 257, new byte[] { 0, 0, 2, 2 });
			symbols['1'] = new PostalBarcodeSymbol('1', 258, new byte[] { 0, 6, 3, 2 });
			symbols['2'] = new PostalBarcodeSymbol('2', 259, new byte[] { 0, 6, 2, 3 });

			symbols['3'] = new PostalBarcodeSymbol('3', 260, new byte[] { 6, 0, 3, 2 });
			symbols['4'] = new PostalBarcodeSymbol('4', 261, new byte[] { 6, 0, 2, 3 });
			symbols['5'] = new PostalBarcodeSymbol('5', 256, new byte[] { 6, 6, 3, 3 });

			symbols['6'] = new PostalBarcodeSymbol('6', 513, new byte[] { 0, 3, 6, 2 });
			symbols['7'] = new PostalBarcodeSymbol('7', 514, new byte[] { 0, 2, 0, 2 });
			symbols['8'] = new PostalBarcodeSymbol('8', 515, new byte[] { 0, 2, 6, 3 });

			symbols['9'] = new PostalBarcodeSymbol('9', 516, new byte[] { 6, 3, 0, 2 });
			symbols['A'] = new PostalBarcodeSymbol('A', 517, new byte[] { 6, 3, 6, 3 });
			symbols['B'] = new PostalBarcodeSymbol('B', 512, new byte[] { 6, 2, 0, 3 });

			symbols['C'] = new PostalBarcodeSymbol('C', 769, new byte[] { 0, 3, 2, 6 });
			symbols['D'] = new PostalBarcodeSymbol('D', 770, new byte[] { 0, 2, 3, 6 });
			symbols['E'] = new PostalBarcodeSymbol('E', 771, new byte[] { 0, 2, 2, 0 });

			symbols['F'] = new PostalBarcodeSymbol('F', 772, new byte[] { 6, 3, 3, 6 });
			symbols['G'] = new PostalBarcodeSymbol('G', 773, new byte[] { 6, 3, 2, 0 });
			symbols['H'] = new PostalBarcodeSymbol('H', 768, new byte[] { 6, 2, 3, 0 });

			symbols['I'] = new PostalBarcodeSymbol('I', 1025, new byte[] { 3, 0, 6, 2 });
			symbols['J'] = new PostalBarcodeSymbol('J', 1026, new byte[] { 3, 6, 0, 2 });
			symbols['K'] = new PostalBarcodeSymbol('K', 1027, new byte[] { 3, 6, 6, 3 });

			symbols['L'] = new PostalBarcodeSymbol('L', 1028, new byte[] { 2, 0, 0, 2 });
			symbols['M'] = new PostalBarcodeSymbol('M', 1029, new byte[] { 2, 0, 6, 3 });
			symbols['N'] = new PostalBarcodeSymbol('N', 1024, new byte[] { 2, 6, 0, 3 });

			symbols['O'] = new PostalBarcodeSymbol('O', 1281, new byte[] { 3, 0, 2, 6 });
			symbols['P'] = new PostalBarcodeSymbol('P', 1282, new byte[] { 3, 6, 3, 6 });
			symbols['Q'] = new PostalBarcodeSymbol('Q', 1283, new byte[] { 3, 6, 2, 0 });

			symbols['R'] = new PostalBarcodeSymbol('R', 1284, new byte[] { 2, 0, 3, 6 });
			symbols['S'] = new PostalBarcodeSymbol('S', 1285, new byte[] { 2, 0, 2, 0 });
			symbols['T'] = new PostalBarcodeSymbol('T', 1280, new byte[] { 2, 6, 3, 0 });

			symbols['U'] = new PostalBarcodeSymbol('U', 1, new byte[] { 3, 3, 6, 6 });
			symbols['V'] = new PostalBarcodeSymbol('V', 2, new byte[] { 3, 2, 0, 6 });
			symbols['W'] = new PostalBarcodeSymbol('W', 3, new byte[] { 3, 2, 6, 0 });

			symbols['X'] = new PostalBarcodeSymbol('X', 4, new byte[] { 2, 3, 0, 6 });
			symbols['Y'] = new PostalBarcodeSymbol('Y', 5, new byte[] { 2, 3, 6, 0 });
			symbols['Z'] = new PostalBarcodeSymbol('Z', 0, new byte[] { 2, 2, 0, 0 });

			// The start and stop symbols are outside allowedSymbols and have one pattern entry
			// each, while every data symbol has four.
			symbols['('] = new PostalBarcodeSymbol('(', 0, new byte[] { 3 });
			symbols[')'] = new PostalBarcodeSymbol(')', 0, new byte[] { 2 });
		}

		/// <summary>
		/// Calculates and returns barcode check sum.
		/// </summary>
		/// <returns>Barcode check sum. Empty array if barcode does not include check sum symbol.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			// When the checksum is disabled, the method returns null rather than an empty array.
			if (enableCheckSum == true)
			{
				char[] result = new char[1];

				int checkSum1 = 0, checkSum2 = 0;

				for (int i = 0; i < data.Length; i++)
				{
					// The cast holds because every entry in the map was created as a
					// PostalBarcodeSymbol. Every allowed character has an entry, so the lookup
					// finds validated data.
					PostalBarcodeSymbol item = (PostalBarcodeSymbol)symbols[data[i]];
					checkSum1 = checkSum1 + (item.CheckSumValue >> 8);
					checkSum2 = checkSum2 + (item.CheckSumValue & 0xFF);
				}

				// For "A1": 'A' is 517 (row 2, column 5) and '1' is 258 (row 1, column 2). The row
				// sum is 3 and the column sum is 7, so 7 % 6 = 1 and checkSumTable[3][1] yields
				// 'C'.
				checkSum1 = checkSum1 % 6;
				checkSum2 = checkSum2 % 6;

				result[0] = checkSumTable[checkSum1][checkSum2];

				return result;
			}

			return null;
		}
	}
}
