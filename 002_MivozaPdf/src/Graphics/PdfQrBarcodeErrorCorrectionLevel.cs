/*
 * QR error correction levels L, M, Q and H, with L as 0.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfQrBarcodeErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }
}
