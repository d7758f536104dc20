using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Earthing arrangement on a minor works certificate; only list values can be chosen.
    /// </summary>
    public class IxsaNiaSystemTypesMW : PCPicker
    {
        public IxsaNiaSystemTypesMW()
        {
            ItemSource = ListHelper.SystemTypesMW;
            SelectOnly = true;
        }
    }
}
