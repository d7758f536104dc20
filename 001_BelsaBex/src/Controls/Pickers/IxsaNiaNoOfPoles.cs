/*
 * Auto-entry with items from ListHelper.NumberList(1, 4, 1), a numeric keyboard and seven
 * characters at most.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaNoOfPoles : IxsaNiaAutoEntry
    {
        public IxsaNiaNoOfPoles()
        {
            ItemSource = ListHelper.NumberList(1, 4, 1);
            Entry.Keyboard = Keyboard.Numeric;
            Entry.MaxLength = 7;
        }
    }
}
