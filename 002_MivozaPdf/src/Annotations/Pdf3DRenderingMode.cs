/*
 * Fifteen 3D rendering modes numbered 0 to 14 in declaration order, Solid being the default;
 * reordering members changes their integer values.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum Pdf3DRenderingMode
    {
        Solid,
        SolidWireframe,
        Transparent,
        TransparentWireframe,
        BoundingBox,
        TransparentBoundingBox,
        TransparentBoundingBoxOutline,
        Wireframe,
        ShadedWireframe,
        HiddenWireframe,
        Vertices,
        ShadedVertices,
        Illustration,
        SolidOutline,
        ShadedIllustration
    }
}
