namespace BelsaBex.TransferModels
{
    /// <summary>
    /// Status is a bare integer here rather than a status enum.
    /// </summary>
    public class CertSyncPostResponse
    {
        public string TimeSynced { get; set; }
        public int Status { get; set; }
    }
}
