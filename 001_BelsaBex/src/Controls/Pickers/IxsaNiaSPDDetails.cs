/*
 * Auto-entry over ListHelper.SPDDetails, with typed text limited to twenty characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaSPDDetails : IxsaNiaAutoEntry
    {
        public IxsaNiaSPDDetails()
        {
            ItemSource = ListHelper.SPDDetails;
            Entry.MaxLength = 20;
        }
    }
}
