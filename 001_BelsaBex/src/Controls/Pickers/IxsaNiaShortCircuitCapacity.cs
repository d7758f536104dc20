/*
 * Auto-entry over ListHelper.ShortCircuitCapacity with Unit kA, a numeric keyboard and seven
 * characters at most.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaShortCircuitCapacity : IxsaNiaAutoEntry
    {
        public IxsaNiaShortCircuitCapacity()
        {
            Unit = "kA";
            ItemSource = ListHelper.ShortCircuitCapacity;
            Entry.MaxLength = 7;
            Entry.Keyboard = Keyboard.Numeric;
        }
    }
}
