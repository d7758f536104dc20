/*
 * Editable picker over ListHelper.ELCategoryDuration with forty characters at most. SelectOnly is
 * left at its base value.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class PCELCategoryDurationPicker : PCPicker
    {
        public PCELCategoryDurationPicker()
        {
            ItemSource = ListHelper.ELCategoryDuration;
            Entry.MaxLength = 40;
        }
    }
}
