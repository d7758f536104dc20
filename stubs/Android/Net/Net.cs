// Stand-in for the namespace Android.Net of Mono.Android: the app imports it (Droid/Services/ExternalStoragePath.cs)
// and uses nothing from it.
namespace Android.Net
{
    internal static class NamespacePlaceholder
    {
    }
}
