/*
 * Runs the app's cloud synchronisation and loads PDF template files from the app package.
 * RunFullSyncV2 performs four ordered steps (data get, data post, certificate get, certificate
 * post), stops at the first unsuccessful one, and uses the shared IsSyncing flag to refuse
 * overlapping runs. PerformPageSync wraps it in a user flow: a confirmation prompt, a modal
 * progress page, the sync itself, then alerts describing the outcome. TemplateManager copies named
 * package files into memory streams and hands finished PDFs to the platform launcher through one
 * cached temp file.
 */
using System.Linq;
using Microsoft.Maui.Networking;
using IxsaNia.Controls;
using IxsaNia.Models;
using BelsaBex.Views.Generic;

namespace BelsaBex.Helpers
{
    public static class SyncHelper
    {
        /// <summary>
        /// Set true while RunFullSyncV2 runs its steps and reset on every exit path inside the try
        /// and catch; both entry points read it to refuse a second sync.
        /// </summary>
        public static bool IsSyncing { get; set; }

        /// <summary>
        /// Full sync: gets and posts data, then gets and posts certificates.
        /// </summary>
        public static async Task<SyncResult> RunFullSyncV2(EventHandler finishedSyncing = null)
        {
            // Returned as-is by the three guard checks; once the steps start, it is replaced by
            // each DataService call's own result.
            var result = new SyncResult();

            // Refusing here leaves IsSyncing and LastSync untouched and skips the SyncComplete
            // notification at the end.
            if (IsSyncing)
            {
                LogManager.AddAction("Already syncing");
                result.Status = SynnStatus.AlreadySyncing;
                return result;
            }

            if (!DataService.CheckConnection())
            {
                LogManager.AddAction("No internet");
                result.Status = SynnStatus.NoInternet;
                return result;
            }

            if (Globals.SyncOverWifi)
            {
                // With the Wi-Fi-only setting on, a connection counts only if some profile is WiFi
                // or Ethernet; a mobile-only connection gets the same NoInternet status as no
                // connection at all.
                if (!Connectivity.ConnectionProfiles.Any(e => e == ConnectionProfile.WiFi || e == ConnectionProfile.Ethernet))
                {
                    LogManager.AddAction("No wifi but only wifi is set");
                    result.Status = SynnStatus.NoInternet;
                    return result;
                }
            }

            try
            {
                IsSyncing = true;
                LogManager.AddAction("Start Full sync v2");

                // Seeds last_updated with DateTime.MinValue in dd/MM/yyyy HH:mm:ss format when it
                // is absent or empty, so the setting holds a value before the get step runs.
                if (string.IsNullOrEmpty(AppSettings.GetSetting("last_updated")))
                    AppSettings.SetSetting("last_updated", DateTime.MinValue.ToString("dd/MM/yyyy HH:mm:ss"), false);

                // Data is fetched before it is posted, and certificates are handled only after
                // both data steps succeed; each failure returns that step's result unchanged.
                result = await DataService.SyncGet();
                if (result.Status != SynnStatus.Success)
                {
                    LogManager.AddAction("SyncGet not successful returning result");
                    IsSyncing = false;
                    return result;
                }

                result = await DataService.SyncPost();
                if (result.Status != SynnStatus.Success)
                {
                    IsSyncing = false;
                    LogManager.AddAction("SyncPost not successful returning result");
                    return result;
                }

                result = await DataService.SyncCertGetV2();
                // Canceled from the certificate get is not treated as a failure: it skips the
                // certificate post but still completes the sync and keeps the Canceled status.
                if (result.Status != SynnStatus.Success && result.Status != SynnStatus.Canceled)
                {
                    IsSyncing = false;
                    LogManager.AddAction("SyncCertGet not successful returning result");
                    return result;
                }

                if (result.Status != SynnStatus.Canceled)
                {
                    result = await DataService.SyncCertPostV2();
                    if (result.Status != SynnStatus.Success)
                    {
                        IsSyncing = false;
                        LogManager.AddAction("SyncCertPost not successful returning result");
                        return result;
                    }
                }

                // Raised only when no step failed, the Canceled case included, and before LastSync
                // is recorded.
                finishedSyncing?.Invoke(null, EventArgs.Empty);

                IsSyncing = false;
                if (result.Status != SynnStatus.Canceled)
                    result.Status = SynnStatus.Success;
                // LastSync is updated on both Success and Canceled outcomes, never after a failed
                // step or an exception.
                AppSettings.LastSync = DateTime.Now;
            }
            catch (Exception e)
            {
                // An exception from any step yields Error, with the exception message added to the
                // Errors of whichever result was last assigned.
                IsSyncing = false;
                result.Status = SynnStatus.Error;
                LogManager.AddError(e);
                result.Errors.Add(e.Message);
            }

            // Reached after success, cancellation or an exception, but not after the step-failure
            // returns above; the page is notified on the main thread.
            if (App.Instance.Page is ISyncablePage syncablePage)
                await MainThread.InvokeOnMainThreadAsync(() => syncablePage.SyncComplete());

            return result;
        }

