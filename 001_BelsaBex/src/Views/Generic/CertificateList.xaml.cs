/*
 * Shows the user's certificates in a sortable, paged list and turns a tap on a row into a picker
 * of actions: open, copy, convert between EIC and EICR forms, delete, take ownership, view a sync
 * error, or download missing data. When the page appears it may start a background cloud sync or
 * show a sync reminder, and it reloads the list unless told not to. Three flags shared by the
 * handlers coordinate this: Clicked blocks repeated taps, SkipAppearing stops OnAppearing work
 * while modals and alerts open and close, and DoNotRefreshList stops the list reloading under a
 * pending picker or alert. Data loading and syncing run on worker threads, and UI steps are sent
 * back through MainThread.
 */
using AutoMapper;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Controls;
using IxsaNia.Controls;
using BelsaBex.Controls;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using BelsaBex.ViewModels.Generic;
using UpdateManager = BelsaBex.Helpers.UpdateManager;

namespace BelsaBex.Views.Generic
{
  public partial class CertificateList : ContentPage, ISyncablePage
  {
    /// <summary>
    /// Set by the first tap on Add so that a second tap before the page changes does not start
    /// another new certificate; nothing in this page clears it.
    /// </summary>
    public bool NewCertClicked = false;
    /// <summary>
    /// When true, OnAppearing skips the list reload. Handlers set it before showing a picker or
    /// alert, and several action methods clear it when they finish.
    /// </summary>
    public bool DoNotRefreshList = false;

    /// <summary>
    /// Holds the list, search, sort and paging state, and is the page's binding context.
    /// </summary>
    readonly CertificateListViewModel ViewModel = new();
    /// <summary>
    /// Re-entrancy guard for taps; each handler that checks it also clears it on its own exit
    /// paths.
    /// </summary>
    private bool Clicked = false;
    /// <summary>
    /// When true, OnAppearing returns right after the base call, so it neither syncs nor reloads.
    /// </summary>
    private bool SkipAppearing = false;
    /// <summary>
    /// Counts taps on the hidden log trigger during a two-second window; see ViewLogs.
    /// </summary>
    private int tap_count = 0;

    public CertificateList()
    {
      InitializeComponent();
      // Descriptive sort labels for the view model; the column headers use their own short keys
      // instead (see SortList_Tapped).
      ViewModel.OrderByValues = new()
      {
        "Created",
        "Certificate Reference",
        "UID",
        "Client",
        "Installation",
        "Type",
        "Status",
        "Last Updated"
      };

      // Only the exact setting "Yes" counts as on; any other value, including empty, shows OFF.
      if (AppSettings.GetSetting("auto_cloud_sync") == "Yes")
      {
        ViewModel.SyncStatus = "ON";
      }
      else
      {
        ViewModel.SyncStatus = "OFF";
      }
      BindingContext = ViewModel;
      title_label.Text = "Certificates";
      Globals.SetKeyboard(Content);
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();

      // Popping a modal this page pushed raises OnAppearing again, and returning here keeps a
      // running sync or picker flow from starting a second sync or reload.
      if (SkipAppearing)
        return;
      var auto_sync = AppSettings.GetSetting("auto_cloud_sync");
      if (auto_sync == "Yes")
      {
        // Auto sync needs the last sync to be over 20 minutes old and the last failure over 10
        // minutes old. For example, with LastSync at 9:00 and LastFailedSync at 9:25, nothing runs
        // at 9:30, but at 9:36 both checks pass.
        if (AppSettings.LastSync < DateTime.Now.AddMinutes(-20))
        {
          if (AppSettings.LastFailedSync < DateTime.Now.AddMinutes(-10))
          {
            // DoSync is async void, so this only starts it; OnAppearing carries on, and the
            // refresh below runs alongside the sync.
            Task.Run(() => DoSync());
          }
        }
      }
      else if (auto_sync == "" || auto_sync == "No")
      {
        //sync is set to off, check when last prompted
        var lastPromptedAt = AppSettings.GetSetting("last_sync_check");
        // "NEVER" turns the reminder off. An empty value becomes the earliest date, so the prompt
        // shows on the first visit.
        if (lastPromptedAt != "NEVER")
        {
          if (string.IsNullOrEmpty(lastPromptedAt))
            lastPromptedAt = "0001-01-01 00:00:00";

          // DateTime.Parse throws on text it cannot read, so the stored value must be a parseable
          // date. A reminder last shown eight days ago opens SyncPrompt, and one shown three days
          // ago does not.
          if (DateTime.Parse(lastPromptedAt) < DateTime.Now.AddDays(-7))
          {
            //if sync has never been used or it is 7 or more days since prompted,
            //prompt them to sync again
            MainThread.BeginInvokeOnMainThread(async () =>
            {
              await Navigation.PushModalAsync(new SyncPrompt());
            });
          }
        }
      }

      // The reload runs on a worker thread; Refresh marshals its own UI steps.
      if (DoNotRefreshList == false)
      {
        Task.Run(() => Refresh());
      }
    }

