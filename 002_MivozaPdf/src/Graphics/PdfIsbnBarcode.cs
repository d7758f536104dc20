namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes ISBN code type.
	/// </summary>
	public class PdfIsbnBarcode : PdfEanBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfIsbnBarcode class.
		/// </summary>
		public PdfIsbnBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfIsbnBarcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfIsbnBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// These settings are assigned after base.Initialize so they replace the EAN defaults.
			separateCheckDigit = false;
			splitData = true;

			// Nine digits are taken; the three-digit prefix makes twelve, and the EAN check digit
			// completes thirteen.
			requiredLength = new int[] { 9 };

			groupEncodeCount = 6;
			groupDisplayCount = 6;
		}

		/// <summary>
		/// Gets prefix data to encode before the barcode data. (This method is overriden in child classes. For example in EAN13 and ISBN barcodes.)
		/// </summary>
		/// <returns>Prefix data.</returns>
		protected override string GetDataPrefix()
		{
			// This prefix is placed in front of the nine data digits before encoding.
			return "978";
		}
	}
}
