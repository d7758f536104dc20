/*
 * Request carrying a username for a password reset, and the server's reply with a success flag and
 * message.
 */
namespace BelsaBex.TransferModels
{
    public class ForgotPasswordModel
    {
        public string username { get; set; }
    }

    public class ForgotPasswordResponseModel
    {
        public bool success { get; set; }
        public string message { get; set; }
    }
}
