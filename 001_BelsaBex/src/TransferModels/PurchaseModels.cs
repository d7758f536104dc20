/*
 * Reports an in-app purchase to the server with its id, token, data and integer state. The reply
 * is a success flag and an optional message.
 */
namespace BelsaBex.TransferModels
{
    public class PurchaseModel
    {
        public string access_key { get; set; }
        public string purchase_id { get; set; }
        public string purchase_token { get; set; }
        public string purchase_data { get; set; }
        public int purchase_state { get; set; }
    }

    public class PurchaseResponseModel
    {
        public bool success { get; set; }
        public string? message { get; set; }
    }
}
