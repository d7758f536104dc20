using BelsaBex.Helpers;

namespace BelsaBex.ViewModels.Generic
{
    /// <summary>
    /// The auto sync prompt: turning auto sync on (and then, if wanted, syncing only over WiFi)
    /// enables saving; declining is only offered while auto sync is off. Starts from the stored
    /// settings.
    /// </summary>
    public class SyncPromptViewModel : NotifyBase
    {
        public SyncPromptViewModel()
        {
            _autoSync = AppSettings.GetSetting("auto_cloud_sync") == "Yes";
            _onlyWifi = AppSettings.GetSetting("sync_over_wifi") == "Yes";
        }

        private bool _autoSync;
        public bool AutoSync
        {
            get => _autoSync;
            set
            {
                if (_autoSync != value)
                {
                    Set(ref _autoSync, value);
                    Changed(nameof(SyncStatus));
                    Changed(nameof(EnableWifiOption));
                    Changed(nameof(Opacity));
                    Changed(nameof(HasChanges));
                    Changed(nameof(DisableDismiss));
                    Changed(nameof(DisabledOpacity));
                }
            }
        }

        private bool _onlyWifi;
        public bool OnlyWifi
        {
            get => _onlyWifi;
            set
            {
                if (_onlyWifi != value)
                {
                    Set(ref _onlyWifi, value);
                    Changed(nameof(WifiStatus));
                }
            }
        }

        public string SyncStatus => AutoSync ? "ON" : "OFF";

        public string WifiStatus => OnlyWifi ? "ON" : "OFF";

        /// <summary>
        /// The WiFi choice only means something once auto sync is on.
        /// </summary>
        public bool EnableWifiOption => AutoSync;

        public double Opacity => AutoSync ? 1 : 0.5;

        /// <summary>
        /// Saving turns auto sync on, so there is something to save only when it is on.
        /// </summary>
        public bool HasChanges => AutoSync;

        /// <summary>
        /// "Do not auto sync" is offered only while auto sync is off.
        /// </summary>
        public bool DisableDismiss => !AutoSync;

        public double DisabledOpacity => DisableDismiss ? 1 : 0.5;
    }
}
