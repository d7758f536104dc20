namespace BelsaBex.ViewModels.Account
{
    /// <summary>
    /// Backs the forgotten password form: the e-mail address the reset is asked for. Loading and
    /// NotLoading come from NotifyBase and swap the buttons for the spinner while the request runs.
    /// </summary>
    public class ForgotPasswordViewModel : NotifyBase
    {
        public string Username { get; set; } = "";
    }
}
