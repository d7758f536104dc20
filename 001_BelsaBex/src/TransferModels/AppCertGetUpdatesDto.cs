/*
 * Describes a batch of certificate changes as two lists: external references of deleted
 * certificates, and CertificateDownloadDto summaries. A success flag and status accompany both
 * lists. Each summary carries client and installation references, a type code, a version and a
 * last-update time kept as text, not the full CertificateDto graph.
 */
using System;
using System.Collections.Generic;

namespace BelsaBex.TransferModels
{
    public class AppCertGetUpdatesDto
    {
        public List<string> DeletedCerts { get; set; }
        public List<CertificateDownloadDto> Certificates { get; set; }

        public bool Success { get; set; }
        public WSResultStatus Status { get; set; }
    }

    public class CertificateDownloadDto
    {
        public string CertificateExternalReference { get; set; }
        public string ClientExternalReference { get; set; }
        public bool InstallationIsClient { get; set; }
        public string InstallationExternalReference { get; set; }
        public string CertificateReference { get; set; }
        public string CertificateLastUpdate { get; set; }
        public int CertificateType { get; set; }
        public string Version { get; set; }
    }
}
