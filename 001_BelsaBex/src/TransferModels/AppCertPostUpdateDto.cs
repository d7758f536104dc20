/*
 * Wraps one full CertificateDto with an access key, a device id and a force flag.
 */
namespace BelsaBex.TransferModels
{
    public class AppCertPostUpdateDto
    {
        public string access_key { get; set; }
        public CertificateDto Certificate { get; set; }
        public string DeviceId { get; set; }
        public bool Force { get; set; }
    }
}
