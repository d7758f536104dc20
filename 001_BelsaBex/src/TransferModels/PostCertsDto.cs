/*
 * Uploads a batch of certificates with an access key and since-date. The list is nullable.
 */
using System.Collections.Generic;

namespace BelsaBex.TransferModels
{
    public class PostCertsDto
    {
        public string access_key { get; set; }
        public string SinceDate { get; set; }
        public List<CertificateDto>? Certificates { get; set; }
    }
}
