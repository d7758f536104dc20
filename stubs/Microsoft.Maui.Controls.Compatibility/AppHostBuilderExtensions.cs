// Stands in for UseMauiCompatibility of the Microsoft.Maui.Controls.Compatibility package, which MAUI's net10.0
// build does not ship. The app calls it in IxsaNia/MauiProgram.cs and uses no legacy layout or renderer, so there is
// nothing for it to register: it hands the builder back.
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;
    }
}
