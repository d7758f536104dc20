/*
 * Builds the displayed version as "v" plus the installed app version, with a label added when
 * DataService.ApiUrl matches one of three fixed non-production addresses.
 */
namespace BelsaBex.Helpers
{
    public static class VersionManager
    {
        public static string Version
        {
            get
            {
                string str = "";
                // Exact string comparison, so any other form of the address gets no label.
                if (DataService.ApiUrl == "https://dev.certapp.example/api/")
                {
                    str = " (Dev1)";
                }
                else if (DataService.ApiUrl == "https://dev2.certapp.example/api/")
                {
                    str = " (Dev2)";
                }
                else if (DataService.ApiUrl == "http://localhost:54779/api/")
                {
                    str = " (Local)";
                }

                return "v" + VersionTracking.CurrentVersion + str;
            }
        }
    }
}
