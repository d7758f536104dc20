/*
 * Stroke corner joins; Miter is 0, the default.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfLineJoin
    {
        Miter,
        Round,
        Bevel
    }
}
