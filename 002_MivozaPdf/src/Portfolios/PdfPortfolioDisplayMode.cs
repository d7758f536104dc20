namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Represents PDF portfolio collection initial view display mode.
    /// </summary>
    public enum PdfPortfolioDisplayMode
    {
        /// <summary>
        /// Display as a detailed list with modifiable columns.
        /// </summary>
        Details = 0,
        /// <summary>
        /// Display as a list of thumbnail-like views of the component files, accompanied by user-definable metadata.
        /// </summary>
        Tile = 1,
        /// <summary>
        /// Do not display the component files at all; instead, show a custom initial view with JavaScript.
        /// </summary>
        Hidden = 2,
    }
}
