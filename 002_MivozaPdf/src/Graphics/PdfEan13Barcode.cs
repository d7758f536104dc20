namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the EAN-13 barcode.
	/// </summary>
	public class PdfEan13Barcode : PdfEanBarcode
	{
		/// <summary>
		/// Initializes a new instance of PdfEan13Barcode class.
		/// </summary>
		public PdfEan13Barcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of PdfEan13Barcode class with the specified data to represent in barcode
		/// </summary>
		public PdfEan13Barcode(string data) :
			base(data)
		{
		}

		protected override void Initialize()
		{
            base.Initialize();

			// EAN-13 has 12 data digits plus a check digit, split as 6 and 6 around the middle
			// guard.
			this.separateCheckDigit = false;
			this.splitData = true;
			this.requiredLength = new int[] { 12 };

			this.groupEncodeCount = 6;
			this.groupDisplayCount = 6;
		}
	}
}
