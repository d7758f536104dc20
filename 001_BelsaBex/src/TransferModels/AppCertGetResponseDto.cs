/*
 * Pairs a success flag and status with one CertificateDto, which stays null unless assigned.
 */
namespace BelsaBex.TransferModels
{
    public class AppCertGetResponseDto
    {
        public bool Success { get; set; }
        public CertificateDto Certificate { get; set; }
        public WSResultStatus Status { get; set; }
    }
}
