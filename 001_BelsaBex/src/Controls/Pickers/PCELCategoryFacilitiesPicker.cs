/*
 * Editable picker over ListHelper.ELCategoryFacilities with forty characters at most. SelectOnly
 * is left at its base value.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class PCELCategoryFacilitiesPicker : PCPicker
    {
        public PCELCategoryFacilitiesPicker()
        {
            ItemSource = ListHelper.ELCategoryFacilities;
            Entry.MaxLength = 40;
        }
    }
}
