/*
 * QR character sets; Cp437 is 0, the default.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfQrBarcodeCharacterSet
    {
        Cp437,
        ShiftJIS,
        ISO88591,
        UTF8,
        /// <summary>
        /// Utf8 and Unicode are aliases of UTF8, so all three names share the value 3.
        /// </summary>
        Utf8 = UTF8,
        Unicode = UTF8
    }
}
