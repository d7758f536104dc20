/*
 * Placement of barcode text: none, top or bottom, with an embedded form of each.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfBarcodeTextPosition
    {
        None,
        Top,
        TopEmbedded,
        Bottom,
        BottomEmbedded
    }
}
