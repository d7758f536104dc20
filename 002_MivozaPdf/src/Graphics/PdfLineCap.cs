/*
 * Stroke end caps; Flat is 0, the default.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfLineCap
    {
        Flat,
        Round,
        Square
    }
}
