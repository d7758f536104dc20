/*
 * Circuit picker offering ListHelper.DeviceRatings with a numeric keyboard and six characters at
 * most. The auto-entry IxsaNiaDeviceRatings uses the same list.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaCircuitDeviceRatings : PCCircuitPicker
    {
        public IxsaNiaCircuitDeviceRatings()
        {
            ItemSource = ListHelper.DeviceRatings;
            Entry.Keyboard = Keyboard.Numeric;
            Entry.MaxLength = 6;
        }
    }
}
