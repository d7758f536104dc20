namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Represents available PDF/A formats.
    /// </summary>
    public enum PdfAFormat
    {
        /// <summary>
        /// PdfA1b is 0, so it is the default(PdfAFormat) value.
        /// </summary>
        PdfA1b = 0,
        PdfA2a = 1,
        PdfA2b = 2,
        PdfA2u = 3,
        PdfA3a = 4,
        PdfA3b = 5,
        PdfA3u = 6
    }
}
