/*
 * Auto-entry over ListHelper.CircuitResistance with a numeric keyboard and seven characters at
 * most.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaResistance : IxsaNiaAutoEntry
    {
        public IxsaNiaResistance()
        {
            ItemSource = ListHelper.CircuitResistance;
            Entry.MaxLength = 7;
            Entry.Keyboard = Keyboard.Numeric;
        }
    }
}