        /// <summary>
        /// Handles the complete synchronization flow: prompt user, show the progress page,
        /// run the full sync and display the results.
        /// </summary>
        public static async Task<SyncResult> PerformPageSync()
        {
            // This is what callers receive: its status is Canceled on every path, even after a
            // completed sync, so the real outcome reaches the user only through the alerts below.
            var yesNoValue = new SyncResult();
            yesNoValue.Status = SynnStatus.Canceled;

            // Checked here as well, so the user gets an explanatory alert instead of
            // RunFullSyncV2's AlreadySyncing result with no message.
            if (SyncHelper.IsSyncing)
            {
                await App.Instance.DisplayAlert("", "The app is already currently syncing", "OK");
                return yesNoValue;
            }

            AppSettings.PlayPrompt();
            var result = await App.Instance.DisplayAlert("", "Are you sure you want to sync all data?", "Yes", "No");

            if (!result)
                return yesNoValue;

            // The flow is started from a thread-pool task; every UI change is sent back through
            // MainThread.
            await Task.Run(async () =>
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await App.Instance.Page.Navigation.PushModalAsync(new SyncProgress("Synchronising data with the cloud..."));
                });

                var syncResults = await SyncHelper.RunFullSyncV2();

                // Updates the progress text, waits 500 ms, restores focus and pops the modal
                // before any result alert is shown.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Task.Run(async () =>
                    {
                        await SyncProgress.SetText("Syncing ended");
                    });

                    await Task.Delay(500);

