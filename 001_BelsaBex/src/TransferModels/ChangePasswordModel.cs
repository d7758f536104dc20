/*
 * Holds an access key plus the old and new password strings.
 */
namespace BelsaBex.TransferModels
{
    public class ChangePasswordModel
    {
        public string access_key { get; set; }
        public string old_password { get; set; }
        public string new_password { get; set; }
    }
}
