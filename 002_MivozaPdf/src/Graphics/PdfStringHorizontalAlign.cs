/*
 * Horizontal text alignment, including Justified; Left is 0, the default.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfStringHorizontalAlign
    {
        Left,
        Center,
        Right,
        Justified
    }
}
