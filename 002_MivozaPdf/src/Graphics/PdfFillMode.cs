/*
 * Path fill rules with explicit values, NonZeroWinding 2 and EvenOdd 1, so the zero default is
 * neither.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfFillMode
    {
        NonZeroWinding = 0x02,
        EvenOdd = 0x01
    }
}
