/*
 * Auto-entry over ListHelper.VoltageRating with Unit V, a numeric keyboard and seven characters at
 * most.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaVoltageRating : IxsaNiaAutoEntry
    {
        public IxsaNiaVoltageRating()
        {
            ItemSource = ListHelper.VoltageRating;
            Unit = "V";
            Entry.MaxLength = 7;
            Entry.Keyboard = Keyboard.Numeric;
        }
    }
}
