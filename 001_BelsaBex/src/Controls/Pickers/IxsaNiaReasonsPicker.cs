/*
 * Select-only picker filled by calling ListHelper.Reasons() once, when the picker is constructed.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaReasonsPicker : PCPicker
    {
        public IxsaNiaReasonsPicker()
        {
            ItemSource = ListHelper.Reasons();
            SelectOnly = true;
        }

    }
}
