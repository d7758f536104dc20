/*
 * Lighting schemes for a 3D view; Artwork is 0, so it is the default value.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum Pdf3DLightingStyle
    {
        Artwork, None, White, Day, Night, Hard, Primary, Blue, Red, Cube, CAD, Headlamp
    }
}
