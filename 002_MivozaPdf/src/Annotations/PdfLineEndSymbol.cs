/*
 * Shapes drawn at a line's ends; None comes last at 3, so the zero default is Circle.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum PdfLineEndSymbol
    {
        Circle, OpenArrow, ClosedArrow, None
    }
}
