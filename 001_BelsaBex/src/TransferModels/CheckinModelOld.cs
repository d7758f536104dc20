/*
 * Holds an access key and app version, without the action that CheckinModel adds.
 */
namespace BelsaBex.TransferModels
{
    public class CheckinModelOld
    {
        public string access_key { get; set; }
        public string app_version { get; set; }
    }
}
