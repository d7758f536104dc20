/*
 * Holds the request and reply shapes for copying a certificate. A request names the source
 * certificate by external reference with an access key, and the reply returns the copied
 * certificate with an integer status.
 */
using BelsaBex.Models;

namespace BelsaBex.TransferModels
{
    public class CopiedCertificateDto
    {
        public CertificateDto Certificate { get; set; }
        public int Status { get; set; }

    }
    public class CopyCertificateRequest
    {
        public CopyCertificateRequest()
        {
        }

        public string AccessKey { get; set; }

        public string ExternalReference { get; set; }
        public string DeviceId { get; set; }

        /// <summary>
        /// This flag is false unless the caller sets it.
        /// </summary>
        public bool IncludeAdminData { get; set; }

    }

    public class CopyCertificateRequestDto
    {
        public string AccessKey { get; set; }

        public string CertificateExternalReference { get; set; }
    }
}
