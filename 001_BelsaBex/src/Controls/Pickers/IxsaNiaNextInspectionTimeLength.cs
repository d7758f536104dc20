/*
 * Auto-entry over ListHelper.TimeLength10Years that allows up to 128 typed characters, far more
 * than the other pickers.
 */
using BelsaBex.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaNextInspectionTimeLength : IxsaNiaAutoEntry
    {
        public IxsaNiaNextInspectionTimeLength()
        {
            ItemSource = ListHelper.TimeLength10Years;
            Entry.MaxLength = 128;
        }
    }
}
