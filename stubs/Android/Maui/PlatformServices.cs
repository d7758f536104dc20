// Stands in for the platform services that MAUI's Android build supplies to MAUI Essentials (FileSystem, DeviceInfo,
// DeviceDisplay, AppInfo, Connectivity, MainThread, VersionTracking, Launcher, Share, Email, MediaPicker, Browser). MAUI's net10.0
// build throws until an implementation is installed, and its installers are internal, so Install() calls them by
// reflection, as the Android host does before the app starts. The folders are the app's Android folders (Context.FilesDir,
// CacheDir) under the device's storage folder; app-package files (Android's assets, the app's Resources/Raw) are read
// from AppPackageFolder. Services that hand work to another app print what they were asked and check the real files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidStandIn
{
    public static class PlatformServices
    {
        static bool installed;

        /// <summary>The folder that holds the app package's files (the APK's assets); by default AppPackage beside the host.</summary>
        public static string AppPackageFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "AppPackage");

        /// <summary>Installs every service into MAUI Essentials (once), for the app whose code is in <paramref name="appAssembly"/>.</summary>
        public static void Install(Assembly appAssembly)
        {
            if (installed)
                return;
            installed = true;
            var context = Android.App.Application.Context;
            var appInfo = new AppInfoService(appAssembly, context.PackageName);
            SetInternal(typeof(FileSystem), "SetCurrent", new FileSystemService(context));
            SetInternal(typeof(DeviceInfo), "SetCurrent", new DeviceInfoService());
            SetInternal(typeof(DeviceDisplay), "SetCurrent", new DeviceDisplayService());
            SetInternal(typeof(AppInfo), "SetCurrent", appInfo);
            SetInternal(typeof(Connectivity), "SetCurrent", new ConnectivityService());
            SetInternal(typeof(VersionTracking), "SetDefault", new VersionTrackingService(context, appInfo));
            SetInternal(typeof(Launcher), "SetDefault", new LauncherService());
            SetInternal(typeof(Share), "SetDefault", new ShareService());
            SetInternal(typeof(Email), "SetDefault", new EmailService());
            SetInternal(typeof(MediaPicker), "SetDefault", new MediaPickerService(context));
            SetInternal(typeof(Browser), "SetDefault", new BrowserService());
            Func<bool> isMain = () => UiLoop.Main != null && UiLoop.Main.IsLoopThread;
            Action<Action> beginInvoke = action => (UiLoop.Main ?? throw new InvalidOperationException("No UI loop runs.")).Post(action);
            SetInternal(typeof(MainThread), "SetCustomImplementation", isMain, beginInvoke);
        }

        static void SetInternal(Type type, string method, params object[] args)
        {
            var m = type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                ?? throw new MissingMethodException(type.FullName, method);
            m.Invoke(null, args);
        }

        internal static string Describe(string path)
        {
            var info = new FileInfo(path);
            return info.Exists ? $"{info.FullName} ({info.Length} bytes)" : $"{path} (missing)";
        }

        internal static void RequireFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                throw new FileNotFoundException("The file does not exist.", path);
        }
    }

    sealed class FileSystemService : IFileSystem
    {
        readonly Android.Content.Context context;

        public FileSystemService(Android.Content.Context context)
        {
            this.context = context;
        }

        public string CacheDirectory => context.CacheDir.AbsolutePath;

        public string AppDataDirectory => context.FilesDir.AbsolutePath;

        public Task<Stream> OpenAppPackageFileAsync(string filename)
        {
            var path = PackagePath(filename);
            if (!File.Exists(path))
                throw new FileNotFoundException("The app package has no such file.", filename);
            return Task.FromResult<Stream>(File.OpenRead(path));
        }

        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(PackagePath(filename)));

        static string PackagePath(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException(nameof(filename));
            return Path.Combine(PlatformServices.AppPackageFolder, filename.Replace('\\', '/').TrimStart('/'));
        }
    }

    sealed class DeviceInfoService : IDeviceInfo
    {
        /// <summary>
        /// Model, manufacturer, version, idiom and device type are fixed values in this stub,
        /// whereas MAUI on Android reads them from the device's build information.
        /// </summary>
        public string Model => "Android tablet stand-in";

        public string Manufacturer => "AndroidStandIn";

        public string Name => System.Environment.MachineName;

        public string VersionString => "14";

        public Version Version => new Version(14, 0);

        public DevicePlatform Platform => DevicePlatform.Android;

        public DeviceIdiom Idiom => DeviceIdiom.Tablet;

        public DeviceType DeviceType => DeviceType.Virtual;
    }

    /// <summary>The stand-in device's screen: the size of Android.Views.Window's screen, landscape.</summary>
    sealed class DeviceDisplayService : IDeviceDisplay
    {
        /// <summary>
        /// KeepScreenOn only stores the value in this stub; MAUI on Android also sets or clears the
        /// window's keep-screen-on flag.
        /// </summary>
        public bool KeepScreenOn { get; set; }

        /// <summary>
        /// The display is fixed here at the screen size with density 1, landscape, no rotation and
        /// 60 Hz, and MainDisplayInfoChanged below is never raised, whereas MAUI on Android reads
        /// the real display and raises the event when it changes.
        /// </summary>
        public DisplayInfo MainDisplayInfo => new DisplayInfo(Android.Views.Window.ScreenWidth, Android.Views.Window.ScreenHeight, 1, DisplayOrientation.Landscape, DisplayRotation.Rotation0, 60);

        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged
        {
            add { }
            remove { }
        }
    }

    sealed class AppInfoService : IAppInfo
    {
        public AppInfoService(Assembly app, string packageName)
        {
            app ??= Assembly.GetEntryAssembly();
            var name = app.GetName();
            PackageName = packageName;
            Name = app.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? name.Name;
            var informational = app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            VersionString = string.IsNullOrEmpty(informational) ? name.Version.ToString(3) : informational.Split('+')[0];
            Version = Version.TryParse(VersionString.Split('-')[0], out var v) ? v : name.Version;
            BuildString = Math.Max(1, name.Version.Revision > 0 ? name.Version.Revision : name.Version.Build).ToString();
        }

        public string PackageName { get; }

        public string Name { get; }

        public string VersionString { get; }

        public Version Version { get; }

        public string BuildString { get; }

        /// <summary>
        /// Theme and layout direction are fixed here; MAUI on Android reads them from the current
        /// configuration.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;

        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        /// <summary>
        /// Only prints a line, where MAUI on Android opens the app's system settings screen.
        /// </summary>
        public void ShowSettingsUI() => Phone.Say("[Settings] the app's settings screen opens");
    }

    sealed class ConnectivityService : IConnectivity
    {
        /// <summary>
        /// Always reports Wi-Fi with internet access and never raises ConnectivityChanged, whereas
        /// MAUI on Android asks the connectivity manager and raises the event when the network
        /// changes.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };

        public NetworkAccess NetworkAccess => NetworkAccess.Internet;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add { }
            remove { }
        }
    }

    /// <summary>Keeps the versions and builds the app was launched with, as Android keeps them in its shared preferences.</summary>
    sealed class VersionTrackingService : IVersionTracking
    {
        readonly string file;
        readonly List<string> versions = new List<string>();
        readonly List<string> builds = new List<string>();
        readonly bool firstEver;
        bool tracked;

        public VersionTrackingService(Android.Content.Context context, IAppInfo appInfo)
        {
            CurrentVersion = appInfo.VersionString;
            CurrentBuild = appInfo.BuildString;
            var dir = Path.Combine(Path.GetDirectoryName(context.FilesDir.AbsolutePath), "shared_prefs");
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, context.PackageName + ".microsoft.maui.essentials.versiontracking");
            firstEver = !File.Exists(file);
            if (!firstEver)
            {
                var lines = File.ReadAllLines(file);
                if (lines.Length > 0)
                    versions.AddRange(lines[0].Split('|', StringSplitOptions.RemoveEmptyEntries));
                if (lines.Length > 1)
                    builds.AddRange(lines[1].Split('|', StringSplitOptions.RemoveEmptyEntries));
            }
            IsFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
            IsFirstLaunchForCurrentBuild = !builds.Contains(CurrentBuild);
            PreviousVersion = versions.LastOrDefault(x => x != CurrentVersion);
            PreviousBuild = builds.LastOrDefault(x => x != CurrentBuild);
        }

        public bool IsFirstLaunchEver => firstEver;

        public bool IsFirstLaunchForCurrentVersion { get; }

        public bool IsFirstLaunchForCurrentBuild { get; }

        public string CurrentVersion { get; }

        public string CurrentBuild { get; }

        public string PreviousVersion { get; }

        public string PreviousBuild { get; }

        public string FirstInstalledVersion => versions.FirstOrDefault() ?? CurrentVersion;

        public string FirstInstalledBuild => builds.FirstOrDefault() ?? CurrentBuild;

        public IReadOnlyList<string> VersionHistory => versions.Contains(CurrentVersion) ? versions : versions.Append(CurrentVersion).ToList();

        public IReadOnlyList<string> BuildHistory => builds.Contains(CurrentBuild) ? builds : builds.Append(CurrentBuild).ToList();

        public bool IsFirstLaunchForVersion(string version) => CurrentVersion == version && IsFirstLaunchForCurrentVersion;

        public bool IsFirstLaunchForBuild(string build) => CurrentBuild == build && IsFirstLaunchForCurrentBuild;

        public void Track()
        {
            if (tracked)
                return;
            tracked = true;
            if (!versions.Contains(CurrentVersion))
                versions.Add(CurrentVersion);
            if (!builds.Contains(CurrentBuild))
                builds.Add(CurrentBuild);
            File.WriteAllLines(file, new[] { string.Join("|", versions), string.Join("|", builds) });
        }
    }

    sealed class LauncherService : ILauncher
    {
        /// <summary>
        /// Any absolute URI counts as openable here; MAUI on Android asks the package manager
        /// whether some app handles it.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri != null && uri.IsAbsoluteUri);

        public Task<bool> OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            // Prints the URI and reports success instead of starting an activity for it.
            Phone.Say($"[Launcher] open {uri.AbsoluteUri}");
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            var path = request?.File?.FullPath;
            PlatformServices.RequireFile(path);
            Phone.Say($"[Launcher] open file {PlatformServices.Describe(path)} as {ContentType(request.File)}" +
                (string.IsNullOrEmpty(request.Title) ? "" : $" (\"{request.Title}\")"));
            return Task.FromResult(true);
        }

        /// <summary>The file's given content type or, as Android's MimeTypeMap finds it, the one its extension names.</summary>
        static string ContentType(FileBase file)
        {
            try
            {
                return file.ContentType;
            }
            catch (Exception ex) when (ex.GetType().Name == "NotImplementedInReferenceAssemblyException")
            {
                switch (Path.GetExtension(file.FullPath).ToLowerInvariant())
                {
                    case ".pdf": return "application/pdf";
                    case ".png": return "image/png";
                    case ".jpg":
                    case ".jpeg": return "image/jpeg";
                    default: return "application/octet-stream";
                }
            }
        }

        /// <summary>
        /// Opens without asking CanOpenAsync first, unlike MAUI, whose TryOpenAsync opens only when
        /// an app can handle the URI and otherwise returns false.
        /// </summary>
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    sealed class ShareService : IShare
    {
        /// <summary>
        /// The share requests only print what is shared and check that shared files exist, where
        /// MAUI on Android opens the system share sheet.
        /// </summary>
        public Task RequestAsync(ShareTextRequest request)
        {
            Phone.Say($"[Share] \"{request.Title}\": {request.Text} {request.Uri}".TrimEnd());
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareFileRequest request)
        {
            PlatformServices.RequireFile(request.File?.FullPath);
            Phone.Say($"[Share] \"{request.Title}\": file {PlatformServices.Describe(request.File.FullPath)} as {request.File.ContentType}");
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareMultipleFilesRequest request)
        {
            foreach (var f in request.Files)
                PlatformServices.RequireFile(f.FullPath);
            Phone.Say($"[Share] \"{request.Title}\": files " + string.Join(", ", request.Files.Select(f => PlatformServices.Describe(f.FullPath))));
            return Task.CompletedTask;
        }
    }

    sealed class EmailService : IEmail
    {
        /// <summary>
        /// Compose is always reported as supported and is only printed, whereas MAUI on Android
        /// checks for an app that handles mail and starts it.
        /// </summary>
        public bool IsComposeSupported => true;

        public Task ComposeAsync(EmailMessage message)
        {
            message ??= new EmailMessage();
            var attachments = message.Attachments ?? new List<EmailAttachment>();
            foreach (var a in attachments)
                PlatformServices.RequireFile(a.FullPath);
            Phone.Say("[Email] compose: to " + string.Join(", ", message.To ?? new List<string>()) +
                (message.Cc?.Count > 0 ? "; cc " + string.Join(", ", message.Cc) : "") +
                $"; subject \"{message.Subject}\"");
            if (!string.IsNullOrEmpty(message.Body))
                Phone.Say("[Email] body: " + message.Body.Replace("\r", "").Replace("\n", " / "));
            foreach (var a in attachments)
                Phone.Say($"[Email] attachment: {PlatformServices.Describe(a.FullPath)} as {a.ContentType}");
            return Task.CompletedTask;
        }
    }

    /// <summary>The gallery and the camera: the user types the path of a picture file on this machine.</summary>
    sealed class MediaPickerService : IMediaPicker
    {
        readonly Android.Content.Context context;

        public MediaPickerService(Android.Content.Context context)
        {
            this.context = context;
        }

        public bool IsCaptureSupported => true;

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Pick("Pick a photo", options);

        /// <summary>
        /// Hands back at most one file, since one path is asked for, whereas MAUI's multiple
        /// pickers let the user choose several.
        /// </summary>
        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null)
        {
            var one = await Pick("Pick photos", options);
            return one == null ? new List<FileResult>() : new List<FileResult> { one };
        }

        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Pick("Take a photo (the camera's picture is a file you name)", options);

        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Pick("Pick a video", options);

        public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null)
        {
            var one = await Pick("Pick videos", options);
            return one == null ? new List<FileResult>() : new List<FileResult> { one };
        }

        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Pick("Record a video (a file you name)", options);

        /// <summary>Asks for a file path until it names a file, or the user cancels with an empty line; hands back a copy in the cache, as Android does.</summary>
        async Task<FileResult> Pick(string what, MediaPickerOptions options)
        {
            string message = "type the path of a file on this machine (an empty line cancels)";
            while (true)
            {
                var answer = await Phone.Ask(new PhoneQuestion("MediaPicker", options?.Title ?? what, message));
                if (string.IsNullOrWhiteSpace(answer))
                    return null;
                var path = answer.Trim().Trim('"');
                if (path.StartsWith("~/"))
                    path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), path[2..]);
                if (!File.Exists(path))
                {
                    message = $"no file at {path}; type the path of a file (an empty line cancels)";
                    continue;
                }
                var folder = Path.Combine(context.CacheDir.AbsolutePath, Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                var copy = Path.Combine(folder, Path.GetFileName(path));
                File.Copy(path, copy);
                Phone.Say($"[MediaPicker] picked {PlatformServices.Describe(path)}");
                return PickedFile.Create(copy);
            }
        }
    }

    /// <summary>
    /// A picked file whose OpenReadAsync reads it, as MAUI's Android build reads the picker's file. FileBase.OpenReadAsync calls
    /// the internal virtual PlatformOpenReadAsync, which the net10.0 build leaves throwing; only an assembly that may see
    /// Essentials' internals can override it, so the FileResult subclass is built at run time in an assembly that says so.
    /// </summary>
    public static class PickedFile
    {
        static readonly Func<string, FileResult> create = Build();

        public static FileResult Create(string path) => create(path);

        /// <summary>The override's body.</summary>
        public static Task<Stream> Open(FileBase file) => Task.FromResult<Stream>(File.OpenRead(file.FullPath));

        static Func<string, FileResult> Build()
        {
            var essentials = typeof(FileBase).Assembly.GetName().Name;
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("AndroidStandIn.PickedFiles"), AssemblyBuilderAccess.Run);
            assembly.SetCustomAttribute(new CustomAttributeBuilder(typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor(new[] { typeof(string) }), new object[] { essentials }));
            var type = assembly.DefineDynamicModule("PickedFiles").DefineType("AndroidStandIn.PickedFile", TypeAttributes.Public | TypeAttributes.Sealed, typeof(FileResult));
            var ctor = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string) });
            var il = ctor.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor(new[] { typeof(string) }));
            il.Emit(OpCodes.Ret);
            var platformOpen = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic)
                ?? throw new MissingMethodException(typeof(FileBase).FullName, "PlatformOpenReadAsync");
            var open = type.DefineMethod(platformOpen.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.CheckAccessOnOverride, typeof(Task<Stream>), Type.EmptyTypes);
            il = open.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(PickedFile).GetMethod(nameof(Open)));
            il.Emit(OpCodes.Ret);
            type.DefineMethodOverride(open, platformOpen);
            var built = type.CreateType();
            return path => (FileResult)Activator.CreateInstance(built, path);
        }
    }

    sealed class BrowserService : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            // Prints and returns true without opening anything, where MAUI on Android starts a
            // browser or custom tab.
            Phone.Say($"[Browser] open {uri.AbsoluteUri} ({options?.LaunchMode ?? BrowserLaunchMode.SystemPreferred})");
            return Task.FromResult(true);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>The runtime lets an assembly that carries this attribute reach the named assembly's internal members.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName)
        {
            AssemblyName = assemblyName;
        }

        public string AssemblyName { get; }
    }
}
