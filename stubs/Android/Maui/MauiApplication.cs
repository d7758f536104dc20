// Stands in for Microsoft.Maui.MauiApplication of MAUI's Android build: the app's Android Application class. When Android
// creates the process it calls OnCreate on the UI thread, which installs the platform services, builds the MauiApp the
// app's CreateMauiApp returns, and creates the app's IApplication with its handler.
using System;
using Android.Runtime;
using AndroidStandIn;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application
    {
        IMauiContext applicationContext;

        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
            Current = this;
        }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; protected set; }

        public IApplication Application { get; protected set; }

        internal IMauiContext ApplicationContext => applicationContext;

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            if (UiLoop.Main == null || !UiLoop.Main.IsLoopThread)
                throw new InvalidOperationException("MauiApplication.OnCreate runs on the UI thread (AndroidStandIn.UiLoop).");
            PlatformServices.Install(GetType().Assembly);
            var mauiApp = CreateMauiApp();
            applicationContext = new MauiContext(mauiApp.Services);
            Services = applicationContext.Services;
            Application = Services.GetRequiredService<IApplication>();
            Application.Handler = new StandInElementHandler(applicationContext);
            base.OnCreate();
        }
    }
}
