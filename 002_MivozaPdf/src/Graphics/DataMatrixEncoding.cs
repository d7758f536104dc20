/*
 * Data Matrix encoding modes; Auto is 0 here, while Auto in the size enum is -1.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum DataMatrixEncoding
    {
        Auto,
        ASCII,
        Base256,
        Numeric
    }
}
