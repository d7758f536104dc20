/*
 * Whether new graphics go under or over a page's existing content; under is the default.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfPageGraphicsPosition
    {
        UnderExistingPageContent,
        OverExistingPageContent
    }
}
