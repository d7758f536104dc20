// Stands in for UseMauiCommunityToolkit of the CommunityToolkit.Maui package (not served here), which
// IxsaNia/MauiProgram.cs calls: it registers the toolkit's services (the file saver) and hands the builder back.
using CommunityToolkit.Maui.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<IFileSaver>(FileSaver.Default);
            return builder;
        }
    }
}
