using Android.App;
using Android.Runtime;
using System;

namespace BelsaBex;

/// <summary>
/// The Android application class: Android creates it when the process starts, and its OnCreate builds
/// the MauiApp (with its services and the DependencyService registrations) before MainActivity opens.
/// </summary>
[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => IxsaNia.MauiProgram.CreateMauiApp();
}
