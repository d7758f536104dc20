/*
 * Encodings an image's data may be in: raw, JPEG or JPEG 2000.
 */
namespace Mivoza.Pdf.Content
{
    public enum PdfVisualImageFormat
    {
        Raw,
        Jpeg,
        Jpeg2000
    }
}