    /// <summary>
    /// Shows the loading state, clears sort and search, reloads every certificate with its client
    /// data, then marks the header and calls Loading on the main thread. SyncComplete also calls
    /// it.
    /// </summary>
    private async void Refresh()
    {
      await MainThread.InvokeOnMainThreadAsync(() =>
      {
        OnLoading();
      });

      // Sort and search are cleared before the new list is assigned, so the fresh data starts with
      // neither. With OrderBy empty, ShowSortColumn marks Last Updated with ▼.
      ViewModel.OrderBy = "";
      ViewModel.Search = "";
      ViewModel.OriginalCertificates = certificate.GetCertificatesWithClientData();

      await MainThread.InvokeOnMainThreadAsync(async () =>
      {
        ShowSortColumn();
        await Loading();
      });
    }

    protected override void OnSizeAllocated(double width, double height)
    {
      base.OnSizeAllocated(width, height);
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
    }

    #region Events
    /// <summary>
    /// The automatic sync started from OnAppearing and TakeOwnership. SkipAppearing stays set from
    /// before the progress modal is pushed until after it is popped, so that pop does not start
    /// another sync.
    /// </summary>
    private async void DoSync()
    {
      LogManager.AddAction("Start auto sync on cert list");

      SkipAppearing = true;

      await MainThread.InvokeOnMainThreadAsync(async () =>
      {
        await Navigation.PushModalAsync(new SyncProgress("Synchronising data with the cloud..."));
      });

      // The progress callback is empty; the modal's text is changed through the static
      // SyncProgress.SetText calls.
      var result = await SyncHelper.RunFullSyncV2((s, e) =>
      {
      });

      // Any status other than Success stamps LastFailedSync, which holds off auto sync for 10
      // minutes in OnAppearing.
      if (result.Status != SynnStatus.Success)
      {
        AppSettings.LastFailedSync = DateTime.Now;
      }

      await MainThread.InvokeOnMainThreadAsync(async () =>
      {
        // The final text is set on a worker thread, and the half-second delay keeps it visible
        // before the modal is popped.
        await Task.Run(async () =>
        {

          await SyncProgress.SetText("Syncing ended");
        });
        await Task.Delay(500);
        Focus();
        await Navigation.PopModalAsync();
        return true;
      });

      // Cleared only after the pop has finished, so the OnAppearing the pop raises has already
      // been skipped.
      SkipAppearing = false;

      // An Unauthorised result ends the session locally; DoLogout(false) explains the logout to
      // the user.
      if (result.Status == SynnStatus.Unauthorised)
        DoLogout(false);

      LogManager.AddAction("Auto sync finished");
    }

    private void Home_Clicked(object sender, EventArgs e)
    {
      if (Clicked)
        return;

      // The page swap below is synchronous, so Clicked is released as soon as Home is in place.
      Clicked = true;

      App.Instance.Page = new Home();

      Clicked = false;
    }

    /// <summary>
    /// Logs out through UserManager, then on the main thread replaces the app's page with the login
    /// page. When tellServer is false it first tells the user the logout may come from a login on
    /// another device.
    /// </summary>
    private static async void DoLogout(bool tellServer = false)
    {
      await UserManager.LogUserOut(tellServer);
      MainThread.BeginInvokeOnMainThread(async () =>
      {
        if (!tellServer)
          await App.Instance.DisplayAlert("", "You have been logged out of your account. This could be due to logging in on another device with the same account", "OK");

        App.Instance.Page = new Views.Account.LoginNew();
      });
    }

