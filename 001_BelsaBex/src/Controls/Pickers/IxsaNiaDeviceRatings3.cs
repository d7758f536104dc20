/*
 * Uses the same list as IxsaNiaDeviceRatings2 but with Unit mA and a numeric keyboard. Seven
 * characters at most.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaDeviceRatings3 : IxsaNiaAutoEntry
    {
        public IxsaNiaDeviceRatings3()
        {
            Unit = "mA";
            ItemSource = ListHelper.DeviceRatings2;
            Entry.MaxLength = 7;
            Entry.Keyboard = Keyboard.Numeric;
        }
    }
}
