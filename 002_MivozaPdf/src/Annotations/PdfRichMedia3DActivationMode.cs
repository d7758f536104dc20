/*
 * Pairs the conditions for activating 3D content with the activation states.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum Pdf3DActivationMode
    {
        PageOpen,
        PageVisible,
        ExplicitActivation
    }

    public enum Pdf3DActivationState
    {
        Instantiated,
        Live
    }
}
