/*
 * Auto-entry over ListHelper.DeviceRatings2 with Unit A and seven characters at most, but no
 * numeric keyboard.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaDeviceRatings2 : IxsaNiaAutoEntry
    {
        public IxsaNiaDeviceRatings2()
        {
            ItemSource = ListHelper.DeviceRatings2;
            Entry.MaxLength = 7;
            Unit = "A";
        }
    }
}
