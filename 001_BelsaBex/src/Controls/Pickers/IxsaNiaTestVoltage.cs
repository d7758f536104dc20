using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Insulation resistance test voltage in volts, or N/A.
    /// </summary>
    public class IxsaNiaTestVoltage : IxsaNiaAutoEntry
    {
        public IxsaNiaTestVoltage()
        {
            ItemSource = ListHelper.TestVoltage;
            Entry.MaxLength = 5;
        }
    }
}
