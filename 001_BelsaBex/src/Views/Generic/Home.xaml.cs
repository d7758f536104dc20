/*
 * Runs the app's home screen. On construction it sets lockout and trial banners from stored
 * settings. Each time the page appears it checks free storage, then, when the last check-in is
 * over 20 minutes old, checks the user in on a background task; that check-in may start a cloud
 * sync, offer a sync prompt, or replace the root page with the logout, password or subscription
 * screens. On Android and iOS it also rewrites backslash separators in stored contractor, engineer
 * and observation file paths inside one database transaction. The SkipAppearing flag is shared by
 * these paths so that closing a modal or alert opened here does not rerun the appearing work.
 */
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Helpers;
using BelsaBex.TransferModels;
using BelsaBex.ViewModels;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Generic;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Home
{
    /// <summary>
    /// Set before modals or alerts are shown so that OnAppearing returns early when Home shows
    /// again.
    /// </summary>
    private bool SkipAppearing;

    private readonly HomeViewModel ViewModel = new();

    public Home()
    {
        InitializeComponent();

        // Both flags start false, and at most one is raised below from the values a previous
        // check-in stored.
        ViewModel.LockoutActive = false;
        ViewModel.LockoutWarning = false;

        version_label.Text = NotifyBase.Version;

        // A pending password change wins: when change_password is "true" the lockout setting is
        // not read, and the root page is replaced with the change-password screen.
        if (AppSettings.GetSetting("change_password") == "true")
        {
            PushChangePassword();
        }
        else if (AppSettings.GetSetting("lockout") == "warning")
        {
            ViewModel.LockoutWarning = true;
        }
        else if (AppSettings.GetSetting("lockout") == "lockout")
        {
            ViewModel.LockoutActive = true;
        }

        // Assigned after the flags are set, so the first binding pass already sees them.
        BindingContext = ViewModel;

        CheckTrialMode();
    }

    /// <summary>
    /// Shows the four trial labels only when trial_mode is exactly "True" (a case-sensitive match)
    /// and an expiry is stored. If the expiry text does not parse, label visibility is left as it
    /// was.
    /// </summary>
    private void CheckTrialMode()
    {
        var trialexpiry = AppSettings.GetSetting("expiry");
        if (AppSettings.GetSetting("trial_mode") == "True" && !string.IsNullOrEmpty(trialexpiry))
        {
            // On iOS the first two labels are animated to a translation of (their current X, 20).
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                triallabel1.TranslateTo(triallabel1.X, 20);
                triallabel2.TranslateTo(triallabel2.X, 20);
            }

            if (DateTime.TryParse(trialexpiry, out var expiry))
            {
                triallabel1.IsVisible = true;
                triallabel2.IsVisible = true;
                triallabel3.IsVisible = true;
                triallabel4.IsVisible = true;

                var expdate = expiry - DateTime.Now;
                // Days are rounded up and capped at 7. An expiry 2.3 days away shows "TRIAL MODE 3
                // DAYS LEFT" and one 30 days away shows 7. An expiry half a day past gives a
                // ceiling of -0, which shows as 0.
                var expdays = (int)Math.Ceiling(expdate.TotalDays);

                if (expdays > 7)
                {
                    expdays = 7;
                }

                var sexpiry = $"TRIAL MODE {expdays} DAYS LEFT";

                triallabel1.Text = sexpiry;
                triallabel2.Text = sexpiry;
                triallabel3.Text = sexpiry;
                triallabel4.Text = sexpiry;
            }
        }
        else
        {
            triallabel1.IsVisible = false;
            triallabel2.IsVisible = false;
            triallabel3.IsVisible = false;
            triallabel4.IsVisible = false;
        }
    }

    /// <summary>
    /// The storage check is awaited first. The check-in and the optional sync then run on a
    /// background task, and that task is awaited before the path repair starts.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // This return does not clear the flag.
        if (SkipAppearing)
        {
            return;
        }

        //Check storage space
        await CheckStorage();

        LogManager.AddAction("Home appeared");

        // Read once, before the background task starts. "Yes" enables the automatic sync; an empty
        // value or "No" enables the weekly sync prompt.
        string auto = AppSettings.GetSetting("auto_cloud_sync");

        // DoCheckIn contacts the server only when the last check-in is over an hour old. At, say,
        // 30 minutes it returns true without a call, so an automatic sync can still start.
        if (AppSettings.LastCheckin < DateTime.Now.AddMinutes(-20))
        {
            await Task.Run(async () =>
            {
                var check_result = await DoCheckIn();

                // An automatic sync needs a successful check-in, the "Yes" setting, no sync in the
                // last 20 minutes and no failed sync in the last 10. RunSync is not awaited, so
                // this task ends without waiting for it.
                if (check_result && auto == "Yes")
                {
                    //ONLY DO IT IF LAST NOT CHECKED FOR 20mins
                    if (AppSettings.LastSync < DateTime.Now.AddMinutes(-20))
                    {
                        //IF FAILED SYNC 10MINS AGO, WAIT
                        if (AppSettings.LastFailedSync < DateTime.Now.AddMinutes(-10))
                        {
                            RunSync();
                        }
                    }
                }
                else
                {
                    // Reached when the check-in returned false or auto sync is not "Yes". Only an
                    // empty or "No" setting leads on to the prompt, so a failed check-in with
                    // "Yes" does nothing.
                    if (auto == "" || auto == "No")
                    {
                        var last_sync_check = AppSettings.GetSetting("last_sync_check");

                        // "NEVER" turns the prompt off. An empty value becomes the minimum date,
                        // so a user who has never been asked counts as over seven days overdue and
                        // sees the prompt.
                        if (last_sync_check != "NEVER")
                        {
                            if (String.IsNullOrEmpty(last_sync_check))
                            {
                                last_sync_check = "0001-01-01 00:00:00";
                            }

                            var last_sync_check_date = DateTime.Parse(last_sync_check);

                            if (last_sync_check_date < DateTime.Now.AddDays(-7))
                            {
                                // Navigation is sent to the main thread because this code runs
                                // inside Task.Run.
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    SkipAppearing = true;
                                    await Navigation.PushModalAsync(new SyncPrompt());
                                });
                            }
                        }
                    }
                }
            });

            // The path repair runs only on Android and iOS, and only after the 20-minute gate
            // above has passed.
            if (DeviceInfo.Platform == DevicePlatform.Android ||
                DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // The three repairs run between BeginTransaction and the Commit below. A path such
                // as logos\a.png becomes logos/a.png.
                LogManager.AddAction("Updating contractor logos");

                //Fix contractor logos using wrong separator - bug fix 27/04/23
                AppSettings.Database.BeginTransaction();

                // Only rows whose logo_url contains a backslash are selected. ToList materialises
                // them before the loop saves each one.
                var contractors = (from p in AppSettings.Database.Table<Models.contractor>()
                    where p.logo_url != null
                    where p.logo_url.Contains("\\")
                    select p).ToList();

                foreach (var contractor in contractors)
                {
                    if (contractor.logo_url != null)
                    {
                        LogManager.AddAction("updating " + contractor.logo_url + " to " +
                                             contractor.logo_url.Replace("\\", "/"));

                        contractor.logo_url = contractor.logo_url.Replace("\\", "/");
                        contractor.Save(true, true);
                    }
                }

                // Engineers and observations get the same replacement on signature_url and
                // photo_url.
                LogManager.AddAction("Updating engineer signatures");
                //Fix engineer signatures using wrong separator - bug fix 27/04/23
                var engineers = (from p in AppSettings.Database.Table<Models.engineer>()
                    where p.signature_url != null
                    where p.signature_url.Contains("\\")
                    select p).ToList();

                foreach (var engineer in engineers)
                {
                    if (engineer.signature_url != null)
                    {
                        LogManager.AddAction("updating " + engineer.signature_url + " to " +
                                             engineer.signature_url.Replace("\\", "/"));
                        engineer.signature_url = engineer.signature_url.Replace("\\", "/");
                        engineer.Save(true, true);
                    }
                }

                LogManager.AddAction("Updating observation photos");

                //Fix observation photos using wrong separator - bug fix 27/04/23
                var observations = (from p in AppSettings.Database.Table<Models.observation>()
                    where p.photo_url != null
                    where p.photo_url.Contains("\\")
                    select p).ToList();

                foreach (var observation in observations)
                {
                    if (observation.photo_url != null)
                    {
                        LogManager.AddAction("updating " + observation.photo_url + " to " +
                                             observation.photo_url.Replace("\\", "/"));
                        observation.photo_url = observation.photo_url.Replace("\\", "/");
                        observation.Save(true, true);
                    }
                }

                AppSettings.Database.Commit();
            }
        }

        LogManager.AddAction("Home appeared ended");
    }

    /// <summary>
    /// Always returns true. Free MB comes from MainActivity.Instance.AvailableSpace divided twice
    /// by 1024, so 52,428,800 bytes gives 50. Under 100 MB, when a drive is reported, it logs that
    /// first drive's own free space and awaits a warning alert. SkipAppearing is held true during
    /// the alert and set false afterwards, whatever its earlier value.
    /// </summary>
    private async Task<bool> CheckStorage()
    {
        var freeSpaceCheck = System.IO.DriveInfo.GetDrives()
            .FirstOrDefault();

        var freeSpaceMB = MainActivity.Instance.AvailableSpace / 1024 / 1024;

        // Convert total size from bytes to megabytes (MB)
        var megabytes = freeSpaceMB;

        // Display the total size
        if (megabytes < 100 && freeSpaceCheck != null)
        {
            SkipAppearing = true;

            LogManager.AddAction("Drive only has " + freeSpaceCheck.AvailableFreeSpace / 1024 / 1024 + "MB free");

            await App.Instance.DisplayAlert("Warning",
                "Your storage has less than 100MB of space left. If you run out of storage it may fail to save certificate data and PDFs.",
                "OK");
        }

        SkipAppearing = false;

        return true;
    }

    //Runs a sync - only done once every 20m to avoid database locks
    private async void RunSync()
    {
        LogManager.AddAction("Run Sync Home");

        // The progress modal is pushed on the main thread because RunSync is called from the
        // background task. The modal stays up until the full sync returns.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Navigation.PushModalAsync(new SyncProgress("Synchronising data with the cloud..."));
        });

        var result = await SyncHelper.RunFullSyncV2();

        // An unauthorised result logs the user out. Any other non-success stamps LastFailedSync,
        // which holds off the next automatic sync for 10 minutes.
        if (result.Status == SynnStatus.Unauthorised)
        {
            DoLogout();
        }
        else if (result.Status != SynnStatus.Success)
        {
            AppSettings.LastFailedSync = DateTime.Now;
        }

        LogManager.AddAction("Run Sync End");

        // After "Syncing ended" is shown and a 500 ms pause, SkipAppearing is set before the modal
        // is popped, so Home showing again starts no new check-in. The returned value is unused.
        var succ = await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Task.Run(async () => { await SyncProgress.SetText("Syncing ended"); });

            await Task.Delay(500);

            SkipAppearing = true;

            Focus();
            await Navigation.PopModalAsync();

            return true;
        });
    }

    /// <summary>
    /// Returns false when the reply logs the user out, locks them out or sends them to
    /// subscriptions, which blocks the automatic sync in OnAppearing. Otherwise it returns true,
    /// including when no call is made because the last check-in is under an hour old.
    /// </summary>
    private async Task<bool> DoCheckIn()
    {
        // Captured before any case below sets trial_mode to "false", so the expiry message can
        // tell a trial from a paid subscription.
        var was_trial = AppSettings.GetSetting("trial_mode") == "True";

        if (DateTime.Now.AddHours(-1) > AppSettings.LastCheckin)
        {
            LogManager.AddAction("Starting check in");

            var resp = await UserManager.CheckUserIn(Utility.GetDeviceInfo(), CheckinAction.NO_ACTION);

            // The reply is handled on the main thread because it changes labels, view model flags
            // and pages. LastCheckin is stamped for every reply, so both time gates restart even
            // after a logout.
            return await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                UpdateTimes();
                CheckTrialMode();

                AppSettings.LastCheckin = DateTime.Now;

                switch (resp)
                {
                    // A clean reply clears the stored lockout and password flags, so the
                    // constructor will not raise them again on the next launch.
                    case CheckinAction.NO_ACTION:
                        AppSettings.SetSetting("lockout", "");
                        AppSettings.SetSetting("change_password", "false");
                        ViewModel.LockoutActive = false;
                        ViewModel.LockoutWarning = false;
                        break;

                    case CheckinAction.LOGOUT_REQUIRED:
                        AppSettings.SetSetting("trial_mode", "false");
                        DoLogout();
                        return false;

                    case CheckinAction.INVALID_ACCESSKEY:
                        AppSettings.SetSetting("trial_mode", "false");
                        DoLogout();
                        return false;

                    // Stored as well as acted on, so the constructor reopens the password screen
                    // on each launch until a clean reply clears the flag.
                    case CheckinAction.CHANGE_PASSWORD:
                        AppSettings.SetSetting("change_password", "true");
                        PushChangePassword();
                        break;

                    case CheckinAction.LOCKOUT_WARNING:
                        AppSettings.SetSetting("lockout", "warning");
                        ViewModel.LockoutWarning = true;
                        ViewModel.LockoutActive = false;
                        break;

                    // An active lockout returns false and keeps Home shown with the lockout flag
                    // raised; the user is not logged out.
                    case CheckinAction.LOCKOUT_ACTIVE:
                        AppSettings.SetSetting("lockout", "lockout");
                        ViewModel.LockoutActive = true;
                        ViewModel.LockoutWarning = false;
                        return false;

                    case CheckinAction.SEATING_REQUIRED:
                        AppSettings.SetSetting("trial_mode", "false");

                        await App.Instance.DisplayAlert("Logging you out",
                            "You are not seated in this subscription, please contact an administrator", "OK");

                        DoLogout();

                        return false;

                    // When is_paypal is "true" in any letter case, the user is sent to the web
                    // portal and logged out, and the switch then reaches the final return true.
                    // Otherwise trial_mode is cleared and ShowSubscriptions runs.
                    case CheckinAction.SUBSCRIPTION_NEEDED:

                        if (AppSettings.GetSetting("is_paypal").Equals("true", StringComparison.CurrentCultureIgnoreCase))
                        {
                            await App.Instance.DisplayAlert("Subscription Needed",
                                "Your subscription has expired, your account is currently managed by PayPal via the web portal. Please log into the web portal and update your subscription",
                                "OK");
                            
                            DoLogout();
                        }
                        else
                        {
                            if (was_trial)
                            {
                                await App.Instance.DisplayAlert("Subscription Needed",
                                    "Your free trial has expired", "OK");
                            }
                            else
                            {
                                await App.Instance.DisplayAlert("Subscription Needed",
                                    "Your subscription has expired", "OK");
                            }

                            AppSettings.SetSetting("trial_mode", "false");

                            ShowSubscriptions();

                            return false;
                        }

                        break;
                }

                return true;
            });
        }

        LogManager.AddAction("end check in");

        return true;
    }

    /// <summary>
    /// Uses the same round-up and cap of 7 as CheckTrialMode but leaves label visibility alone. It
    /// runs whenever an expiry is stored, whatever trial_mode holds.
    /// </summary>
    private void UpdateTimes()
    {
        if (!string.IsNullOrEmpty(AppSettings.GetSetting("expiry")))
        {
            var date = DateTime.Parse(AppSettings.GetSetting("expiry"));

            var ti = (date - DateTime.Now);

            var expdays = (int)Math.Ceiling(ti.TotalDays);

            if (expdays > 7)
            {
                expdays = 7;
            }

            string sexpiry =
                string.Format("TRIAL MODE " + expdays + " DAYS LEFT");

            triallabel1.Text = sexpiry;
            triallabel2.Text = sexpiry;
            triallabel3.Text = sexpiry;
            triallabel4.Text = sexpiry;
        }
    }

    /// <summary>
    /// Shows its own alert, so after an expired check-in the user sees two alerts in a row before
    /// the subscriptions page becomes the root page.
    /// </summary>
    private static async void ShowSubscriptions()
    {
        await App.Instance.DisplayAlert("Subscription Expired",
            "Your subscription has been canceled or has expired.", "OK");

        App.Instance.Page = new Account.Subscriptions(false);
    }

    /// <summary>
    /// Logs out first, then on the main thread shows the logged-out alert with SkipAppearing held
    /// true, and finally sets the login page as root. Callers do not await it, so their following
    /// code may run before the logout finishes.
    /// </summary>
    private async void DoLogout()
    {
        await UserManager.LogUserOut(false);

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            SkipAppearing = true;
            await App.Instance.DisplayAlert("",
                "You have been logged out of your account. This could be due to logging in on another device with the same account",
                "OK");
            SkipAppearing = false;

            App.Instance.Page = new Account.LoginNew();
        });
    }

    private static void PushChangePassword()
    {
        App.Instance.Page = new Account.ChangePassword(true);
    }

    /// <summary>
    /// Each tap handler replaces the app's root page with the chosen screen rather than pushing
    /// onto Home's stack. A new certificate starts with Version "18.2".
    /// </summary>
    private void NewClick(object sender, TappedEventArgs e)
    {
        App.Instance.Page = new CertificateShell(new Models.certificate { Version = "18.2" });
    }

    private void MyCertificatesClick(object sender, TappedEventArgs e)
    {
        App.Instance.Page = new CertificateList();
    }

    private void AccountClick(object sender, TappedEventArgs e)
    {
        App.Instance.Page = new Settings.Account();
    }

    private void SettingsClick(object sender, TappedEventArgs e)
    {
        App.Instance.Page = new Settings.Settings();
    }

    private void ClientClick(object sender, TappedEventArgs e)
    {
        App.Instance.Page = new Settings.Clients(false, null);
    }

    private void InstallationClick(object sender, TappedEventArgs e)
    {
        App.Instance.Page = new Settings.Installations(false, null);
    }

    private void ContractorsClick(object sender, TappedEventArgs e)
    {
        App.Instance.Page = new Settings.Contractors(false, null);
    }

    private void EngineersClick(object sender, TappedEventArgs e)
    {
        App.Instance.Page = new Settings.Engineers(false, null, false);
    }

    private void HelpClick(object sender, TappedEventArgs e)
    {
        // Links open through Launcher without being awaited, so the handler returns at once.
        Launcher.OpenAsync(new Uri("https://www.vendor.example/support/"));
    }

    private void MoreAppsClick(object sender, TappedEventArgs e)
    {
        // The store link depends on the platform; on any other platform the tap does nothing.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            Launcher.OpenAsync(new Uri("itms://itunes.apple.com/gb/developer/example-vendor-co/id000000000"));
        }
        else if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/dev?id=0000000000000000000"));
        }
        else if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            Launcher.OpenAsync(new Uri("ms-windows-store://publisher/?name=Example Vendor Co"));
        }
    }

    private void WebsiteClick(object sender, TappedEventArgs e)
    {
        Launcher.OpenAsync(new Uri("http://www.vendor.example/"));
    }

    private void SupportClick(object sender, TappedEventArgs e)
    {
        // The support email subject carries the platform and app version taken from
        // Utility.GetDeviceInfo.
        var my = Utility.GetDeviceInfo();
        Launcher.OpenAsync(new Uri("mailto:support@vendor.example?subject=Support request from IxsaNia App - " +
                                   my.Platform + " app v" + my.AppVersion));
    }

    private void VisitAppStore_Click(object sender, TappedEventArgs e)
    {
    }
}