    private async void Logout_Clicked(object sender, TappedEventArgs e)
    {
      if (Clicked)
        return;
      Clicked = true;
      // Keeps the list from reloading while the confirmation is shown; both flags are cleared
      // whatever the answer.
      DoNotRefreshList = true;
      AppSettings.PlayPrompt();
      var logout = await App.Instance.DisplayAlert("", "Are you sure you want to log out?", "Yes", "No");
      if (logout)
      {
        await Task.Run(() => DoLogout(true));
      }
      DoNotRefreshList = false;
      Clicked = false;
    }

    private void Logs_Clicked(object sender, EventArgs e)
    {
      Navigation.PushModalAsync(new ViewLogs());
    }

    private void Settings_Clicked(object sender, EventArgs e)
    {
      if (Clicked)
        return;

      Clicked = true;

      App.Instance.Page = new Views.Settings.Settings();
    }

    private void Delete_Clicked(object sender, EventArgs e)
    {
      // Each tap flips the view model's IsEditing flag.
      ViewModel.IsEditing = !ViewModel.IsEditing;
    }

    /// <summary>
    /// Builds the list of allowed actions from the certificate's state, shows them in a picker, and
    /// sends the chosen one to its method. Nothing opens while a sync is running.
    /// </summary>
    private async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
    {
      if (e.SelectedItem != null)
      {
        if (Clicked)
          return;

        Clicked = true;

        if (SyncHelper.IsSyncing)
        {
          await App.Instance.DisplayAlert("", "App is currently syncing. Please wait a few moments for it to finish before opening a certificate.", "OK");
          Clicked = false;
          return;
        }
        try
        {
          var cert = (certificate)e.SelectedItem;

          var actions = new List<string>();
          // A certificate with MissingData offers only the download, plus View Sync Error if it
          // has a sync error.
          if (!cert.MissingData)
          {
            actions.Add("Open Certificate");
            actions.Add("Copy Certificate");
            actions.Add("Delete Certificate");

            if (((certificate)e.SelectedItem).IsReassigned)
            {
              actions.Add("Take Ownership");
            }

            // MW certificates get no conversions. A certificate at version 18.2 gets only the A2
            // copy of the other form, so an 18.2 EICR offers "Copy to EIC A2". Other versions get
            // both A2 copies unless they are emergency lighting, plus the A1/Obsolete copy of the
            // other form, so a non-18.2 EIC offers EIC A2, EICR A2 and EICR A1/Obsolete.
            if (cert.type != CertificateType.MW)
            {
              if (cert.Version == "18.2")
              {
                //show copy/create EIC/EICR A2
                if (cert.type == CertificateType.EICR || cert.type == CertificateType.DEICR)
                {
                  actions.Add("Copy to EIC A2");
                }
                else if (cert.type == CertificateType.EIC || cert.type == CertificateType.DEIC)
                {
                  actions.Add("Copy to EICR A2");
                }
              }
              else
              {
                if (!cert.IsEmergencyLighting)
                {
                  actions.Add("Copy to EIC A2");
                  actions.Add("Copy to EICR A2");
                }
                if (cert.type == CertificateType.EICR || cert.type == CertificateType.DEICR)
                {
                  actions.Add("Copy to EIC A1/Obsolete");
                }
                else if (cert.type == CertificateType.EIC || cert.type == CertificateType.DEIC)
                {
                  actions.Add("Copy to EICR A1/Obsolete");
                }

              }
            }
          }
          else
          {
            actions.Add("Download Certificate Data");
          }

          if (cert.SyncError)
          {
            actions.Add("View Sync Error");
          }
          // Both flags are set before the picker opens. A cancel (index below zero) clears them
          // and Clicked.
          DoNotRefreshList = true;
          SkipAppearing = true;

          App.Instance.OpenPickerAsync("Please select an option", actions, (s, i) =>
            {
              if (i < 0)
              {
                DoNotRefreshList = false;
                Clicked = false;
                SkipAppearing = false;
                return;
              }

              // The index points into actions, so each string compared below must match the one
              // added above exactly.
              var action = actions[i];

              if (action == "Open Certificate")
              {
                OpenCertificate(cert);
              }
              else if (action == "Copy Certificate")
              {
                CopyCertificate(cert);
              }
              else if (action == "Delete Certificate")
              {
                DeleteCertificate(cert);
              }
              else if (action == "Take Ownership")
              {
                TakeOwnership(cert);
              }
              else if (action == "Copy to EIC A2" || action == "Copy to EIC A1/Obsolete")
              {
                CopyCertificateToEIC(cert, action);
              }
              else if (action == "Copy to EICR A2" || action == "Copy to EICR A1/Obsolete")
              {
                CopyCertificateToEICR(cert, action);
              }
              else if (action == "View Sync Error")
              {
                ViewSyncError(cert);
              }
              else if (action == "Download Certificate Data")
              {
                DownloadCertificateData(cert);
              }
              // Only SkipAppearing is cleared here; DoNotRefreshList is left to the action
              // methods.
              SkipAppearing = false;
            });
        }
        catch (Exception ex)
        {
          await App.Instance.DisplayAlert("Error", ex.Message, "OK");
        }
        Clicked = false;
      }
    }

