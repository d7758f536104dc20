/*
 * Auto-entry over ListHelper.VoltagesU with Unit V and seven characters at most, with no numeric
 * keyboard.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaVoltageU : IxsaNiaAutoEntry
    {
        public IxsaNiaVoltageU()
        {
            ItemSource = ListHelper.VoltagesU;
            Entry.MaxLength = 7;
            Unit = "V";
        }
    }
}
