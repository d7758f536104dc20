/*
 * Holds whether the settings screen shows its save action. It starts true and reports a change
 * only when the value differs.
 */
namespace BelsaBex.ViewModels.Settings
{
    public class SettingsViewModel : NotifyBase
    {
        private bool _showSave = true;
        public bool ShowSave
        {
            get => _showSave;
            set
            {
                if (value != _showSave)
                {
                    _showSave = value;
                    Changed(nameof(ShowSave));
                }
            }
        }
    }
}
