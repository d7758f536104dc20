namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes KIX barcode type.
	/// </summary>
	public class PdfKixBarcode : PdfRm4sccBarcode
	{
		/// <summary>
		/// Initializes a new instance of the PdfKixBarcode class.
		/// </summary>
		public PdfKixBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfKixBarcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfKixBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			// Reuses the RM4SCC symbol patterns but clears the start and stop symbols, so no
			// markers are drawn.
			base.Initialize();

			startSymbol = '\0';
			stopSymbol = '\0';
		}

		/// <summary>
		/// Calculates and returns barcode check sum.
		/// </summary>
		/// <returns>Barcode check sum. Empty array if barcode does not include check sum symbol.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			// Always null, so no check symbol is appended, whatever enableCheckSum holds.
			return null;
		}
	}
}
