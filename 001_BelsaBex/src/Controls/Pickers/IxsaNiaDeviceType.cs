/*
 * Auto-entry over ListHelper.DeviceTypes, with typed text limited to five characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaDeviceType : IxsaNiaAutoEntry
    {
        public IxsaNiaDeviceType()
        {
            ItemSource = ListHelper.DeviceTypes;
            Entry.MaxLength = 5;
        }
    }
}
