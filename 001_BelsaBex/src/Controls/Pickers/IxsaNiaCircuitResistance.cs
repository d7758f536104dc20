/*
 * Circuit picker over ListHelper.CircuitResistance with six characters at most, and the entry set
 * to capitalise every typed letter.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaCircuitResistance : PCCircuitPicker
    {
        public IxsaNiaCircuitResistance()
        {
            ItemSource = ListHelper.CircuitResistance;
            Entry.MaxLength = 6;
            Entry.KeyboardType = KeyboardTypes.CapitalizeAll;
        }
    }
}