    /// <summary>
    /// Fetches the certificate's data by ExternalReference, maps it through an AutoMapper
    /// configuration built by UpdateManager, applies it to the local certificate, and then confirms
    /// the download with the service. On failure it flags and saves the certificate, so the next
    /// picker offers View Sync Error. FinishSync and the modal pop run in both branches.
    /// </summary>
    private async void DownloadCertificateData(certificate cert)
    {
      await MainThread.InvokeOnMainThreadAsync(async () =>
      {
        await Navigation.PushModalAsync(new SyncProgress("Syncing certificates..."));
      });

      // A null ExternalReference is sent as an empty string.
      WSResult DLResult = await DataService.DownloadCertData(cert.ExternalReference ?? "", false);

      if (DLResult != null && DLResult.status == WSResultStatus.OK)
      {
        AppCertGetResponseDto response = (AppCertGetResponseDto)DLResult.data;

        MapperConfiguration config = new(cfg => UpdateManager.InitialiseMapperConfig(cfg));
        IMapper mapper = config.CreateMapper();

        await SyncProgress.SetText("Updating certificate data...");

        // Because && short-circuits, UpdateCertData runs only when the response has a Certificate.
        // Otherwise result is false and no confirmation is sent.
        var result = response?.Certificate != null && await UpdateManager.UpdateCertData(response.Certificate, mapper, cert);

        if (result)
        {
          await SyncProgress.SetText("Update complete... marking as downloaded...");
          await DataService.ConfirmCertData(new List<string> { cert.ExternalReference ?? "" });
        }
      }
      else
      {
        await SyncProgress.SetText("Download failed...");
        if (cert is not null)
        {
          cert.SyncError = true;
          // When the service returns error data, it is stored as the sync error message and shown
          // for three seconds.
          if (DLResult?.data != null)
          {
            cert.SyncErrorMessage = DLResult.data.ToString() ?? "";
            await SyncProgress.SetText("Download failed..." + DLResult.data.ToString());
            await Task.Delay(3000);
          }
          cert.Save(true, true);
        }
      }

      UpdateManager.FinishSync();

      DoNotRefreshList = false;

      await MainThread.InvokeOnMainThreadAsync(async () =>
      {
        await Task.Run(async () =>
        {
          await SyncProgress.SetText("Sync ended");
        });
        await Task.Delay(500);
        await Navigation.PopModalAsync();
      });
    }

    /// <summary>
    /// Builds the certificate shell on the main thread, makes it the app's page, and dismisses the
    /// loading overlay that callers show with DisplayLoadingAsync beforehand.
    /// </summary>
    private static async void LoadItem(certificate c)
    {
      await MainThread.InvokeOnMainThreadAsync(async () =>
      {
        var cs = new CertificateShell(c);
        App.Instance.Page = cs;
        await App.Instance.DismissLoading();
      });
    }

    /// <summary>
    /// Context-menu delete. After two confirmations it removes the row from both the shown list and
    /// the full list, so it disappears without a reload, then deletes the certificate with
    /// Delete(true).
    /// </summary>
    private async void OnDelete(object sender, EventArgs e)
    {
      AppSettings.PlayPrompt();

      var delete1 = await App.Instance.DisplayAlert("", "Are you sure you want to delete this Certificate/Report?", "Yes", "No");
      if (delete1)
      {
        var delete2 = await App.Instance.DisplayAlert("", "Deleted Certificates are NOT recoverable, Are you still sure you want to delete it?", "Delete", "Keep");
        if (delete2)
        {
          var c = (certificate)((MenuItem)sender).CommandParameter;
          ViewModel.Certificates.Remove(c);
          ViewModel.OriginalCertificates.Remove(c);
          c.Delete(true);
        }
      }
    }

