/*
 * Output formats for saving an image; Native is 0, the default.
 */
namespace Mivoza.Pdf.Content
{
    public enum PdfVisualImageSaveFormat
    {
        Native,
        Raw,
        Tiff,
        Png
    }
}
