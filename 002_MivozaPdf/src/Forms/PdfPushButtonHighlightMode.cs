/*
 * Push button highlight styles, with the same names and order as the link highlight styles.
 */
namespace Mivoza.Pdf.Forms
{
    public enum PdfPushButtonHighlightMode
    {
        None,
        Invert,
        Outline,
        Push
    }
}
