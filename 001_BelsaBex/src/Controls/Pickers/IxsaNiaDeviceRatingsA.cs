/*
 * Auto-entry over ListHelper.DeviceRatings2 with Unit A, leaving length and keyboard at their base
 * settings.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaDeviceRatingsA : IxsaNiaAutoEntry
    {
        public IxsaNiaDeviceRatingsA()
        {
            Unit = "A";
            ItemSource = ListHelper.DeviceRatings2;
        }
    }
}
