using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Certificate status; only list values can be chosen.
    /// </summary>
    public class IxsaNiaStatuses : PCPicker
    {
        public IxsaNiaStatuses()
        {
            ItemSource = ListHelper.Statuses;
            SelectOnly = true;
        }
    }
}
