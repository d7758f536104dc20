/*
 * Holds the account details for an account settings screen. Most values are plain properties that
 * call nothing when assigned, so they must be filled before the view reads them. ShowUploadData
 * and DeviceID call Changed, and only when the new value differs.
 */
using BelsaBex;

namespace BelsaBex.ViewModels.Settings
{
    public class AccountSettingsViewModel : NotifyBase
    {

        public string Name { get; set; } = "";
        public string Email { get; set; } = "";
        public DateTime RegistrationDate { get; set; }
        public string SubscriptionType { get; set; } = "";
        public DateTime SubscriptionExpiry { get; set; }
        public bool CanManageSubs { get; set; }
        private bool showUploadData;
        public bool ShowUploadData
        {
            get => showUploadData; set
            {
                if (showUploadData != value)
                {
                    showUploadData = value;
                    Changed(nameof(ShowUploadData));
                }
            }
        }

        /// <summary>
        /// Starts null until it is assigned. The setter compares with ordinal string equality, so
        /// assigning the same text again reports nothing.
        /// </summary>
        private string deviceID;
        public string DeviceID
        {
            get => deviceID; set
            {
                if (deviceID != value)
                {
                    deviceID = value;
                    Changed(nameof(DeviceID));
                }
            }
        }
    }
}
