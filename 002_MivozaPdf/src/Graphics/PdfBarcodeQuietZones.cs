namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// The blank margins around a barcode, in units of the barcode's XDimension.
    /// </summary>
    public class PdfBarcodeQuietZones
    {
        private double left;
        private double right;
        private double top;
        private double bottom;

        /// <summary>
        /// Initializes a new instance of the PdfBarcodeQuietZones class with all margins 0.
        /// </summary>
        public PdfBarcodeQuietZones()
        {
        }

        /// <summary>
        /// Gets or sets the left quiet zone.
        /// </summary>
        public double Left
        {
            get { return left; }
            set { left = value; }
        }

        /// <summary>
        /// Gets or sets the right quiet zone.
        /// </summary>
        public double Right
        {
            get { return right; }
            set { right = value; }
        }

        /// <summary>
        /// Gets or sets the top quiet zone.
        /// </summary>
        public double Top
        {
            get { return top; }
            set { top = value; }
        }

        /// <summary>
        /// Gets or sets the bottom quiet zone.
        /// </summary>
        public double Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }
    }
}
