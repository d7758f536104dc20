/*
 * Kinds of visual objects in content: path, text, image, form XObject or shading.
 */
namespace Mivoza.Pdf.Content
{
    public enum PdfVisualObjectType
    {
        Path,
        Text,
        Image,
        FormXObject,
        Shading
    }
}
