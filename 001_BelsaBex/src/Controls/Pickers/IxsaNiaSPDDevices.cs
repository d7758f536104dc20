/*
 * Makes the surge protective device field a typed entry with list suggestions, capped at 40
 * characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Surge protective device field.
    /// </summary>
    public class IxsaNiaSPDDevices : IxsaNiaAutoEntry
    {
        public IxsaNiaSPDDevices()
        {
            ItemSource = ListHelper.SPDDevices;
            Entry.MaxLength = 40;
        }
    }
}
