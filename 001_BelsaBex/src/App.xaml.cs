using CommunityToolkit.Maui.Controls;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.Views.Account;
using BelsaBex.Views.Generic;
using System.Globalization;
using Microsoft.Maui.Storage;
using BelsaBex.Views.Generic.Modal;
using Microsoft.Maui.Devices;
using System.Data.Common;
using Mivoza.Pdf;
using BelsaBex.TransferModels;
using System;

namespace BelsaBex
{
    public partial class App : Application
    {
        LoadingOverlay Loading;
        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }

        public static App Instance
        {
            get
            {
                if (Application.Current == null)
                {
                    return new App();
                }

                return (App)(Application.Current);
            } 
        }

        public Page Page {
            get {
                return Windows[0]?.Page ?? new Page();
            }
            set {
                Windows[0].Page = value;
            }
        }

        public ActionLog StartLog = new ActionLog();
        Window Window = new Window(new MainPage());

        public App()
        {
            StartLog.created = DateTime.Now;
            StartLog.Action = "App Start";
            StartLog.modified = DateTime.Now;

            InitializeComponent();

            ThreadHelper.Initialize(Environment.CurrentManagedThreadId); // Initialize ThreadHelper on main thread

            VersionTracking.Track();

            // Set fixed culture
            var culture = new CultureInfo("en-GB");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;


            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException1;
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            return this.Window;
        }

