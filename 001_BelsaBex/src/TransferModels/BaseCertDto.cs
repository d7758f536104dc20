/*
 * Base for the certificate DTOs: an external reference, a deleted flag, and an int id marked
 * [NotMapped] so that Entity Framework leaves it out of column mapping.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace BelsaBex.TransferModels
{
    public class BaseCertDto
    {
        public string ExternalReference { get; set; }  
        public bool IsDeleted { get; set; }
        [NotMapped]
        public int id { get; set; }
    }
}
