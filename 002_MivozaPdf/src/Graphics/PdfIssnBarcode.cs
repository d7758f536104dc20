namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes ISSN barcode type.
	/// </summary>
	public class PdfIssnBarcode : PdfEanBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfIssnBarcode class.
		/// </summary>
		public PdfIssnBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfIssnBarcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfIssnBarcode(string data)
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

			// Nine digits plus the three-digit prefix give twelve, completed to thirteen by the
			// EAN check digit.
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
			return "977";
		}
	}
}
