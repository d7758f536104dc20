/*
 * Deactivation conditions for 3D content plus three states, which add Uninstantiated to the two
 * activation states.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum Pdf3DDeactivationMode
    {
        PageClose,
        PageInvisible,
        ExplicitDeactivation
    }

    public enum Pdf3DDeactivationState
    {
        Uninstantiated,
        Instantiated,
        Live
    }
}
