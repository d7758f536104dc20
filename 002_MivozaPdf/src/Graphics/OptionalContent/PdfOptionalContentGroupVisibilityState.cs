/*
 * When the content of an optional content group shows; VisibleWhenOn is the default.
 */
namespace Mivoza.Pdf.Graphics.OptionalContent
{
    public enum PdfOptionalContentGroupVisibilityState
    {
        VisibleWhenOn, AlwaysVisible, NeverVisible
    }
}
