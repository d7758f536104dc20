/*
 * Code-behind for the login page. It checks the entered email and password, then sends them on a
 * background task. It routes on the server's reply to a force-login prompt, the subscription page,
 * the home page or an error alert. Other handlers open external links, swap the root page for
 * sign-up or password recovery, and toggle password masking. A hidden tap gesture switches and
 * stores the API address. The shared view model carries Username, Password, Loading and IsPassword
 * between the handlers.
 */
using Microsoft.Maui.ApplicationModel;
using BelsaBex.Helpers;
using BelsaBex.ViewModels.Account;

namespace BelsaBex.Views.Account
{
    public partial class LoginNew : ContentPage
    {
        /// <summary>
        /// Counts taps on the hidden gesture; the count returns to zero once the environment picker
        /// opens.
        /// </summary>
        int tap_count;
        private readonly LoginViewModel ViewModel = new();

        public LoginNew()
        {
            InitializeComponent();

            // Binding the entries here is what fills Username and Password, which SignIn_Clicked
            // checks and SendCredentials sends.
            BindingContext = ViewModel;

            version_label.Text = VersionManager.Version;

            Globals.SetKeyboard(Content);
        }

        private async void SignIn_Clicked(object sender, EventArgs e)
        {
            // The trim applies only to this check, so whitespace-only input counts as empty;
            // SendCredentials reads ViewModel.Username again itself.
            string email = ViewModel.Username.Trim();
            string password = ViewModel.Password;

            if (string.IsNullOrEmpty(email))
            {
                await App.Instance.DisplayAlert("Error", "Email is required", "OK");
                return;
            }

            if (string.IsNullOrEmpty(password))
            {
                await App.Instance.DisplayAlert("Error", "Password is required", "OK");
                return;
            }

            // Loading is cleared at the end of SendCredentials, not here.
            ViewModel.Loading = true;

            // The login runs on a thread-pool thread, which is why SendCredentials hands every
            // page change to the main thread.
            await Task.Run(() =>
            {
                SendCredentials(false);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            LogManager.AddAction("Login appeared");
        }

        private void Terms_Clicked(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri("https://www.vendorsoftware.example/terms-of-use"));
        }

        private void Privacy_Clicked(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri("https://www.vendorsoftware.example/privacy-policy"));
        }

        /// <summary>
        /// force is false on the first attempt and true only after the user agrees in
        /// ConfirmForceLogin to end the other session.
        /// </summary>
        private async void SendCredentials(bool force)
        {
            var deviceInfo = Utility.GetDeviceInfo();

            var model = await UserManager.LogUserIn(ViewModel.Username, ViewModel.Password, deviceInfo, force);

            // Branch order matters: a success with needs_subscription true goes to subscriptions
            // whatever already_logged_in holds. A success where already_logged_in is null and
            // needs_subscription is not true matches no branch, so nothing navigates and only
            // Loading is cleared.
            if (!model.success && model.already_logged_in == true)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ConfirmForceLogin();
                });
            }
            else if (model.success && model.needs_subscription == true)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    PushSubscription();
                });
            }
            else if (model.success && model.already_logged_in == false)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    PushCertificateList();
                });
            }
            else if (!model.success)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ErrorMessage(model.error_message);
                });
            }

            // Reached after every branch, since the branches only queue UI work and do not wait
            // for it.
            ViewModel.Loading = false;
        }

        static async void ErrorMessage(string error)
        {
            await App.Instance.DisplayAlert("", error, "OK");
        }

        static void PushSubscription()
        {
            // Replaces the app's root page, so the login page is not kept behind it.
            App.Instance.Page = new Subscriptions(false);
        }

        static void PushCertificateList()
        {
            App.Instance.Page = new Generic.Home();
        }

        private void SignUp_Clicked(object sender, EventArgs e)
        {
            App.Instance.Page = new Register();
        }

        private void Support_Clicked(object sender, EventArgs e)
        {
            var info = Utility.GetDeviceInfo();
            Launcher.OpenAsync(new Uri($"mailto:support@vendor.example?subject=Support request from Vendor App - {info.Platform} app v{info.AppVersion}"));
        }

        private void ForgottenPassword_Clicked(object sender, EventArgs e)
        {
            App.Instance.Page = new ForgottenPassword();
        }

        /// <summary>
        /// If the user answers No, nothing else runs; Loading was already cleared by the earlier
        /// SendCredentials call.
        /// </summary>
        private async void ConfirmForceLogin()
        {
            AppSettings.PlayPrompt();
            bool result = await App.Instance.DisplayAlert(
                "Warning",
                "There is already an active session for this account. This could happen if you have uninstalled/reinstalled the app, or logged out without internet connection or if you are logged into another device with the same account, you will be logged out of that device if you continue to log in. Continue to log into this device?",
                "Yes",
                "No");

            if (result)
            {
                ViewModel.Loading = true;

                await Task.Run(() =>
                {
                    SendCredentials(true);
                });
            }
        }

        private void PasswordTapped(object sender, EventArgs e)
        {
            // Flips the masking flag that the password entry is bound to.
            ViewModel.IsPassword = !ViewModel.IsPassword;
        }

        private async void TapGestureRecognizer_tapped(object sender, EventArgs e)
        {
            tap_count++;

            // For example, taps one to three return here; the fourth tap falls through, resets the
            // count and opens the picker.
            if (tap_count < 4)
            {
                return;
            }

            tap_count = 0;

            var list = new List<string> { "Live", "Dev1", "Dev2", "Local" };
            var result = await App.Instance.OpenPickerForResponse("Select Environment", list, true);
            // A null result means the picker gave no choice, so the current API address and stored
            // setting stay unchanged.
            if (result is not null)
            {
                if (result == "Dev1")
                    DataService.ApiUrl = "https://dev.vendor.example/api/";
                else if (result == "Dev2")
                    DataService.ApiUrl = "https://dev.agency.example/api/";
                else if (result == "Local")
                    DataService.ApiUrl = "http://localhost:54779/api/";
                else if (result == "Live")
                    DataService.ApiUrl = "https://www.vendor.example/api/";
                // Stores the chosen address under "portal_url" alongside updating
                // DataService.ApiUrl for this session.
                AppSettings.SetSetting("portal_url", DataService.ApiUrl, false);
            }
        }
    }
}
