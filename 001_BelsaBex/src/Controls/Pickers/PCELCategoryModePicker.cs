/*
 * Editable picker over ListHelper.ELCategoryModes with forty characters at most. SelectOnly is
 * left at its base value.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class PCELCategoryModePicker : PCPicker
    {
        public PCELCategoryModePicker()
        {
            ItemSource = ListHelper.ELCategoryModes;
            Entry.MaxLength = 40;
        }
    }
}
