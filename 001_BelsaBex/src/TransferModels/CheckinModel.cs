/*
 * Holds an access key, an app version string and a CheckinAction value.
 */
namespace BelsaBex.TransferModels
{
    public class CheckinModel
    {
        public string access_key { get; set; }

        public string app_version {  get; set; }

        public CheckinAction action { get; set; }
    }
}