    private void Other_Certs_Clicked(object sender, TappedEventArgs e)
    {
      // Clicked is checked but not set on this path.
      if (Clicked)
        return;

      App.Instance.Page = new OtherCerts();
    }

    private void Add_Clicked(object sender, TappedEventArgs e)
    {
      if (NewCertClicked == false)
      {
        NewCertClicked = true;
        // New certificates start at version 18.2.
        App.Instance.Page = new CertificateShell(new certificate { Version = "18.2" });
      }
    }

    /// <summary>
    /// Manual sync. It refuses while a sync runs, then asks for confirmation. The whole sync is
    /// awaited inside Task.Run, so Clicked stays set until the sync and its result alert are done.
    /// SkipAppearing is cleared in each status branch only after that branch's alert.
    /// </summary>
    private async void Cert_Sync_Clicked(object sender, TappedEventArgs e)
    {
      if (Clicked)
        return;

      Clicked = true;

      if (SyncHelper.IsSyncing)
      {
        await App.Instance.DisplayAlert("", "The app is already currently syncing", "OK");
        Clicked = false;
        return;
      }

      SkipAppearing = true;
      AppSettings.PlayPrompt();

      var sync = await App.Instance.DisplayAlert("", "Are you sure you want to sync?", "Yes", "No");
      if (sync)
      {
        await Task.Run(async () =>
        {
          await MainThread.InvokeOnMainThreadAsync(async () =>
          {
            await Navigation.PushModalAsync(new SyncProgress("Synchronising data with the cloud..."));
          });

          var result = await SyncHelper.RunFullSyncV2((s, e) =>
          {
          });

          await MainThread.InvokeOnMainThreadAsync(async () =>
          {
            await Task.Run(async () =>
            {
              await SyncProgress.SetText("Syncing ended");
            });
            await Task.Delay(500);
            Focus();
            await Navigation.PopModalAsync();
            return true;
          });

          switch (result.Status)
          {
            case SynnStatus.Success:
              await MainThread.InvokeOnMainThreadAsync(async () =>
              {
                await App.Instance.DisplayAlert("Sync Ended", "Your app and the server has completed synchronisation.", "OK");
                SkipAppearing = false;
              });
              break;
            case SynnStatus.Canceled:
              await MainThread.InvokeOnMainThreadAsync(async () =>
              {
                await App.Instance.DisplayAlert("Sync Ended", "Sync canceled, any certificates that completed syncing are saved, anything else will continue to sync next time.", "OK");
                SkipAppearing = false;
              });
              break;
            case SynnStatus.NoInternet:
              await MainThread.InvokeOnMainThreadAsync(async () =>
              {
                await App.Instance.DisplayAlert("Sync Failed", "You have no internet connection at the moment, please try again later", "OK");
                SkipAppearing = false;
              });
              break;
            // No alert here, because DoLogout(false) shows its own message.
            case SynnStatus.Unauthorised:
              {
                SkipAppearing = false;
                DoLogout(false);
                break;
              }
            case SynnStatus.Error:
              await MainThread.InvokeOnMainThreadAsync(async () =>
              {
                // Each error gets its own alert, shown one after another; an empty Errors list
                // gets one generic message.
                if (result.Errors.Count != 0)
                {
                  foreach (var e in result.Errors)
                  {
                    await App.Instance.DisplayAlert("Error", e, "OK");
                  }
                }
                else
                {
                  await App.Instance.DisplayAlert("Error", "There was an issue syncing", "OK");
                }
                SkipAppearing = false;
              });
              break;
          }
        });
      }
      else
      {
        SkipAppearing = false;
      }
      Clicked = false;
    }

    #endregion

    #region Certificate Updates

