using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Earthing arrangement of the supply; only list values can be chosen.
    /// </summary>
    public class IxsaNiaSystemTypes : PCPicker
    {
        public IxsaNiaSystemTypes()
        {
            ItemSource = ListHelper.SystemTypes;
            SelectOnly = true;
        }
    }
}
