/*
 * Company record with flags for whether it is updated, free or deleted, alongside its name and
 * email.
 */
namespace BelsaBex.TransferModels
{
    public class CompanyDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public bool IsUpdated { get; set; }
        public bool IsFree { get; set; }
        public bool IsDeleted { get; set; }
    }
}