    /// <summary>
    /// A certificate with HasBeenCopied asks the user to confirm first and names who copied it. The
    /// loading overlay shown before LoadItem is dismissed by LoadItem.
    /// </summary>
    public async void OpenCertificate(certificate cert)
    {
      if (cert.HasBeenCopied)
      {
        SkipAppearing = true;
        var result = await MainThread.InvokeOnMainThreadAsync(async () =>
        {
          return await App.Instance.DisplayAlert("", "This has been copied by " + cert.HasBeenCopyByName + ". are you sure you wish to continue?", "Yes", "No");
        });

        if (result)
        {
          await App.Instance.DisplayLoadingAsync("Loading Certificate...", true);
          LoadItem(cert);
        }
        SkipAppearing = false;
      }
      else
      {
        await App.Instance.DisplayLoadingAsync("Loading Certificate...", true);
        LoadItem(cert);
      }
      DoNotRefreshList = false;
    }

    /// <summary>
    /// Asks for confirmation, loads the certificate's details with LoadDetails(false, true), and
    /// opens the copy that Copy returns in the certificate shell.
    /// </summary>
    public async void CopyCertificate(certificate cert)
    {
      AppSettings.PlayPrompt();

      SkipAppearing = true;
      var copy = await App.Instance.DisplayAlert("", "Are you sure you want to copy this certificate?", "Yes", "No");
      if (!copy) { SkipAppearing = false; return; }

      await App.Instance.DisplayLoadingAsync("Copying Certificate...", true);

      cert.LoadDetails(false, true);

      LoadItem(cert.Copy());

      DoNotRefreshList = false;

      SkipAppearing = false;
    }

    public async void CopyCertificateToEICR(certificate cert, string action)
    {
      AppSettings.PlayPrompt();

      var copy = await App.Instance.DisplayAlert("", "Are you sure you want to create a copy of this certificate as a " + action.Replace("Copy to ", "") + "?", "Yes", "No");
      if (!copy) { SkipAppearing = false; return; }

      await App.Instance.DisplayLoadingAsync("Copying Certificate...", true);
      //Load Details
      cert.LoadDetails(false, true);
      //Copy Cert
      var NewCert = cert.Copy(cert.type != CertificateType.EICR || cert.Version != "18.2");
      //Remove observations
      if (NewCert.observations != null)
      {
        // ToList takes a snapshot, so removing items does not change the collection being looped
        // over.
        foreach (var o in NewCert.observations.ToList())
        {
          NewCert.observations.Remove(o);
        }
      }
      //Make an EICR
      NewCert.type = CertificateType.EICR;
      //Remove Schedules

      if (NewCert.schedules != null)
      {
        foreach (var s in NewCert.schedules.ToList())
        {
          NewCert.schedules.Remove(s);
        }
      }

      // For the A1/Obsolete action, version stays empty for CreateSchedules and NewCert keeps the
      // Version it copied.
      var version = "";
      if (action == "Copy to EICR A2")
      {
        version = NewCert.Version = "18.2";
      }

      await NewCert.CreateSchedules(NewCert.type, version);
      // The new EICR starts with all six design and construction ids set to 0.
      NewCert.con_design1_id = 0;
      NewCert.con_design2_id = 0;
      NewCert.eng_design1_id = 0;
      NewCert.eng_design2_id = 0;

      NewCert.con_construction_id = 0;
      NewCert.eng_con_id = 0;
      NewCert.Save(true, true);
      LoadItem(NewCert);

      DoNotRefreshList = false;

      SkipAppearing = true;
    }

