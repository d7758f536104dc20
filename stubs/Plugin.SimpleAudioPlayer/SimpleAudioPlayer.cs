// Stands in for the Plugin.SimpleAudioPlayer package (not served here). The app imports its namespace (Globals.cs,
// Models/certificate.ValidationChecks.cs, CircuitsWindows_18_2.EmptyHolderClass/.TestRowGrid.xaml.cs,
// Views/Generic/CertificateShell.cs) and calls nothing from it, so the namespace is all there is.
namespace Plugin.SimpleAudioPlayer
{
    internal static class NamespacePlaceholder
    {
    }
}
