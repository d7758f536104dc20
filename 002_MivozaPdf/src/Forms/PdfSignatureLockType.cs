/*
 * Which fields a signature locks: all of them, listed ones, or all but listed ones.
 */
namespace Mivoza.Pdf.Forms
{
    public enum PdfSignatureLockType
    {
        All,
        Include,
        Exclude
    }
}
