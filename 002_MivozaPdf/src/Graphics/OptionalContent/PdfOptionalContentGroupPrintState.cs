/*
 * When the content of an optional content group prints; PrintWhenVisible is the default.
 */
namespace Mivoza.Pdf.Graphics.OptionalContent
{
    public enum PdfOptionalContentGroupPrintState
    {
        PrintWhenVisible, AlwaysPrint, NeverPrint
    }
}
