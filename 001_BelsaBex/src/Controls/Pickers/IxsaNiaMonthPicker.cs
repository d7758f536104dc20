/*
 * Select-only picker whose items come from ListHelper.MonthList, with no other settings.
 */
using IxsaNia.Controls;
using IxsaNia.Enums;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaMonthPicker : PCPicker
    {
        public IxsaNiaMonthPicker()
        {
            ItemSource = ListHelper.MonthList;
            SelectOnly = true;
        }
    }
}
