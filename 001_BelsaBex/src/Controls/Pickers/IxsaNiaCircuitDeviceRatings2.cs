/*
 * Same as IxsaNiaCircuitDeviceRatings except that the items come from ListHelper.DeviceRatings2.
 * It has a numeric keyboard and six characters at most.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaCircuitDeviceRatings2 : PCCircuitPicker
    {
        public IxsaNiaCircuitDeviceRatings2()
        {
            ItemSource = ListHelper.DeviceRatings2;
            Entry.Keyboard = Keyboard.Numeric;
            Entry.MaxLength = 6;
        }
    }
}
