/*
 * PDF417 error correction levels; each member's value equals its level number, from 0 to 8.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum Pdf417ErrorCorrectionLevel
    {
        Level0,
        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6,
        Level7,
        Level8,
    }
}
