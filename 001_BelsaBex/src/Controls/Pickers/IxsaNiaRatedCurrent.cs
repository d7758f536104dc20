/*
 * Auto-entry over ListHelper.RatedCurrent with a numeric keyboard and typed text limited to seven
 * characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaRatedCurrent : IxsaNiaAutoEntry
    {
        public IxsaNiaRatedCurrent()
        {
            ItemSource = ListHelper.RatedCurrent;
            Entry.MaxLength = 7;
            Entry.Keyboard = Keyboard.Numeric;
        }
    }
}
