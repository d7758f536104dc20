/*
 * Check box mark shapes; Unknown is 0, so an unset value is Unknown.
 */
namespace Mivoza.Pdf.Forms
{
    public enum PdfCheckStyle
    {
        Unknown,
        Check,
        Circle,
        Cross,
        Diamond,
        Square,
        Star
    }
}
