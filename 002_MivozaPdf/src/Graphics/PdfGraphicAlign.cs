/*
 * Alignment along one axis: near, center or far, with Near as 0.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfGraphicAlign
    {
        Near,
        Center,
        Far
    }
}
