/*
 * Holds a verified flag, a CheckinAction, the expiry date as text, a role name, and PayPal and
 * trial flags.
 */
namespace BelsaBex.TransferModels
{
    public class CheckinResponseModel
    {
        public bool verified { get; set; }

        public CheckinAction action { get; set; }
        public string expiry_date {  get; set; }
        public string Role { get; set; }

        public bool IsPayPal {  get; set; }
        public bool IsTrial {  get; set; }
    }
}
