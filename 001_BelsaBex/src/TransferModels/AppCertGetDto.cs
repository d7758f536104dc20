/*
 * Holds an API key, one certificate external reference and a flag for including admin data.
 */
namespace BelsaBex.TransferModels
{
    public class AppCertGetDto
    {
        public string ApiKey { get; set; }
        public string CertificateExternalReference { get; set; }
        public bool IncludeAdminData { get; set; }
    }
}
