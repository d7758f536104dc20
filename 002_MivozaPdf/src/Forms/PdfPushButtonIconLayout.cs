/*
 * Where a push button places its icon relative to its caption, or no icon; NoIcon is 0 and so the
 * default.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.Forms
{
    public enum PdfPushButtonIconLayout
    {
        NoIcon,
        IconOnly,
        IconTop,
        IconBottom,
        IconLeft,
        IconRight,
        IconOverlay
    }
}
