// Stand-in for Android.Util.Log of Mono.Android (logcat). Lines go, in logcat's brief format, to the file logcat.txt
// in the device's storage root (Android.OS.Environment.DeviceRoot), as adb logcat would show them.
using System;
using System.IO;

namespace Android.Util
{
    public static class Log
    {
        static readonly object gate = new object();

        /// <summary>Writes a debug line; returns the number of bytes written, as Android does.</summary>
        public static int Debug(string tag, string msg) => Println('D', tag, msg);

        static int Println(char priority, string tag, string msg)
        {
            var line = $"{DateTime.Now:MM-dd HH:mm:ss.fff} {priority}/{tag}: {msg}{System.Environment.NewLine}";
            lock (gate)
            {
                Directory.CreateDirectory(Android.OS.Environment.DeviceRoot);
                File.AppendAllText(Path.Combine(Android.OS.Environment.DeviceRoot, "logcat.txt"), line);
            }
            return System.Text.Encoding.UTF8.GetByteCount(line);
        }
    }
}
