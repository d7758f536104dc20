/*
 * Exchanges an access key for a token. The request holds the key, and the reply holds the token, a
 * success flag and a message.
 */
namespace BelsaBex.TransferModels
{
    public class GetAccessTokenResponseModel
    {
        public string Token { get; set; }
        public bool Successful { get; set; }
        public string Message { get; set; }
    }

    public class GetAccessTokenModel
    {
        public string AccessKey { get; set; }
    }
}
