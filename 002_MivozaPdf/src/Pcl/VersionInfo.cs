/*
 * Holds the library's version strings as constants; the class carries no other state or behavior.
 */
namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Contains library version information.
    /// </summary>
    internal class VersionInfo
    {
        private const string apiVersion = "8.3.3";

        internal const string version = "8.3.3.9";

        internal const string productVersion = "8.3.3";

        public VersionInfo()
        {
        }
    }
}
