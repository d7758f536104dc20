/*
 * Holds one record of app settings: two colour strings, the certificate numbering values (next
 * number, prefix, suffix and auto-generate flag), cloud-sync flags and an IsUpdated marker.
 * Colours are plain strings, and no format is enforced here.
 */
namespace BelsaBex.TransferModels
{
    public class AppSettingDto
    {
        public int Id { get; set; }
        public string PrimaryColor { get; set; }
        public string TableHeaderColor { get; set; }
        public bool AutoGenerateCertNumber { get; set; }
        public int NextCertNumber { get; set; }
        public string CertNumberSuffix { get; set; }
        public string CertNumberPrefix { get; set; }
        public bool AutomaticCloudSync { get; set; }
        public bool SyncOverWifi { get; set; }
        public bool EngineerCanChangeSettings { get; set; }
        public bool IsUpdated { get; set; }
    }
}
