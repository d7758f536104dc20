/*
 * Encryption algorithms; Unknown sits after the known ones at 3, with None at 0.
 */
namespace Mivoza.Pdf.Core.Security
{
    public enum PdfEncryptionAlgorithm
    {
        None,
        RC4,
        AES,
        Unknown
    }
}
