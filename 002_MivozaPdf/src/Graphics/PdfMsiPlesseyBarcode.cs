using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes MSI/Plessey barcode type.
	/// </summary>
	public class PdfMsiPlesseyBarcode : Pdf1DBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfMsiPlesseyBarcode class.
		/// </summary>
		public PdfMsiPlesseyBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfMsiPlesseyBarcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfMsiPlesseyBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			startSymbol = (char)254;
			stopSymbol = (char)255;
			enableCheckSum = true;

			allowedSymbols = "0123456789";

			// A zero gap places symbols back to back, so the start, data and stop patterns form
			// one continuous run.
			intercharacterGapSize = 0.0;

			// Each digit is four bits read from the most significant bit, written as pairs: 1,2 is
			// a 0 bit and 2,1 is a 1 bit.
			symbols['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 2, 1, 2, 1, 2, 1, 2 });
			symbols['1'] = new BarcodeSymbol('1', 1, new byte[] { 1, 2, 1, 2, 1, 2, 2, 1 });
			symbols['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 2, 2, 1, 1, 2 });
			symbols['3'] = new BarcodeSymbol('3', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1 });
			symbols['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 2, 2, 1, 1, 2, 1, 2 });
			symbols['5'] = new BarcodeSymbol('5', 5, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1 });
			symbols['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2 });
			symbols['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 2, 2, 1, 2, 1, 2, 1 });
			symbols['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1, 2, 1, 2 });
			symbols['9'] = new BarcodeSymbol('9', 9, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1 });

			symbols[(char)254] = new BarcodeSymbol((char)254, 0, new byte[] { 2, 1 });
			symbols[(char)255] = new BarcodeSymbol((char)255, 0, new byte[] { 1, 2, 1 });
		}

		/// <summary>
		/// Calculates and returns barcode check sum.
		/// </summary>
		/// <returns>Barcode check sum. Empty array if barcode does not include check sum symbol.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			if (enableCheckSum == true)
			{
				char[] result = new char[1];

				int sum = 0;
				int multiplierLength = 2;

				// Digits are weighted from the rightmost, with weights 2 to 7 repeating; "123"
				// gives 3*2+2*3+1*4 = 16, so 11-5 gives check digit 6.
				for (int i = data.Length - 1; i >= 0; i--)
				{
					int temp = data[i] - '0';
					sum = sum + temp * multiplierLength++;
					if (multiplierLength > 7)
						multiplierLength = 2;
				}

				// A remainder of 1 makes 11-1 = 10, and '0'+10 is ':', which lies outside the
				// digit range, so 10 is written as the two digits 1 and 0.
				if (sum % 11 == 1)
					return new char[] { '1', '0' };
				else if (sum % 11 == 0)
					result[0] = '0';
				else
					result[0] = (char)(((11 - (sum % 11))) + '0');

				return result;
			}

			return null;
		}
	}
}
