/*
 * Select-only picker over ListHelper.MeansOfEarthing, with its entry also set read-only.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaMeansOfEarthing : PCPicker
    {
        public IxsaNiaMeansOfEarthing()
        {
            ItemSource = ListHelper.MeansOfEarthing;
            SelectOnly = true;
            Entry.IsReadOnly = true;
        }
    }
}