    /// <summary>
    /// Same steps as CopyCertificateToEICR, but it copies with the default Copy(), makes an EIC,
    /// and fills the design and construction ids from the source's inspection ids.
    /// </summary>
    public async void CopyCertificateToEIC(certificate cert, string action)
    {
      AppSettings.PlayPrompt();

      SkipAppearing = true;
      var copy = await App.Instance.DisplayAlert("", "Are you sure you want to create a copy of this certificate as a " + action.Replace("Copy to ", "") + "?", "Yes", "No");
      if (!copy) { SkipAppearing = false; return; }

      await App.Instance.DisplayLoadingAsync("Copying Certificate...", true);
      //Load Details
      cert.LoadDetails(false, true);
      //Copy Cert
      var NewCert = cert.Copy();
      //Remove observations
      if (NewCert.observations != null)
      {
        foreach (var o in NewCert.observations.ToList())
        {
          NewCert.observations.Remove(o);
        }
      }
      //Remove Schedules
      if (NewCert.schedules != null)
      {
        foreach (var s in NewCert.schedules.ToList())
        {
          NewCert.schedules.Remove(s);
        }
      }

      //Make an EIC
      NewCert.type = CertificateType.EIC;
      var version = "";
      if (action == "Copy to EIC A2")
      {
        version = NewCert.Version = "18.2";
      }

      await NewCert.CreateSchedules(NewCert.type, version);
      // For example, a source with con_inspection_id 12 and eng_inspection1_id 7 gives
      // con_design1_id and con_construction_id 12, and eng_design1_id and eng_con_id 7. The second
      // design ids become 0.
      NewCert.con_design1_id = cert.con_inspection_id;
      NewCert.eng_design1_id = cert.eng_inspection1_id;
      NewCert.con_design2_id = 0;
      NewCert.eng_design2_id = 0;
      NewCert.con_construction_id = cert.con_inspection_id;
      NewCert.eng_con_id = cert.eng_inspection1_id;

      NewCert.Save(true, true);
      LoadItem(NewCert);

      DoNotRefreshList = false;

      SkipAppearing = true;
    }

    /// <summary>
    /// Shows the stored sync error, and on request opens an email draft with device and app details
    /// followed by the message.
    /// </summary>
    public async void ViewSyncError(certificate cert)
    {
      Exception? exception = default;
      var result = await App.Instance.DisplayAlert("Sync Error", cert.SyncErrorMessage, "Send to Developers", "Close");
      if (result)
      {
        int i = 0;
        try
        {
          var device = Utility.GetDeviceInfo();
          var email = new Microsoft.Maui.ApplicationModel.Communication.EmailMessage
          {
            Subject = "Sync error ixsania app",
            Body = $"App Version: {device.AppVersion}{Environment.NewLine}OS Version: {device.OSVersion}{Environment.NewLine}Platform: {device.Platform}{Environment.NewLine}" + cert.SyncErrorMessage,
            To = new List<string>()
                    {
                        "support@vendor.example"
                    },
          };

          await Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(email);
        }
        catch (FeatureNotSupportedException fbsEx)
        {
          exception = fbsEx;
          i = 1;
        }
        catch (Exception ex)
        {
          exception = ex;
          i = 2;
        }

        // i stays 0 when the email composer opens, so no extra alert shows. 1 means email is not
        // supported, and 2 means any other exception, whose message is shown.
        switch (i)
        {
          case 1:
            await App.Instance.DisplayAlert("", "Send email feature not supported on this device", "OK");
            break;
          case 2:
            {
              await App.Instance.DisplayAlert("Error", "Something went wrong: " + exception!.Message, "OK");
            }
            break;
        }
      }

      DoNotRefreshList = false;
    }

    /// <summary>
    /// After two confirmations, DeleteEverythingAsync removes the certificate, and the view model
    /// rebuilds its list on the main thread.
    /// </summary>
    public async void DeleteCertificate(certificate cert)
    {
      AppSettings.PlayPrompt();

      SkipAppearing = true;
      var delete1 = await App.Instance.DisplayAlert("", "Are you sure you want to delete this Certificate/Report?", "Yes", "No");
      if (delete1)
      {
        var delete2 = await App.Instance.DisplayAlert("", "Deleted Certificates are NOT recoverable, Are you still sure?", "Delete", "Keep");
        if (delete2)
        {
          await cert.DeleteEverythingAsync();
          MainThread.BeginInvokeOnMainThread(() =>
          {
            ViewModel.UpdateList();
          });
        }
      }
      SkipAppearing = false;
    }

    /// <summary>
    /// Clears the reassigned flag, marks the certificate claimed, saves it, then starts a full sync
    /// through DoSync.
    /// </summary>
    public async void TakeOwnership(certificate cert)
    {
      cert.IsReassigned = false;
      cert.HasBeenClaimed = true;
      cert.Save(true, true);
      await Task.Run(() => DoSync());
    }

    /// <summary>
    /// Five taps within two seconds of the first open the log page. The first tap starts a
    /// two-second timer that resets the count, so four taps and a pause start over.
    /// </summary>
    private void ViewLogs(object sender, TappedEventArgs e)
    {
      tap_count++;

      if (tap_count == 1)
      {
        Timer.StartTimer(TimeSpan.FromSeconds(2), (s, a) =>
        {
          tap_count = 0;
          return;
        }, false);
      }

      if (tap_count >= 5)
      {
        App.Instance.Page = new ViewLogs();
        tap_count = 0;
      }
    }
    #endregion

