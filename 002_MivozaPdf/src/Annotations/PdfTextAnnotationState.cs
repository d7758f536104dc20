/*
 * Text annotation states; NoState is 0, while a separate None member comes last at 7.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum PdfTextAnnotationState
    {
        NoState, Marked, Unmarked, Accepted, Rejected, Cancelled, Completed, None
    }
}
