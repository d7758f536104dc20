/*
 * Formats for form data exchange: FDF, XFDF or XML, FDF being the default.
 */
namespace Mivoza.Pdf.Forms
{
    public enum PdfFormDataFormat
    {
        FDF,
        XFDF,
        XML
    }
}
