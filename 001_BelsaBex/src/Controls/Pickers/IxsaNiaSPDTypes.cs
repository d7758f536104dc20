/*
 * Sets up the surge protective device type field, which offers ListHelper's SPD types and limits
 * typed text to 40 characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Surge protective device type.
    /// </summary>
    public class IxsaNiaSPDTypes : IxsaNiaAutoEntry
    {
        public IxsaNiaSPDTypes()
        {
            ItemSource = ListHelper.SPDTypes;
            // The same 40-character limit as the protective device field.
            Entry.MaxLength = 40;
        }
    }
}
