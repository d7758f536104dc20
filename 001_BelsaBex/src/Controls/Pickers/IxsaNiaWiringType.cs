/*
 * Auto-entry over ListHelper.WiringTypes, with typed text limited to thirty-five characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaWiringType : IxsaNiaAutoEntry
    {
        public IxsaNiaWiringType()
        {
            ItemSource = ListHelper.WiringTypes;
            Entry.MaxLength = 35;
        }
    }
}
