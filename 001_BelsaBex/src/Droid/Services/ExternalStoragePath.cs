/*
 * Implements IExternalFileStorage on Android. It resolves a path under the device's external
 * storage directory, but only while that storage is mounted.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;
using BelsaBex.Droid;
using BelsaBex.Controls;

namespace BelsaBex.Droid.Services
{
    public class ExternalStoragePath : IExternalFileStorage
    {
        public string GetExternalStoragePath(string path)
        {
            if (Android.OS.Environment.ExternalStorageState == Android.OS.Environment.MediaMounted)
            {
                // The path argument is added to the root as it is, with no separator, so it should
                // start with a slash. For example, a root of /sdcard and a path of /Docs give
                // /sdcard/Docs.
                return new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + path).AbsolutePath;
            }

            // If storage is not mounted, callers get an empty string instead of a path.
            return "";
        }

        public Task<string> GetPath(string filename, byte[] bytes)
        {
            return null;
        }
    }
}
