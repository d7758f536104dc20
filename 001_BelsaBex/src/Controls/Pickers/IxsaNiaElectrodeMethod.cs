/*
 * Auto-entry over ListHelper.ElectodeMethod, with typed text limited to twenty-seven characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaElectrodeMethod : IxsaNiaAutoEntry
    {
        public IxsaNiaElectrodeMethod()
        {
            ItemSource = ListHelper.ElectodeMethod;
            Entry.MaxLength = 27;
        }
    }
}