                    App.Instance.Page.Focus();
                    await App.Instance.Page.Navigation.PopModalAsync();
                    return true;
                });

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // A null result gets a generic retry message instead of the status switch;
                    // statuses with no case, such as AlreadySyncing, show nothing.
                    if (syncResults == null)
                    {
                        await App.Instance.DisplayAlert("", "There has been a problem syncing with the server. Please try again soon.", "OK");
                        return;
                    }

                    switch (syncResults.Status)
                    {
                        case SynnStatus.Success:
                            await App.Instance.DisplayAlert("Sync Ended", "Your app and the server has completed synchronisation.", "OK");
                            break;
                        case SynnStatus.Canceled:
                            await App.Instance.DisplayAlert("Sync Ended", "Sync canceled, any certificates that completed syncing are saved, anything else will continue to sync next time.", "OK");
                            break;
                        case SynnStatus.NoInternet:
                            await App.Instance.DisplayAlert("", "You have no internet connection at the moment, please try again later", "OK");
                            break;
                        case SynnStatus.Unauthorised:
                            // An Unauthorised status logs the user out without an alert.
                            App.DoLogout(false);
                            break;
                        case SynnStatus.Error:
                            // Each collected error message gets its own alert, shown one after
                            // another; the generic message appears only when the list is empty.
                            if (syncResults.Errors.Count > 0)
                            {
                                foreach (var item in syncResults.Errors)
                                {
                                    await App.Instance.DisplayAlert("Error", item, "OK");
                                }
                            }
                            else
                            {
                                await App.Instance.DisplayAlert("Error", "There was an issue syncing", "OK");
                            }
                            break;
                    }
                });
            });

            return yesNoValue;
        }
    }

    /// <summary>
    /// Custom class to help with getting files from the app package while still using the AppPackageFileExistsAsync
    /// </summary>
    public class TemplateManager
    {
        /// <summary>
        /// Builder used to set up the PDF documents
        /// </summary>
        public static BelsaBex.Helpers.amendment182.PDFBuilder Builder = new BelsaBex.Helpers.amendment182.PDFBuilder();

        /// <summary>
        /// Names of PDF files looked up in the app package, in the form GetFile takes.
        /// </summary>
        public const string MW_MAIN = "MW_Main.pdf";
        public const string MW_GUIDANCE = "MW_Guidance.pdf";
        public const string EIC_GUIDANCE = "EIC_Guidance.pdf";
        public const string EIC_MAIN = "EIC_Main.pdf";
        public const string EIC_SCHEDULE_BLUE = "EIC_Schedule_Blue.pdf";
        public const string EIC_SCHEDULE_RED = "EIC_Schedule_Red.pdf";
        public const string EIC_SCHEDULE_PURPLE = "EIC_Schedule_Purple.pdf";
        public const string EIC_SCHEDULE_GREEN = "EIC_Schedule_Green.pdf";
        public const string EICR_GUIDANCE = "EICR_Guidance.pdf";
        public const string EICR_MAIN_GREEN = "EICR_Main_Green.pdf";
        public const string EICR_MAIN_BLUE = "EICR_Main_Blue.pdf";
        public const string EICR_MAIN_PURPLE = "EICR_Main_Purple.pdf";
        public const string EICR_MAIN_RED = "EICR_Main_Red.pdf";
        public const string EICR_SCHEDULE_GREEN = "EICR_Schedule_Green.pdf";
        public const string EICR_SCHEDULE_RED = "EICR_Schedule_Red.pdf";
        public const string EICR_SCHEDULE_BLUE = "EICR_Schedule_Blue.pdf";
        public const string EICR_SCHEDULE_PURPLE = "EICR_Schedule_Purple.pdf";
        public const string EMS_MAIN = "EMS.pdf";
        public const string EML_MAIN_1 = "EML_1.pdf";
        public const string EML_MAIN_2 = "EML_2.pdf";
        public const string EML_MAIN_3 = "EML_3.pdf";
        public const string EML_MAIN_4 = "EML_4.pdf";
        public const string EMEX_MAIN = "EMEX.pdf";
        public const string EMPIR_MAIN = "EMPIR.pdf";
        public const string DEVIATION_CONT = "DeviationContinuationPage.pdf";
        public const string OBS_CONT_BLUE = "EICR_Obs_Cont_Blue.pdf";
        public const string OBS_CONT_GREEN = "EICR_Obs_Cont_Green.pdf";
        public const string OBS_CONT_PURPLE = "EICR_Obs_Cont_Purple.pdf";
        public const string OBS_CONT_RED = "EICR_Obs_Cont_Red.pdf";

        public const string ADDITIONAL_SUPPLY = "AdditionalSupply.pdf";


        public const string BOARD_GREEN = "Boards_Green.pdf";
        public const string BOARD_RED = "Boards_Red.pdf";
        public const string BOARD_BLUE = "Boards_Blue.pdf";
        public const string BOARD_PURPLE = "Boards_Purple.pdf";



        public const string BOARD_CONT_GREEN = "Board_Cont_Green.pdf";
        public const string BOARD_CONT_RED = "Board_Cont_Red.pdf";
        public const string BOARD_CONT_BLUE = "Board_Cont_Blue.pdf";
        public const string BOARD_CONT_PURPLE = "Board_Cont_Purple.pdf";


        public const string PHOTO_CONTINUATION_PAGE = "photo-continuation-page.pdf";

        public const string CIRCUIT_DETAILS = "CircuitDetails.pdf";


        /// <summary>
        /// Copies a packaged file into memory so the package stream can be disposed at once;
        /// returns null when the package has no such file.
        /// </summary>
        public static async Task<Stream> GetFile(string filename)
        {
            if (await FileSystem.Current.AppPackageFileExistsAsync(filename))
            {
                // Wait blocks the calling thread until the package file is open, then Result
                // yields its stream.
                var fil = FileSystem.OpenAppPackageFileAsync(filename);
                fil.Wait();
                var file = fil.Result;
                var memStream = new MemoryStream();
                // After the copy the memory stream's position is at its end, so a reader must set
                // Position to 0 before reading.
                await file.CopyToAsync(memStream);
                file.Dispose();
                return memStream;
            }
            return null;
        }

        /// <summary>
        /// Writes the bytes to a fixed temp.pdf in the cache folder and asks the platform to open
        /// it, overwriting the previous file on each call. Being async void, it cannot be awaited
        /// and its exceptions do not reach the caller.
        /// </summary>
        public static async void OpenFile(string title, MemoryStream stream)
        {

            var filePath = Path.Combine(FileManager.CacheFolder, "temp.pdf");

            try
            {
                File.WriteAllBytes(filePath, stream.ToArray());
            }
            catch (Exception e)
            {
                // Only a write failure whose message mentions the file being in use shows an
                // alert; any other write exception is caught with no message. In both cases the
                // launcher below still opens whatever temp.pdf holds.
                if (e.Message.Contains("The process cannot access the file"))
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.Instance.DisplayAlert("Error", "You already have a Site Survey Form PDF open, please close the previous Site Survey Form PDF before opening another one", "OK");
                    });
                }
            }
            finally
            {
                // The stream passed in is disposed whether or not the write succeeded, so callers
                // must not use it afterwards.
                stream.Dispose();
            }

            await Launcher.Default.OpenAsync(new OpenFileRequest(title, new ReadOnlyFile(filePath)));
        }
    }
}