        void CurrentDomain_UnhandledException1(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                LogManager.AddAction(ex.Message);
                LogManager.AddAction(ex.StackTrace ?? "no stack");
                LogManager.AddError(ex);
            }
        }

        protected override void OnStart()
        {
            Task.Run(StartApplication);
        }
        
        public async void StartApplication()
        {
            var sqlFolder = Path.Combine(FileSystem.AppDataDirectory, "SQL");

            // create folders
            Directory.CreateDirectory(sqlFolder);

            AppSettings.LoadSettings(Path.Combine(sqlFolder, "database.sql"));

            await Task.Run(() => {
                LogManager.AddAction("open database");
                try
                {
                    var _ = AppSettings.Database.Table<certificate>().OrderByDescending(e => e.modified).ToList();

                }
                catch (Exception ex)
                {
                    LogManager.AddAction(ex.Message);
                }

                return false;
            });

            StartLog.Save();
            LogManager.AddAction("Database Initialised");

            AppSettings.CheckDatabaseUpgrades();

            await MoveFiles();

            var dId = AppSettings.GetSetting("device_id");

            if (string.IsNullOrEmpty(dId)) {
                Globals.DeviceId = Guid.NewGuid().ToString();

                AppSettings.SetSetting("device_id", Globals.DeviceId, false); 
            } else {
                Globals.DeviceId = dId;
            }

            if (AppSettings.GetSetting("last_cert_synced") == "last synced")
            {
                AppSettings.SetSetting("last_cert_synced", "", false);
            }

            if (AppSettings.GetSetting("last_updated") == "last synced")
            {
                AppSettings.SetSetting("last_updated", "", false);
            }

            var url = AppSettings.GetSetting("portal_url");

            if (!string.IsNullOrEmpty(url))
            {
                DataService.ApiUrl = url;
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                
                if (string.IsNullOrEmpty(AppSettings.GetSetting("load_content")))
                {
                    LogManager.AddAction("pushing login");
                    Windows[0].Page = new LoginNew();
                }
                else
                {
                    if (DateTime.TryParse(AppSettings.GetSetting("registration_date"), out DateTime regDate))
                    {

                        UserManager.CreateOrGetUserProfile(regDate);
                        LogManager.AddAction("pushing home");
                        Windows[0].Page = new Home();
                    }
                    else
                    {
                        LogManager.AddAction("pushing login");
                        Windows[0].Page = new LoginNew();
                    }

                }
            });
            
        }

        private static async Task<bool> CheckPermission()
        {
            if (DeviceInfo.Version.Major >= 13)
            {
                return true;
            }

            if (await Permissions.CheckStatusAsync<Permissions.StorageRead>() != PermissionStatus.Granted)
            {
                if (await Permissions.RequestAsync<Permissions.StorageRead>() != PermissionStatus.Granted)
                {
                    return false;
                }
            }

            if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
            {
                if (await Permissions.RequestAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                {
                    return false;
                }
            }

            return true;
        }

        protected static async Task<bool> MoveFiles()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                LogManager.AddAction("Android checking file move");

                if (!await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    return await CheckPermission();
                }))
                {
                    return false;
                }

                var service = DependencyService.Get<IExternalFileStorage>();
                var downloadDir1 = service.GetExternalStoragePath(@"/IxsaNia/PDFs");

                LogManager.AddAction("Android checking external folder exists");

                if (Directory.Exists(downloadDir1))
                {
                    LogManager.AddAction("external folder exists");

                    var PDFFolder = FileManager.PDFFolder;

                    var subDirs = Directory.GetDirectories(downloadDir1);
                    
                    if (subDirs.Length == 0)
                    {
                        return false;
                    }

                    LogManager.AddAction("found " + subDirs.Length + " directories");

                    foreach (var item in subDirs)
                    {
                        var di = new DirectoryInfo(item);
                        var newDir = Path.Combine(PDFFolder, di.Name);
                        Directory.CreateDirectory(newDir);
                        var files = Directory.GetFiles(item);

                        foreach (var file in files)
                        {
                            var fileName = Path.GetFileName(file);
                            File.Move(file, Path.Combine(newDir, fileName));
                        }


                        try
                        {
                            throw new Exception();
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                string files1 = "folder has: ";

                                foreach (var file in Directory.GetFiles(item))
                                {
                                    files1 += "file: " + file + ", ";
                                }
                                foreach (var folder in Directory.GetDirectories(item))
                                {
                                    files1 += "folder: " + folder + ", ";
                                }

                                await DataService.LogError(new LogErrorModel
                                {
                                    access_key = AppSettings.GetSetting("access_key"),
                                    date_stamp = DateTime.Now,
                                    error_details = "deleting sub folder - " + ex.Message + " " + ex.StackTrace + Environment.NewLine + files1
                                });
                            }
                            catch (Exception ex1)
                            {
                                await DataService.LogError(new LogErrorModel
                                {
                                    access_key = AppSettings.GetSetting("access_key"),
                                    date_stamp = DateTime.Now,
                                    error_details = "error obtaining folder details, folder failed to delete. " + ex1.Message + ex1.StackTrace
                                });
                            }
                        }
                    }

                    var directories = Directory.GetDirectories(PDFFolder);

                    foreach (var dir in directories)
                    {
                        var files = Directory.GetFiles(dir);
                    }

                    var docs = AppSettings.Database.Table<document>().ToList();

                    if (docs.Count > 0)
                    {
                        AppSettings.Database.BeginTransaction();
                        foreach (var doc in docs)
                        {
                            doc.uri = doc.uri.Replace(downloadDir1, PDFFolder);

                            doc.Save();
                        }

                        AppSettings.Database.Commit();
                    }


                    try
                    {
                        Directory.Delete(downloadDir1);
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            string files1 = "folder has: ";

                            foreach (var file in Directory.GetFiles(downloadDir1))
                            {
                                files1 += "file: " + file + ", ";
                            }
                            foreach (var folder in Directory.GetDirectories(downloadDir1))
                            {
                                files1 += "folder: " + folder + ", ";
                            }

                            await DataService.LogError(new LogErrorModel
                            {
                                access_key = AppSettings.GetSetting("access_key"),
                                date_stamp = DateTime.Now,
                                error_details = "deleting main folder - " + ex.Message + " " + ex.StackTrace + Environment.NewLine + files1
                            });

                            LogManager.AddAction(ex.Message + " " + ex.StackTrace);
                        }
                        catch (Exception ex1)
                        {
                            await DataService.LogError(new LogErrorModel
                            {
                                access_key = AppSettings.GetSetting("access_key"),
                                date_stamp = DateTime.Now,
                                error_details = "error obtaining main folder details, folder failed to delete. " + ex1.Message + ex1.StackTrace
                            });

                            LogManager.AddAction(ex1.Message + " " + ex1.StackTrace);
                        }
                    }
                }
            }



            await MainThread.InvokeOnMainThreadAsync(() => {
                return true;
            });

            return false;

        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
        

        public void DisplayLoading(string message)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                Loading = new LoadingOverlay(message);
                await Page.Navigation.PushModalAsync(Loading, false);
            });
        }

        public async Task DisplayLoadingAsync(string message, bool runOnMain = false)
        {
            if (runOnMain)
            {
                await MainThread.InvokeOnMainThreadAsync(async() =>
                {
                    await Instance.DisplayLoadingAsync(message);
                });

                return;
            }

            Loading = new LoadingOverlay(message);
            await Page.Navigation.PushModalAsync(Loading, false);
        }

        public async Task DismissLoading()
        {
            if (Loading != null && Loading.Navigation.ModalStack.Any())
            {
                await Loading.Navigation.PopModalAsync(false);
            }
        }

        public void PopModalToRoot()
        {
            if (Page != null)
            {
                while (Page.Navigation.ModalStack.Any())
                {
                    Page.Navigation.PopModalAsync();
                }
            }
        }

        public async void OpenPickerAsync(string title, List<string> items, EventHandler<int> selectedEvent)
        {
            if (string.IsNullOrEmpty(title))
            {
                title = "Please select...";
            }

            await Page.Navigation.PushModalAsync(new PickerView(items, selectedEvent, title, "Dismiss"));
        }

        public async Task DisplayAlert(string title, string message, string dismiss)
        {
            await Task.Run(async () =>
            {
                var tcs = new TaskCompletionSource();
                
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        Globals.CloseKeyboard();

                        if (Instance.Page.Navigation.ModalStack.Count > 1)
                        {
                            await Task.Delay(200);
                        }
                        else
                        {
                            await Task.Delay(200);
                        }

                        return true;
                    });
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() => {
                        Globals.CloseKeyboard();
                    });
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (string.IsNullOrEmpty(title))
                    {
                        title = "Notice";
                    }
                    Page?.Navigation.PushModalAsync(new PickerView(null, (s, i) =>
                    {
                        tcs.SetResult();
                    }, title, dismiss, message), false);
                });


                await Task.WhenAny(tcs.Task);

                return true;
            });
        }   

        public async Task<bool> DisplayAlert(string title, string message, string confirm, string dismiss)
        {
            return await Task.Run(async () =>
            {
                var tcs = new TaskCompletionSource<bool>();

                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        Globals.CloseKeyboard();

                        if (Instance.Page.Navigation.ModalStack.Count > 1)
                        {
                            await Task.Delay(100);
                        }
                        else
                        {
                            await Task.Delay(200);
                        }

                        return true;
                    });
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() => {
                        Globals.CloseKeyboard();
                    });
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (string.IsNullOrEmpty(title))
                    {
                        title = "Notice";
                    }

                    List<string> items = null;

                    if (confirm != null)
                    {
                        items = new List<string>() { confirm };
                    }

                    Page?.Navigation.PushModalAsync(new PickerView(items, (s, i) =>
                    {
                        if (i >= 0)
                        {
                            tcs.SetResult(true);
                        }
                        else
                        {
                            tcs.SetResult(false);
                        }
                    }, title, dismiss, message), false);
                });

                return await await Task.WhenAny(tcs.Task);
            });
        }

        public async Task<string> OpenPickerForResponse(string title, List<string> items, bool showDismiss = true)
        {
            return await Task.Run(async () =>
            {
                var source = new TaskCompletionSource<string>();

                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        Globals.CloseKeyboard();
                        await Task.Delay(200);
                    });
                }
                else {
                    MainThread.BeginInvokeOnMainThread(() => {
                        Globals.CloseKeyboard();
                    });
                }

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    if (Windows[0].Page == null)
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(title))
                    {
                        title = "Please select...";
                    }

                    await Page.Navigation.PushModalAsync(new PickerView(items, (s, i) =>
                    { 
                        if (i >= 0)
                        {
                            source.SetResult(items[i]);
                        }
                        else
                        {
                            source.SetResult(null);
                        }
                    }, title, "Dismiss", "", showDismiss));
                });


                return await await Task.WhenAny(source.Task);
            });
        }

        public static async void DoLogout(bool tellServer = false)
        {
            await UserManager.LogUserOut(tellServer);

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Instance.DisplayAlert("Notice", "You have been logged out of your account. This could be due to logging in on another device with the same account", "OK");
                Instance.Windows[0].Page = new LoginNew();
            });
            
        }
    }
}
