namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes custom export identification plan barcode type.
	/// </summary>
	public class PdfLeitcodeBarcode : PdfCode25InterleavedBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfLeitcodeBarcode class.
		/// </summary>
		public PdfLeitcodeBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfLeitcodeBarcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfLeitcodeBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			// Base setup runs first so the length and check sum settings below override the
			// interleaved defaults.
			base.Initialize();

			requiredLength = new int[] { 13 };

			showCheckSum = true;
		}

		/// <summary>
		/// Calculates and returns barcode check sum.
		/// </summary>
		/// <returns>Barcode check sum. Empty array if barcode does not include check sum symbol.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			char[] result = new char[1];

			int sum = 0;
			int[] multiplyPattern = new int[] { 4, 9 };

			// Weights alternate 4 and 9 from the first digit, then the result is the amount needed
			// to reach the next multiple of 10.
			for (int i = 0; i < data.Length; i++)
				sum = sum + (((int)data[i] - '0') * multiplyPattern[i % 2]);

			sum = sum % 10;
			sum = (10 - sum) % 10;

			result[0] = (char)('0' + sum);

			return result;
		}

		/// <summary>
		/// Converts barcode data text to human-readable format.
		/// </summary>
		/// <returns>Returns string representing converted barcode's human-readable text.</returns>
		protected override string GetBarcodeText()
		{
			string result = base.GetBarcodeText();
			// Assumes 14 characters (13 data digits plus check digit); shorter text makes
			// Substring throw.
			result = result.Substring(0, 5) + "." + result.Substring(5, 3) + " " + result.Substring(8, 3) + "." + result.Substring(11, 2) + " " + result.Substring(13, 1);
			return result;
		}
	}
}
