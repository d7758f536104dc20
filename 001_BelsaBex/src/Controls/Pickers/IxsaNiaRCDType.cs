/*
 * Auto-entry over ListHelper.RCDTypes, with typed text limited to six characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaRCDType : IxsaNiaAutoEntry
    {
        public IxsaNiaRCDType()
        {
            ItemSource = ListHelper.RCDTypes;
            Entry.MaxLength = 6;
        }
    }
}
