namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes JAN13 code type.
	/// </summary>
	public class PdfJan13Barcode : PdfEanBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfJan13Barcode class.
		/// </summary>
		public PdfJan13Barcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfJan13Barcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfJan13Barcode(string data)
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

			// The prefix here has two digits, so ten data digits are needed to reach twelve before
			// the check digit.
			requiredLength = new int[] { 10 };

			groupEncodeCount = 6;
			groupDisplayCount = 6;
		}

		/// <summary>
		/// Gets prefix data to encode before the barcode data. (This method is overriden in child classes. For example in EAN13 and ISBN barcodes.)
		/// </summary>
		/// <returns>Prefix data.</returns>
		protected override string GetDataPrefix()
		{
			// This two-digit prefix is placed in front of the ten data digits before encoding.
			return "49";
		}
	}
}
