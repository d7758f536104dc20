namespace BelsaBex.ViewModels.Account
{
    /// <summary>
    /// Backs the change password form. The fields are read back only when the form is submitted;
    /// ShowCancel is set before the page binds (false when check-in forces the change).
    /// </summary>
    public class ChangePasswordViewModel : NotifyBase
    {
        public string OldPassword { get; set; } = "";

        public string Password { get; set; } = "";

        public string Password2 { get; set; } = "";

        public bool ShowCancel { get; set; } = true;
    }
}
