/*
 * Path segment kinds: a move, a line, a rectangle, three curve forms and a subpath close.
 */
namespace Mivoza.Pdf.Content
{
    public enum PdfPathItemType
    {
        MoveTo,
        LineTo,
        Rectangle,
        CCurveTo,
        VCurveTo,
        YCurveTo,
        CloseSubpath
    }
}
