namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents PDF georeferencing point data type.
    /// </summary>
    public enum PdfPointDataType
    {
        /// <summary>
        /// Latitude.
        /// </summary>
        Latitude,
        /// <summary>
        /// Longitude.
        /// </summary>
        Longitude,
        /// <summary>
        /// Altitude.
        /// </summary>
        Altitude,
    }
}
