/*
 * Auto-entry over ListHelper.ElectrodeType, with typed text limited to twenty characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaElectrodeType : IxsaNiaAutoEntry
    {
        public IxsaNiaElectrodeType()
        {
            ItemSource = ListHelper.ElectrodeType;
            Entry.MaxLength = 20;
        }
    }
}
