/*
 * Auto-entry for reference methods that keeps only the first word of a picked item, ten characters
 * at most.
 */
using BelsaBex.Helpers;
using System;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaReferenceMethod : IxsaNiaAutoEntry
    {
        public IxsaNiaReferenceMethod()
        {
            ItemSource = ListHelper.ReferenceMethods;
            // Hooks Picker.SelectedIndexChanged directly, where the circuit version uses
            // PickerSelected.
            Picker.SelectedIndexChanged += TextSelected;
            Entry.MaxLength = 10;
        }

        private void TextSelected(object sender, EventArgs e)
        {
            if (Text.Contains(" "))
            {
                Text = Text.Substring(0, Text.IndexOf(" "));
            }
        }
    }
}
