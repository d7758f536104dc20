/*
 * Holds a success flag and a message string describing the result.
 */
namespace BelsaBex.TransferModels
{
    public class ChangePasswordResponseModel
    {
        public bool success { get; set; }
        public string message { get; set; }
    }
}
