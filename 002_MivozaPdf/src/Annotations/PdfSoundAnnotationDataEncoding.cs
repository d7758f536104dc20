/*
 * Sample encodings for sound annotation data, with Raw as the zero default.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum PdfSoundAnnotationDataEncoding
    {
        Raw, Signed, MuLaw, ALaw
    }
}
