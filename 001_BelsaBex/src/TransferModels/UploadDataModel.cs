/*
 * Pairs an access key with one text payload for upload.
 */
namespace BelsaBex.TransferModels
{
    public class UploadDataModel
    {
        public string access_key { get; set; }
        public string data { get; set; }
    }
}
