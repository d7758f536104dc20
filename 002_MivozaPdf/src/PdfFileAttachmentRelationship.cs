/*
 * Names five relationships an attached file can have to the document.
 */
namespace Mivoza.Pdf
{
    public enum PdfFileAttachmentRelationship
    {
        Source,
        Data,
        Alternative,
        Supplement,
        Unspecified
    }
}
