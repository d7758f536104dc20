/*
 * The current user as the server reports it: identity, name, and flags for seat, update and
 * deletion state.
 */
namespace BelsaBex.TransferModels
{
    public class ThisUserDto
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsSeated { get; set; }
        public bool IsUpdated { get; set; }
        public bool IsDeleted { get; set; }
    }
}
