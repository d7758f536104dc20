/*
 * Backs a login form: username, password and terms text, plus a toggle for masking the password
 * and a button label derived from that toggle.
 */
namespace BelsaBex.ViewModels.Account
{
    public class LoginViewModel: NotifyBase
    {
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string Terms { get; set; } = "";
        private bool _isPassword = true;
        public bool IsPassword { 
            get
            {
                return _isPassword;
            } 
            set
            {
                // Only a real change notifies. Both names go to Changed because ButtonText is
                // computed from IsPassword and would otherwise look stale.
                if(_isPassword != value)
                {
                    _isPassword= value;
                    Changed("IsPassword");
                    Changed("ButtonText");
                }
            }
        }

        public string ButtonText
        {
            get
            {
                // When the password is masked (true, the default) the label reads "SHOW"; when
                // unmasked it reads "HIDE".
                if(!IsPassword ) return "HIDE";
                return "SHOW";
            }
        }
    }
}
