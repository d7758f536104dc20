using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes matrix 2 of 5 barcode type.
	/// </summary>
	public class PdfMatrix25Barcode : PdfCode25Barcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfMatrix25Barcode class.
		/// </summary>
		public PdfMatrix25Barcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfMatrix25Barcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfMatrix25Barcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			// The same symbol serves as both start and stop, so one table entry covers both ends.
			startSymbol = stopSymbol = (char)255;
			allowedSymbols = "0123456789";

			// A wide element is drawn at twice the narrow width.
			wideToNarrowRatio = 2.0;

			// Five element widths per digit, where 2 is wide and 1 is narrow.
			symbols['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 2, 2, 1 });
			symbols['1'] = new BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 2 });
			symbols['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 1, 2 });
			symbols['3'] = new BarcodeSymbol('3', 3, new byte[] { 2, 2, 1, 1, 1 });
			symbols['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 2, 1, 2 });
			symbols['5'] = new BarcodeSymbol('5', 5, new byte[] { 2, 1, 2, 1, 1 });
			symbols['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
			symbols['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 2, 2 });
			symbols['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
			symbols['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 2, 1, 2, 1 });

			// The start/stop entry has value 0 and is never counted as data.
			symbols[(char)255] = new BarcodeSymbol((char)255, 0, new byte[] { 2, 1, 1, 1, 1 });
		}
	}
}
