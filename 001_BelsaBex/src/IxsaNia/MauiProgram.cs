using CommunityToolkit.Maui;
using Maui.PDFView;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;

namespace IxsaNia
{

    /// <summary>
    /// Composition root for the Android app: it registers the UI toolkits, PDF viewing and the
    /// platform services used through DependencyService.
    /// </summary>
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<BelsaBex.App>()
                .UseMauiCommunityToolkit()
                .UseMauiCompatibility()
                .UseMauiPdfView();
#if ANDROID
            // The handler mappings style Android views; MAUI's net10.0 build has none, so they stay out there.
            Handlers.HandlerManager.Initialise();
#endif




            // Each interface maps to one Android implementation, so callers resolving it through
            // DependencyService get this service on this platform.
            DependencyService.Register<BelsaBex.Controls.IMediaService, BelsaBex.Droid.Services.MediaService>();


            DependencyService.Register<BelsaBex.Controls.IExternalFileStorage, BelsaBex.Droid.Services.ExternalStoragePath>();

            DependencyService.Register<BelsaBex.Controls.IPurchaseData, BelsaBex.Droid.Services.GetPurchaseData>();



            // Build must come after every Use call on the builder.
            return builder.Build();
        }
    }


}
