/*
 * Auto-entry over ListHelper.DeviceRatings with a numeric keyboard, seven characters at most and
 * Unit set to A.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaDeviceRatings : IxsaNiaAutoEntry
    {
        public IxsaNiaDeviceRatings()
        {
            ItemSource = ListHelper.DeviceRatings;
            Entry.Keyboard = Keyboard.Numeric;
            Entry.MaxLength = 7;
            Unit = "A";
        }
    }
}
