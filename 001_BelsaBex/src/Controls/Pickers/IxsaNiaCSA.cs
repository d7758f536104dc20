/*
 * Auto-entry filled with the ListHelper.CSA items, with numeric input up to seven characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaCSA : IxsaNiaAutoEntry
    {
        public IxsaNiaCSA()
        {
            ItemSource = ListHelper.CSA;
            Entry.MaxLength = 7;
            Entry.Keyboard = Keyboard.Numeric;
        }
    }
}
