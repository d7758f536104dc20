/*
 * Circuit picker with items from ListHelper.NumberList(1, 20, 1), a numeric keyboard and five
 * characters at most. IxsaNiaNoOfPoles passes (1, 4, 1).
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{

    public class IxsaNiaCircuitNoOfPoles : PCCircuitPicker
    {
        public IxsaNiaCircuitNoOfPoles()
        {
            ItemSource = ListHelper.NumberList(1, 20, 1); ;
            Entry.MaxLength = 5;
            Entry.Keyboard = Keyboard.Numeric;
        }
    }
}
