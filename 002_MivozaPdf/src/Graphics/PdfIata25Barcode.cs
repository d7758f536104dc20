using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes code 2 of 5 IATA barcode type.
	/// </summary>
	public class PdfIata25Barcode : PdfCode25Barcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfIata25Barcode class.
		/// </summary>
		public PdfIata25Barcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfIata25Barcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfIata25Barcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			// The start and stop markers use char codes 254 and 255, outside the allowed digits,
			// so they can never collide with data symbols.
			startSymbol = (char)254;
			stopSymbol = (char)255;
			allowedSymbols = "0123456789";

			wideToNarrowRatio = 2.0;

			// Each pattern lists element widths in narrow units, where 2 means a wide element
			// drawn at wideToNarrowRatio times the narrow width.
			symbols['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 2, 1, 2, 1, 1 });
			symbols['1'] = new BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 1, 1, 1, 1, 2 });
			symbols['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 2, 1, 1, 1, 1, 1, 2 });
			symbols['3'] = new BarcodeSymbol('3', 3, new byte[] { 2, 1, 2, 1, 1, 1, 1, 1, 1 });
			symbols['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 1, 1, 2, 1, 1, 1, 2 });
			symbols['5'] = new BarcodeSymbol('5', 5, new byte[] { 2, 1, 1, 1, 2, 1, 1, 1, 1 });
			symbols['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 1, 2, 1, 2, 1, 1, 1, 1 });
			symbols['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 1, 1, 1, 2, 1, 2 });
			symbols['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 1, 1, 1, 2, 1, 1 });
			symbols['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 1, 2, 1, 1, 1, 2, 1, 1 });

			// Start and stop entries carry value 0 because they are markers only and take no part
			// in any check sum.
			symbols[(char)254] = new BarcodeSymbol((char)254, 0, new byte[] { 1, 1, 1 });
			symbols[(char)255] = new BarcodeSymbol((char)255, 0, new byte[] { 2, 1, 1 });
		}
	}
}
