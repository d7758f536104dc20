namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes custom export identification plan barcode type.
	/// </summary>
	public class PdfIdentcodeBarcode : PdfCode25InterleavedBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfIdentcodeBarcode class.
		/// </summary>
		public PdfIdentcodeBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfIdentcodeBarcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfIdentcodeBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			// Base setup runs first so the length and check sum settings below override whatever
			// the interleaved base assigns.
			base.Initialize();

			requiredLength = new int[] { 11 };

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

			// Weights alternate 4 and 9 starting at the first digit; an 11-digit "12345678901"
			// gives 4+18+12+36+20+54+28+72+36+0+4 = 284, so the check digit is 6.
			for (int i = 0; i < data.Length; i++)
				sum = sum + (((int)data[i] - '0') * multiplyPattern[i % 2]);

			sum = sum % 10;
			// The outer modulo turns a remainder of 0 into check digit 0 instead of 10.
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
			// Assumes 12 characters (11 data digits plus check digit); shorter text makes
			// Substring throw.
			result = result.Substring(0, 2) + "." + result.Substring(2, 3) + " " + result.Substring(5, 3) + "." + result.Substring(8, 3) + " " + result.Substring(11, 1);
			return result;
		}
	}
}
