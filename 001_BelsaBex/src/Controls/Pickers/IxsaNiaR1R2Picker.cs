/*
 * Circuit picker for R1R2 options with a numeric, all-caps keyboard and six characters at most.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaR1R2Picker : PCCircuitPicker
    {
        public IxsaNiaR1R2Picker()
        {
            ItemSource = ListHelper.R1R2Options;
            Entry.KeyboardType = KeyboardTypes.CapitalizeAll;
            Entry.Keyboard = Keyboard.Numeric;
            Entry.MaxLength = 6;
            Entry.Unfocused += UnfocusedFunction;
        }
        /// <summary>
        /// On losing focus this copies Entry.Text into Text, so the picker's Text matches what was
        /// typed at that moment.
        /// </summary>
        private void UnfocusedFunction(object sender, EventArgs e)
        {
            Text = Entry.Text;
        }
    }
}
