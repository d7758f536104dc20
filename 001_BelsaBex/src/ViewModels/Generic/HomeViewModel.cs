namespace BelsaBex.ViewModels.Generic
{
    /// <summary>
    /// The home screen's banners: the expiry warning and the full lockout that the last check-in
    /// asked for, and the support tile's text.
    /// </summary>
    public class HomeViewModel : NotifyBase
    {
        private bool _lockoutWarning;
        public bool LockoutWarning
        {
            get => _lockoutWarning;
            set
            {
                if (_lockoutWarning != value)
                {
                    Set(ref _lockoutWarning, value);
                }
            }
        }

        private bool _lockoutActive;
        public bool LockoutActive
        {
            get => _lockoutActive;
            set
            {
                if (_lockoutActive != value)
                {
                    Set(ref _lockoutActive, value);
                }
            }
        }

        public string Support => "Support";
    }
}
