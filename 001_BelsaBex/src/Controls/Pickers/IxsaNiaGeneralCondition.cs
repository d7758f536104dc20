/*
 * Select-only picker whose items come from ListHelper.GeneralCondition. It sets no entry length
 * limit, unlike the editable pickers.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;
using System;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaGeneralCondition : PCPicker
    {
        public IxsaNiaGeneralCondition()
        {
            ItemSource = ListHelper.GeneralCondition;
            SelectOnly = true;
        }

        private void change(object sender, EventArgs e)
        {
        }
    }
}
