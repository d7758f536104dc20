/*
 * Auto-entry over ListHelper.MaxDisconnection with a numeric keyboard and seven characters at
 * most. The circuit picker allows five.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaMaximumDisconnection : IxsaNiaAutoEntry
    {
        public IxsaNiaMaximumDisconnection()
        {
            ItemSource = ListHelper.MaxDisconnection;
            Entry.MaxLength = 7;
            Entry.Keyboard = Keyboard.Numeric;
        }
    }
}
