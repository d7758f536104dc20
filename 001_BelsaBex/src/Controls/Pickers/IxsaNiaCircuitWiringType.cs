/*
 * Circuit picker for wiring types that trims a picked item to its first word.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{

    public class IxsaNiaCircuitWiringType : PCCircuitPicker
    {
        public IxsaNiaCircuitWiringType()
        {
            ItemSource = ListHelper.CircuitWiringTypes;
            PickerSelected += TextSelected;
            Entry.MaxLength = 6;
        }

        /// <summary>
        /// On each pick this cuts Text at its first space, so "A PVC" becomes "A". Text with no
        /// space is kept whole.
        /// </summary>
        private void TextSelected(object sender, EventArgs e)
        {
            if (Text.Contains(" "))
            {
                Text = Text.Substring(0, Text.IndexOf(" "));
            }
        }
    }
}
