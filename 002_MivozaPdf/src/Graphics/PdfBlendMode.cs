/*
 * Blend modes for compositing; None at 0 is separate from Normal at 1, so an unset value differs
 * from an explicit Normal.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfBlendMode
    {
        None,
        Normal,
        Multiply,
        Screen,
        Overlay,
        Darken,
        Lighten,
        ColorDodge,
        ColorBurn,
        HardLight,
        SoftLight,
        Difference,
        Exclusion,
        Hue,
        Saturation,
        Color,
        Luminosity
    }
}
