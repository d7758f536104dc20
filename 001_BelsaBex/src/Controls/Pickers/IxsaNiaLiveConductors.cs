/*
 * Auto-entry over ListHelper.LiveConductors, with typed text limited to twenty-six characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaLiveConductors : IxsaNiaAutoEntry
    {
        public IxsaNiaLiveConductors()
        {
            ItemSource = ListHelper.LiveConductors;
            Entry.MaxLength = 26;
        }
    }
}
