/*
 * Auto-entry over ListHelper.Locations(), forty characters at most.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaSwitchLocationAutoEntry : IxsaNiaAutoEntry
    {
        public IxsaNiaSwitchLocationAutoEntry()
        {
            ItemSource = ListHelper.Locations();
            // A single location leaves nothing to pick, so the picker is disabled. Zero items keep
            // it enabled.
            if (ItemSource.Count == 1) Picker.IsEnabled = false;
            Entry.MaxLength = 40;

        }
    }
}
