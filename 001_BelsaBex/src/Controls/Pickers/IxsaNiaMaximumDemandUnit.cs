/*
 * Select-only picker whose items come from ListHelper.MaxDemandUnit, with no entry settings
 * changed.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaMaximumDemandUnit : PCPicker
    {
        public IxsaNiaMaximumDemandUnit()
        {
            ItemSource = ListHelper.MaxDemandUnit;
            SelectOnly = true;
        }

    }
}
