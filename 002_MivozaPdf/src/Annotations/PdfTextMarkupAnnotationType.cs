/*
 * The four text markup kinds, with Highlight first at 0.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum PdfTextMarkupAnnotationType
    {
        Highlight, Underline, Squiggly, StrikeOut
    }
}
