/*
 * Circuit picker over ListHelper.ShortCircuitCapacity with a numeric keyboard and six characters
 * at most. IxsaNiaShortCircuitCapacity is the auto-entry form with a kA unit.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaCircuitShortCircuitCapacity : PCCircuitPicker
    {
        public IxsaNiaCircuitShortCircuitCapacity()
        {
            ItemSource = ListHelper.ShortCircuitCapacity;
            Entry.Keyboard = Keyboard.Numeric;
            Entry.MaxLength = 6;
        }
    }
}
