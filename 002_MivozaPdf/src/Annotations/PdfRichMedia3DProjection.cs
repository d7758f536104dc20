/*
 * Three enums for a 3D projection: how the near and far clipping planes are set, how orthographic
 * scale is chosen, and the projection type.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum Pdf3DProjectionClippingStyle
    {
        ExplicitNearFar,
        AutomaticNearFar
    }

    public enum Pdf3DProjectionOrthoScaleStrategy
    {
        Width,
        Height,
        Min,
        Max,
        Absolute
    }

    public enum Pdf3DProjectionType
    {
        Orthographic,
        Perspective
    }
}
