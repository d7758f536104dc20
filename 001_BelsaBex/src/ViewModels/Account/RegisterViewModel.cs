/*
 * Holds registration form input: username, first and last name, a password entered twice and an
 * acceptance string. All of them start empty, and none calls Changed when set.
 */
namespace BelsaBex.ViewModels.Account
{
    public class RegisterViewModel: NotifyBase
    {
        public string Username { get; set; } = "";

        public string Password { get; set; } = "";

        public string FirstName { get; set; } = "";

        public string LastName { get; set; } = "";

        public string Password2 { get; set; } = "";

        public string Accepted { get; set; } = "";

    }
}
