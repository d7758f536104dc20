/*
 * When the content of an optional content group is exported; ExportWhenVisible is the default.
 */
namespace Mivoza.Pdf.Graphics.OptionalContent
{
    public enum PdfOptionalContentGroupExportState
    {
        ExportWhenVisible, AlwaysExport, NeverExport
    }
}
