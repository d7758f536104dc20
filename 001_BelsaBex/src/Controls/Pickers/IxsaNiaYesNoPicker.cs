/*
 * Makes the field a Yes/No picker that accepts only the two list values.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Yes or No.
    /// </summary>
    public class IxsaNiaYesNoPicker : PCPicker
    {
        public IxsaNiaYesNoPicker()
        {
            ItemSource = ListHelper.YesNo;
            SelectOnly = true;
        }
    }
}
