/*
 * Select-only year picker whose NumberList bounds, the year minus 20 to the year plus 20, come
 * from DateTime.Now at construction.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;
using System;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaYearPicker : PCPicker
    {
        public IxsaNiaYearPicker()
        {
            ItemSource = ListHelper.NumberList(DateTime.Now.Year - 20, DateTime.Now.Year + 20, 1);
            SelectOnly = true;
        }

    }
}
