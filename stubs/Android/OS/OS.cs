// Stand-in for Android.OS of Mono.Android: Bundle, IBinder and the storage Environment the app's Android files call.
// The device's storage is a folder on this machine, DeviceRoot, which the host sets from its command line before the
// app starts (Android's /data and /storage/emulated/0 are folders under it).
using System;

namespace Android.OS
{
    /// <summary>Stands in for android.os.Bundle, the saved state handed to Activity.OnCreate.</summary>
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>Stands in for android.os.IBinder (a window token).</summary>
    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public static class Environment
    {
        public const string MediaMounted = "mounted";
        public const string MediaUnmounted = "unmounted";

        static string deviceRoot = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "device-data");

        /// <summary>
        /// Stand-in only: the folder on this machine that holds the device's storage. The host sets it before the app
        /// starts; by default it is ./device-data.
        /// </summary>
        public static string DeviceRoot
        {
            get => deviceRoot;
            set => deviceRoot = System.IO.Path.GetFullPath(value);
        }

        /// <summary>Android's /data: app-private storage.</summary>
        public static Java.IO.File DataDirectory => new Java.IO.File(System.IO.Path.Combine(DeviceRoot, "data"));

        /// <summary>Android's primary shared storage, /storage/emulated/0.</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = new Java.IO.File(System.IO.Path.Combine(DeviceRoot, "storage", "emulated", "0"));
                dir.Mkdirs();
                return dir;
            }
        }

        /// <summary>"mounted" when the shared storage folder can be used, else "unmounted".</summary>
        public static string ExternalStorageState
        {
            get
            {
                try
                {
                    return ExternalStorageDirectory.Exists() ? MediaMounted : MediaUnmounted;
                }
                catch (Exception)
                {
                    return MediaUnmounted;
                }
            }
        }
    }
}
