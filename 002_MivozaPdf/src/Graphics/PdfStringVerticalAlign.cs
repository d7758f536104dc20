/*
 * Vertical text alignment, including Baseline; Top is 0, the default.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfStringVerticalAlign
    {
        Top,
        Middle,
        Bottom,
        Baseline
    }
}
