/*
 * A SQLite-mapped base_model record holding one CertificateReference string.
 */
using SQLite;

namespace BelsaBex.Models
{
    public class DeletedCertificate : base_model
    {
        public string CertificateReference { get; set; }
    }
}
