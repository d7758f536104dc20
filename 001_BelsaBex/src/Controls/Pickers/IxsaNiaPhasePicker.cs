using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Board phase: single, three-phase or one line.
    /// </summary>
    public class IxsaNiaPhasePicker : PCPicker
    {
        public IxsaNiaPhasePicker()
        {
            ItemSource = ListHelper.Phases;
            SelectOnly = true;
        }
    }
}
