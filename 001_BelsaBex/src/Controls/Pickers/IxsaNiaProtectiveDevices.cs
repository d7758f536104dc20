using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Supply or circuit protective device (BS EN number and name).
    /// </summary>
    public class IxsaNiaProtectiveDevices : IxsaNiaAutoEntry
    {
        public IxsaNiaProtectiveDevices()
        {
            ItemSource = ListHelper.ProtectiveDevices;
            Entry.MaxLength = 40;
        }
    }
}
