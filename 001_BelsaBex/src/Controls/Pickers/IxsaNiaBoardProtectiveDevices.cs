using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Protective device at the origin of a distribution board.
    /// </summary>
    public class IxsaNiaBoardProtectiveDevices : IxsaNiaAutoEntry
    {
        public IxsaNiaBoardProtectiveDevices()
        {
            ItemSource = ListHelper.BoardProtectiveDevices;
            Entry.MaxLength = 40;
        }
    }
}
