/*
 * Auto-entry over ListHelper.TimeLength with fifteen characters at most and SelectOnly set
 * explicitly to false.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaTimeLength : IxsaNiaAutoEntry
    {
        public IxsaNiaTimeLength()
        {
            ItemSource = ListHelper.TimeLength;
            Entry.MaxLength = 15;
            SelectOnly = false;
        }
    }
}
