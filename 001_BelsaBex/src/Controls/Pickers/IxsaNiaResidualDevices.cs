/*
 * Auto-entry over ListHelper.ResidualDevices, with typed text limited to eighteen characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaResidualDevices : IxsaNiaAutoEntry
    {
        public IxsaNiaResidualDevices()
        {
            ItemSource = ListHelper.ResidualDevices;
            Entry.MaxLength = 18;
        }
    }
}
