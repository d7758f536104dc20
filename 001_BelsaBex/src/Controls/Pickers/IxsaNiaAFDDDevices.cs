using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Arc fault detection device field.
    /// </summary>
    public class IxsaNiaAFDDDevices : IxsaNiaAutoEntry
    {
        public IxsaNiaAFDDDevices()
        {
            ItemSource = ListHelper.AFDDDevices;
            Entry.MaxLength = 40;
        }
    }
}
