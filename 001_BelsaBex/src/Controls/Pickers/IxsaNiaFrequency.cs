/*
 * Auto-entry over ListHelper.Frequency with Unit Hz and typed text limited to seven characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaFrequency : IxsaNiaAutoEntry
    {
        public IxsaNiaFrequency()
        {
            ItemSource = ListHelper.Frequency;
            Entry.MaxLength = 7;
            Unit = "Hz";
        }
    }
}
