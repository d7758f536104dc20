/*
 * Select-only year picker. Its NumberList arguments are computed from DateTime.Now each time one
 * is constructed, running from the year minus 20 to the year plus 1.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;
using System;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaExtentYearPicker : PCPicker
    {
        public IxsaNiaExtentYearPicker()
        {
            ItemSource = ListHelper.NumberList(DateTime.Now.Year - 20, DateTime.Now.Year + 1, 1);
            SelectOnly = true;
        }

    }
}
