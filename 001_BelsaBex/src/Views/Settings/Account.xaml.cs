/*
 * Shows the signed-in user's account details and handles the actions on the account settings page:
 * opening legal pages and the subscription page, logging out, changing the password, uploading
 * data, resyncing, and deleting the account or the local data. The constructor reads stored
 * settings through AppSettings into an AccountSettingsViewModel and makes it the binding context.
 * Most button handlers share one Clicked flag so that only one action runs at a time. Two tap
 * counters unlock hidden actions after three quick taps. ClearDevice wipes and reloads the
 * settings database, blanks the account keys, issues a new device id and then logs out.
 */
using System.Runtime.CompilerServices;
using BelsaBex.Helpers;
using BelsaBex.ViewModels.Settings;
using BelsaBex.TransferModels;

namespace BelsaBex.Views.Settings;

public partial class Account
{
    /// <summary>
    /// Re-entry guard shared by most button handlers. It is set before a handler's first await and
    /// cleared on each return path, so taps that arrive meanwhile are dropped.
    /// </summary>
    private bool Clicked;
    /// <summary>
    /// Taps counted on the email label; reaching 3 before the timer resets it reveals the upload
    /// option.
    /// </summary>
    private int NoClicks;
    private int NoClicksDevice;
    readonly AccountSettingsViewModel ViewModel = new();
    
	public Account()
	{
		InitializeComponent();

        // If neither name setting holds anything, Name becomes a single space.
        ViewModel.Name = AppSettings.GetSetting("first_name") + " " + AppSettings.GetSetting("last_name");
        ViewModel.Email = AppSettings.GetSetting("username");
        // Dates are parsed only when present, so an empty setting leaves the view model's default;
        // a stored text that DateTime.Parse cannot read throws here.
        if(!string.IsNullOrEmpty(AppSettings.GetSetting("expiry")))
            ViewModel.SubscriptionExpiry = DateTime.Parse(AppSettings.GetSetting("expiry"));
        if(!string.IsNullOrEmpty(AppSettings.GetSetting("registration_date")))
            ViewModel.RegistrationDate = DateTime.Parse(AppSettings.GetSetting("registration_date"));
        // Subscription management is offered for any role other than exactly "Engineer" or "Qs",
        // so an empty role also enables it.
        if (AppSettings.GetSetting("engineer") != "Engineer" && AppSettings.GetSetting("engineer") != "Qs")
            ViewModel.CanManageSubs = true;

        ViewModel.DeviceID = AppSettings.GetSetting("device_id");
        BindingContext = ViewModel;
        Globals.SetKeyboard(Content);
    }

    private void Home_Clicked(object? sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;

        // Navigation replaces the app's root page instead of pushing onto a stack.
        App.Instance.Page = new Generic.Home();
        Clicked = false;
    }

