/*
 * Auto-entry over ListHelper.ProtectiveMeasures, with typed text limited to thirty-two characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaFaultProtection : IxsaNiaAutoEntry
    {
        public IxsaNiaFaultProtection()
        {
            ItemSource = ListHelper.ProtectiveMeasures;
            Entry.MaxLength = 32;
        }
    }
}
