/*
 * Logout request pairing the username with the access key it is ending.
 */
namespace BelsaBex.TransferModels
{
    public class LogoutModel
    {
        public string Username { get; set; }
        public string AccessKey { get; set; }
    }
}
