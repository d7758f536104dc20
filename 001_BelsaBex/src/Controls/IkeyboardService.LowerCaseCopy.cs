/*
 * Declares an interface whose implementers expose two EventHandler events, one named for the
 * keyboard being shown and one for it being hidden.
 */
using System;

namespace BelsaBex.Controls
{
    public interface IkeyboardService
    {
        event EventHandler keyboardIsShown;
        event EventHandler keyboardIsHidden;
    }
}
