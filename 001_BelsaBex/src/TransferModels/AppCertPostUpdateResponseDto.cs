/*
 * Holds a status, an UpdateSinceLast flag, and the server time, last-sync date and last-sync user
 * as plain strings.
 */
namespace BelsaBex.TransferModels
{
    public class AppCertPostUpdateResponseDto
    {
        public string ServerTimeStamp { get; set; }
        public WSResultStatus Status { get; set; }
        public bool UpdateSinceLast {  get; set; }
        public string LastSyncDate { get; set; }
        public string LastSyncUser { get; set; }
    }
}
