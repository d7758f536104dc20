/*
 * Has the same shape as AppCertGetUpdatesDto, but carries full CertificateDto objects and uses
 * WSResultStatus2 for its status.
 */
using System.Collections.Generic;

namespace BelsaBex.TransferModels
{
    public class AppGetCertUpdatesDto
    {
        public List<string> DeletedCerts { get; set; }
        public List<CertificateDto> Certificates { get; set; }

        public bool Success { get; set; }
        public WSResultStatus2 Status { get; set; }

    }
}
