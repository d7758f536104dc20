/*
 * Contract with a single call that forces the display into landscape orientation.
 */
namespace BelsaBex.Controls
{
    public interface IOrientationHandler
    {
        void ForceLandscape();
    }
}
