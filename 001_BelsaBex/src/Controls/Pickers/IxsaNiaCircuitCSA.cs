/*
 * Circuit picker over the ListHelper.CSA items with a numeric keyboard and a six-character limit,
 * one shorter than IxsaNiaCSA.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaCircuitCSA : PCCircuitPicker
    {
        public IxsaNiaCircuitCSA()
        {
            ItemSource = ListHelper.CSA;
            Entry.Keyboard = Keyboard.Numeric;
            Entry.MaxLength = 6;
        }
    }
}