    private void Terms_Clicked(object? sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;

        // OpenAsync is not awaited, so Clicked is cleared as soon as the launch starts.
        Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("https://www.vendor.example/terms-of-use"));
        Clicked = false;
    }

    private void Privacy_Clicked(object? sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;

        Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("https://www.vendor.example/privacy-policy"));
        Clicked = false;
    }

    private void EmailTapped(object? sender, EventArgs e)
    {
        NoClicks++;
        if (NoClicks == 1)
        {
            // The first tap starts a two-second timer that zeroes the count. Example: taps at 0 s,
            // 0.5 s and 1 s reach 3. If only two taps land before the timer fires, counting starts
            // again from zero.
            Timer.StartTimer(TimeSpan.FromSeconds(2), (s, b) =>
            {
                NoClicks = 0;
            }, false);
        }

        if (NoClicks == 3)
        {
            NoClicks = 0;
            ViewModel.ShowUploadData = true;
        }
    }

    private async void UploadData(object? sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;
        
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            await App.Instance.DisplayAlert("", "No internet connection. Please try again once you have established a connection", "OK");
            Clicked = false;
            return;
        }
        // Only a cellular-style link triggers the prompt: a connection with neither a WiFi nor an
        // Ethernet profile asks before continuing.
        if (!Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi) &&
            !Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Ethernet))
        {
            if (!await App.Instance.DisplayAlert("", "We recommend uploading data on a WiFi connection as the data may be quite large depending on usage. Do you want to continue on mobile data?", "Yes", "No"))
            {
                Clicked = false;
                return;
            }
        }
        
        // UI changes go through the main thread: the progress indicator appears and the upload
        // option is hidden so it cannot be started twice from the page.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            UploadingDataActivity.IsVisible = true;
            ViewModel.ShowUploadData = false;
        });
        
        // The upload runs on a background task that is not awaited, so the handler finishes and
        // clears Clicked while the upload is still in progress.
        Task.Run(async () =>
        {
            var result = await Utility.UploadData();
            // A null result counts as a failure, the same as any status other than OK.
            if (result != null && result.status == WSResultStatus.OK)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    UploadingDataActivity.IsVisible = false;
                    ViewModel.ShowUploadData = false;
                    await App.Instance.DisplayAlert("", "Upload successful", "OK");
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    UploadingDataActivity.IsVisible = false;
                    ViewModel.ShowUploadData = false;
                    await App.Instance.DisplayAlert("", "Upload failed", "OK");
                });    
            }
        });

        Clicked = false;
    }
    
    public async void Delete_Click(object sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;
        
        if (await App.Instance.DisplayAlert("Are you sure you want to delete your account?", "This will delete all your data and certificates forever and is not recoverable. Remember to cancel your subscription.", "Yes, Delete my account & all data", "No, I want to keep my account & data"))
        {
            if (await App.Instance.DisplayAlert("Are you sure?", "You wont be able to log in or retrieve your data.", "I don't need my account/data anymore", "I've changed my mind"))
            {
                var result = await UserManager.DeleteAccount();
                // Account deletion checks for SUCCESS, unlike the upload, which checks for OK. On
                // any other status the server's data is shown and nothing local is cleared.
                if (result.status == WSResultStatus.SUCCESS)
                {
                    ClearDevice();                        
                }
                else
                    await App.Instance.DisplayAlert("Error", result.data.ToString(), "OK");
            }
        }

        Clicked = false;
    }

    /// <summary>
    /// Static, so it uses no page state and does not touch Clicked. Both Delete_Click and
    /// Clear_Click call it.
    /// </summary>
    static void ClearDevice()
    {
        // DoClearCheckIn is async void and is not awaited. The clear-device check-in is only
        // started here and runs alongside the database wipe below.
        DoClearCheckIn();
        
        AppSettings.ClearDatabase();
        // After the wipe, settings are reloaded from database.sql in the SQL folder so the
        // SetSetting calls below write to a fresh store.
        AppSettings.LoadSettings(FileManager.SQLFolder + "/database.sql");

        AppSettings.SetSetting("username", "");
        AppSettings.SetSetting("access_key", "");
        AppSettings.SetSetting("expiry", "");
        AppSettings.SetSetting("load_content", "");
        AppSettings.SetSetting("first_name", "");
        AppSettings.SetSetting("last_name", "");
        AppSettings.SetSetting("subscription", "");
        AppSettings.SetSetting("logo_path", "");
        AppSettings.SetSetting("primary_color", "");
        AppSettings.SetSetting("primary_blue", "");
        AppSettings.SetSetting("primary_green", "");
        AppSettings.SetSetting("primary_red", "");
        AppSettings.SetSetting("auto_ref", "");
        AppSettings.SetSetting("ref_next_number", "");
        AppSettings.SetSetting("ref_prefix", "");
        AppSettings.SetSetting("ref_suffix", "");
        AppSettings.SetSetting("registration_date", "");
        AppSettings.SetSetting("trial_mode", "");
        AppSettings.SetSetting("pdf_template", "");
        AppSettings.SetSetting("auto_cloud_sync", "");
        AppSettings.SetSetting("auto_sync_prompt_accepted", "");
        AppSettings.SetSetting("sync_over_wifi", "");
        AppSettings.SetSetting("is_seated", "");
        AppSettings.SetSetting("engineer_change_settings", "");
        AppSettings.SetSetting("date_settings_updated", "");
        AppSettings.SetSetting("engineer", "");
        AppSettings.SetSetting("default_contractor_id", "");        
        AppSettings.SetSetting("last_cert_synced", "");
        AppSettings.SetSetting("last_updated", "");

        // reset device id as well
        Globals.DeviceId = Guid.NewGuid().ToString();
        AppSettings.SetSetting("device_id", Globals.DeviceId);
        
        // The logout is also started without being awaited, so ClearDevice returns before the
        // login page is shown.
        DoLogout();
    }

    public async void Clear_Click(object sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;
        
        if (await App.Instance.DisplayAlert("Warning", "This will remove all local data for the IxsaNia app", "Yes, delete my data", "No, keep my data"))
        {
            if (await App.Instance.DisplayAlert("Are you sure?", "You won't be able to retrieve any data that has not synced with the cloud", "I don't need my data anymore", "I've changed my mind"))
            {
                ClearDevice();
            }
        }

        Clicked = false;
    }

    private async void Subscription_Click(object? sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;
        
        // The comparison is case-sensitive, so only "True" counts as trial mode. Trial users get
        // the in-app subscription page as a modal.
        if (AppSettings.GetSetting("trial_mode") == "True")
            await Navigation.PushModalAsync(new Views.Account.Subscriptions(true));
        else
        {
            // An account flagged is_paypal (in any letter case) is handled outside the app, so the
            // handler shows a notice and stops.
            if (AppSettings.GetSetting("is_paypal").Equals("true", StringComparison.CurrentCultureIgnoreCase))
            {
                await App.Instance.DisplayAlert("Manage Subscription",
                    "This account is managed by your company admin via the Management Web Portal.", "OK");
                Clicked = false;
                return;
            }
            
            // Each platform opens its own subscription page. On a platform not listed here,
            // nothing opens.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("https://apple.co/2Th4vqI"));
            else if (DeviceInfo.Platform == DevicePlatform.WinUI)
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("https://account.microsoft.com/services/"));
            else if (DeviceInfo.Platform == DevicePlatform.Android)
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("https://play.google.com/store/account/subscriptions"));
        }

        Clicked = false;
    }

    private async void Logout_Click(object? sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;
        
        if (await App.Instance.DisplayAlert("", "Are you sure you want to log out?", "Yes", "No"))
        {
            DoLogout();
        }

        Clicked = false;
    }

    /// <summary>
    /// Logs the user out first, then replaces the root page with the login page on the main thread,
    /// because a caller may not be on it.
    /// </summary>
    static async void DoLogout()
    {
        await UserManager.LogUserOut(true);
        await MainThread.InvokeOnMainThreadAsync(() => App.Instance.Page = new Views.Account.LoginNew());
    }

    static async void DoClearCheckIn()
    {
        await UserManager.CheckUserIn(Utility.GetDeviceInfo(), CheckinAction.CLEAR_DEVICE);
    }

    public async void ChangePassword_Click(object sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;
        
        await Navigation.PushModalAsync(new Views.Account.ChangePassword(false));

        Clicked = false;
    }

    async void DeviceIDTapped(object? sender, TappedEventArgs e)
    {
        NoClicksDevice++;
        if (NoClicksDevice == 1)
        {
            Timer.StartTimer(TimeSpan.FromSeconds(2), (s, b) =>
            {
                NoClicksDevice = 0;
            }, false);
        }

        // Three taps within the timer window ask for confirmation. When confirmed, a new GUID is
        // written to the view model, the stored setting and Globals together, so all three keep
        // the same id.
        if (NoClicksDevice == 3)
        {
            if (await App.Instance.DisplayAlert("Warning",
                    "Are you sure you want to reset your device ID?", "Yes", "No"))
            {
                NoClicks = 0;
                ViewModel.DeviceID = Guid.NewGuid().ToString();
                AppSettings.SetSetting("device_id", ViewModel.DeviceID);
                Globals.DeviceId = ViewModel.DeviceID;
            }
        }
    }

    private async void Rysync_Click(object? sender, EventArgs e)
    {
        if (Clicked) return;
        Clicked = true;
        
        if (await App.Instance.DisplayAlert("Are you sure you want to resync all data?",
                "This will reset your 'Device ID', which is used by the cloud to determine which device has synced which data, so the cloud will think this is a new device.", "Yes", "No"))
        {
            // Resync first replaces the device id everywhere it is held, then syncs the page under
            // the new id.
            Globals.DeviceId = Guid.NewGuid().ToString();
            AppSettings.SetSetting("device_id", Globals.DeviceId);
            ViewModel.DeviceID = Globals.DeviceId;
            
            await Helpers.SyncHelper.PerformPageSync();
        }
        
        // Clicked is cleared by a one-second timer whether or not the user confirmed, so taps in
        // that second are still ignored.
        Timer.StartTimer(TimeSpan.FromSeconds(1), () =>
        {
            Clicked = false;
        },false);
    }
}
