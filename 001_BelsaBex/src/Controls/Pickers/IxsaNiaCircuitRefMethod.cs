/*
 * Circuit picker for reference methods that keeps only the first word of a picked item.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;
using System;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaCircuitRefMethod : PCCircuitPicker
    {
        public IxsaNiaCircuitRefMethod()
        {
            ItemSource = ListHelper.ReferenceMethods;
            PickerSelected += TextSelected;
            Entry.MaxLength = 6;
        }

        private void TextSelected(object sender, EventArgs e)
        {
            // For example, a picked "C clipped" becomes "C", which fits the six-character limit.
            // Text without a space is left as it is.
            if (Text.Contains(" "))
            {
                Text = Text.Substring(0, Text.IndexOf(" "));
            }
        }
    }
}