    /// <summary>
    /// Called through ISyncablePage; Refresh marshals its own UI steps, so any thread can call
    /// this.
    /// </summary>
    public void SyncComplete()
    {
      Refresh();
    }
    /// <summary>
    /// Wraps the tapped row in SelectedItemChangedEventArgs, with its index in
    /// ViewModel.certificates, so it goes through the same picker flow as Item_Selected.
    /// </summary>
    private async void RowSelected(object sender, TappedEventArgs e)
    {
      certificate cert = (certificate)e.Parameter;
      if (cert != null)
      {
        SelectedItemChangedEventArgs eventArgs = new(cert, ViewModel.certificates.IndexOf(cert));

        Item_Selected(sender, eventArgs);
        await Task.Delay(500);
      }
    }
    /// <summary>
    /// A column header was tapped: its sort key comes as the parameter. Tapping the sorted column
    /// again turns the order round; another column sorts ascending first. With no sort chosen the
    /// list is newest first, as if Last Updated were sorted descending.
    /// </summary>
    private void SortList_Tapped(object sender, TappedEventArgs e)
    {
      var key = e.Parameter as string;
      if (string.IsNullOrEmpty(key))
        return;

      var sorted = string.IsNullOrEmpty(ViewModel.OrderBy) ? "Updated" : ViewModel.OrderBy;
      if (sorted == key)
      {
        // With no sort chosen, asc is false, so tapping Last Updated ("Updated") sorts it
        // ascending. Tapping Client gives ascending, and tapping Client again gives descending.
        var asc = !string.IsNullOrEmpty(ViewModel.OrderBy) && ViewModel.Asc;
        ViewModel.OrderBy = key;
        ViewModel.Asc = !asc;
      }
      else
      {
        ViewModel.Asc = true;
        ViewModel.OrderBy = key;
      }
      ShowSortColumn();
    }

    /// <summary>
    /// Marks the sorted column's header with the direction: ▲ ascending, ▼ descending.
    /// </summary>
    private void ShowSortColumn()
    {
      // Uses the same default as SortList_Tapped, so an empty OrderBy shows Last Updated ▼.
      var sorted = string.IsNullOrEmpty(ViewModel.OrderBy) ? "Updated" : ViewModel.OrderBy;
      var asc = !string.IsNullOrEmpty(ViewModel.OrderBy) && ViewModel.Asc;
      var headers = new (string Key, Label Header, string Text)[]
      {
        ("Sync", SyncCol, ""),
        ("Ref", RefCol, "Cert. Ref."),
        ("UID", UIDCol, "UID"),
        ("Client", ClientCol, "Client"),
        ("Installation", InstCol, "Installation"),
        ("Type", TypeCol, "Type"),
        ("Status", StatusCol, "Status"),
        ("Updated", ModifiedCol, "Last Updated"),
        ("NextDue", NextDueCol, "Next Due"),
      };
      foreach (var (key, header, text) in headers)
      {
        // Trim matters for the Sync column, whose text is empty: its header becomes just "▲" or
        // "▼". Last Updated sorted ascending reads "Last Updated ▲".
        header.Text = key == sorted ? (text + " " + (asc ? "▲" : "▼")).Trim() : text;
      }
    }

    private void Next_Tapped(object sender, TappedEventArgs e)
    {
      // The paging moves are made by the view model's own page methods.
      ViewModel.NextPage();
    }

    private void Last_Tapped(object sender, TappedEventArgs e)
    {
      ViewModel.LastPage();
    }

    private void Prev_Tapped(object sender, TappedEventArgs e)
    {
      ViewModel.PrevPage();
    }

    private void First_Tapped(object sender, TappedEventArgs e)
    {
      ViewModel.FirstPage();
    }

    private void Number2Before_Tapped(object sender, TappedEventArgs e)
    {
      // The page numbers shown two before and two after the current one jump by two pages.
      ViewModel.CurrentPage -= 2;
    }

    private void Number2After_Tapped(object sender, TappedEventArgs e)
    {
      ViewModel.CurrentPage += 2;
    }
  }
}
