/*
 * Initial state of an optional content group; None comes last at 2, so the default is On.
 */
namespace Mivoza.Pdf.Graphics.OptionalContent
{
    public enum PdfOptionalContentGroupDefaultState
    {
        On, Off, None
    }
}
