/*
 * Hatch patterns for a brush: diagonal and straight lines, crosses, a checker board, diamonds,
 * discs and circles, with BackwardDiagonal as the default.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfHatchBrushStyle
    {
        BackwardDiagonal,
        ForwardDiagonal,
        Horizontal,
        Vertical,
        Cross,
        DiagonalCross,
        CheckerBoard,
        LargeDiamond,
        SmallDiamond,
        LargeDisc,
        SmallDisc,
        LargeCircle,
        SmallCircle
    }
}
