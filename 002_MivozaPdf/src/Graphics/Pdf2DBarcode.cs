namespace Mivoza.Pdf.Graphics
{
    #region Namespaces

    using Mivoza.Pdf.Pcl;

    #endregion Namespaces

    /// <summary>
    /// Base class for 2D barcodes.
    /// </summary>
    public abstract class Pdf2DBarcode : PdfBarcode
    {
        #region Protected Fields

        /// <summary>
        /// Holds binary data array for encoding.
        /// </summary>
        protected byte[] binaryData;

        #endregion Protected Fields

        #region Public Constructors

        /// <summary>
        /// Creates new instance of Pdf2DBarcode class.
        /// </summary>
        public Pdf2DBarcode()
        {
            // Data starts as null so that GetData can tell whether any text was ever supplied.
            this.data = null;
            this.xDimension = 0.864f;
            // For 2D symbols the default height is 9pt instead of the base 50pt.
            this.yDimension = 9f;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets binary data for encoding instead of string. Will override Data if both are specified. Can be binary image with optional GZip compression.
        /// </summary>
        public byte[] BinaryData
        {
            get
            {
                return this.binaryData;
            }

            set
            {
                this.binaryData = value;
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Gets barcode Data as byte array.
        /// </summary>
        /// <returns>Barcode Data as byte array.</returns>
        protected byte[] GetData()
        {
            // BinaryData takes priority, so once it is set, Data is ignored even when both hold
            // values.
            if (this.binaryData != null)
            {
                return this.binaryData;
            }

            // When neither value is set this returns null, so callers must handle a missing
            // payload.
            if (this.data != null)
            {
                return PdfWinAnsiEncoding.Instance.Encode(this.data);
            }

            return null;
        }

        /// <summary>
        /// 2D data validation method.
        /// </summary>
        /// <param name="rawData">Arbitrary input to validate.</param>
        /// <returns>Always returns true for 2D barcode.</returns>
        protected internal override bool ValidateData(string rawData)
        {
            // no need to validate data for 2D barcodes
            return true;
        }

        #endregion Protected Methods
    }
}
