namespace Mivoza.Pdf.Destinations
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	/// <summary>
	/// Represents PDF destination.
	/// </summary>
	public abstract class PdfDestination
	{
		private PdfCosArray cosObject;
		/// <summary>
		/// Type of destination.
		/// </summary>
		protected PdfDestinationType type;

		/// <summary>
		/// Initializes PdfDestination class.
		/// </summary>
		public PdfDestination()
		{
			// The default is an XYZ destination: page slot null, left 0, top 792, zoom 1, where
			// 792 is in PDF user units.
			cosObject = new PdfCosArray();
			cosObject.Add(PdfCosNull.Instance);
			cosObject.Add(PdfNames.XYZ);
			cosObject.Add(new PdfCosNumber(0d));
			cosObject.Add(new PdfCosNumber(792d));
			cosObject.Add(new PdfCosNumber(1d));
		}

		internal PdfCosArray CosArray
		{
			get
			{
				return this.cosObject;
			}

			set
			{
				this.cosObject = value;
			}
		}

		/// <summary>
		/// Type of destination.
		/// </summary>
		public PdfDestinationType Type
		{
			get
			{
				return this.type;
			}
		}
	}
}
