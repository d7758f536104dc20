using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes planet barcode type.
	/// </summary>
	public class PdfPlanetBarcode : PdfPostalBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfPlanetBarcode class.
		/// </summary>
		public PdfPlanetBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfPlanetBarcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfPlanetBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			// Base postal setup runs first; the fields below replace its defaults.
			base.Initialize();

			// A single '*' entry serves as both start and stop marker.
			startSymbol = stopSymbol = '*';
			enableCheckSum = true;

			allowedSymbols = "0123456789";

			// Only 12 or 14 digits are accepted.
			requiredLength = new int[] { 12, 14 };

			// Each digit pattern has five bars; 2 is a tall bar and 1 a short bar.
			symbols['0'] = new PostalBarcodeSymbol('0', 0, new byte[] { 2, 2, 1, 1, 1 });
			symbols['1'] = new PostalBarcodeSymbol('1', 1, new byte[] { 1, 1, 1, 2, 2 });
			symbols['2'] = new PostalBarcodeSymbol('2', 2, new byte[] { 1, 1, 2, 1, 2 });
			symbols['3'] = new PostalBarcodeSymbol('3', 3, new byte[] { 1, 1, 2, 2, 1 });
			symbols['4'] = new PostalBarcodeSymbol('4', 4, new byte[] { 1, 2, 1, 1, 2 });
			symbols['5'] = new PostalBarcodeSymbol('5', 5, new byte[] { 1, 2, 1, 2, 1 });
			symbols['6'] = new PostalBarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
			symbols['7'] = new PostalBarcodeSymbol('7', 7, new byte[] { 2, 1, 1, 1, 2 });
			symbols['8'] = new PostalBarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
			symbols['9'] = new PostalBarcodeSymbol('9', 9, new byte[] { 2, 1, 2, 1, 1 });
			symbols['*'] = new PostalBarcodeSymbol('*', 0, new byte[] { 2 });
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

				// A plain digit sum; "123456789012" gives 48, so the check digit is 2.
				for (int i = data.Length - 1; i >= 0; i--)
				{
					int temp = data[i] - '0';
					sum = sum + temp;
				}

				// A sum that is a multiple of 10 gives 0 rather than 10, keeping the check digit a
				// single digit.
				if (sum % 10 == 0)
					result[0] = '0';
				else
					result[0] = (char)(((10 - (sum % 10))) + '0');

				return result;
			}

			return null;
		}
	}
}
