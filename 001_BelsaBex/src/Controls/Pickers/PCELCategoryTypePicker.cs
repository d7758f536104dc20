/*
 * Editable picker over ListHelper.ELCategoryTypes with forty characters at most. SelectOnly is
 * left at its base value.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class PCELCategoryTypePicker : PCPicker
    {
        public PCELCategoryTypePicker()
        {
            ItemSource = ListHelper.ELCategoryTypes;
            Entry.MaxLength = 40;
        }
    }
}
