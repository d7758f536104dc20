/*
 * Holds one user's name, email and id, with the id kept as a string.
 */
namespace BelsaBex.TransferModels
{
    public class AppUserListDto
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Id{ get; set; }
    }
}
