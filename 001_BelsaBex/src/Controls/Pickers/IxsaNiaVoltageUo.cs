/*
 * Auto-entry over ListHelper.VoltagesUo with Unit V and seven characters at most, like
 * IxsaNiaVoltageU.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaVoltageUo : IxsaNiaAutoEntry
    {
        public IxsaNiaVoltageUo()
        {
            ItemSource = ListHelper.VoltagesUo;
            Entry.MaxLength = 7;
            Unit = "V";
        }
    }
}
