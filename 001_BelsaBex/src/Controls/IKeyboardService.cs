/*
 * Contract exposing two events, raised when the on-screen keyboard is shown or hidden.
 */
namespace BelsaBex.Controls
{
    public interface IKeyboardService
    {
        event EventHandler KeyboardIsShown;

        event EventHandler KeyboardIsHidden;
    }
}
