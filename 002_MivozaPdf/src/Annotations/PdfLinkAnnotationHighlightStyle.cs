/*
 * Highlight styles for link annotations; None is 0 and so the default value.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum PdfLinkAnnotationHighlightStyle
    {
        None, Invert, Outline, Push
    }
}
