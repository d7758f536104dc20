/*
 * Animation styles for 3D content: none, linear or oscillating, with None as the zero default.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum Pdf3DAnimationStyle
    {
        None, Linear, Oscillating
    }
}
