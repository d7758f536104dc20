/*
 * Groups a device id and an API key with a list of certificate external references.
 */
using System.Collections.Generic;

namespace BelsaBex.TransferModels
{
    public class AppCertConfirmDto
    {
        public string DeviceId { get; set; }
        public string ApiKey { get; set; }
        public List<string> CertificateExternalReferences { get; set; }
    }
}
