/*
 * Circuit picker over ListHelper.MaxDisconnection with five characters at most. It sets no
 * keyboard override.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaCircuitMaximumDisconnection : PCCircuitPicker
    {
        public IxsaNiaCircuitMaximumDisconnection()
        {
            ItemSource = ListHelper.MaxDisconnection;
            Entry.MaxLength = 5;
        }
    }
}
