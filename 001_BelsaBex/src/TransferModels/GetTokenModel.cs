/*
 * Token request and reply. Each carries an integer token type next to the access key or the
 * returned token.
 */
namespace BelsaBex.TransferModels
{
    public class GetTokenModel
    {
        public string access_key { get; set; }
        public int token_type { get; set; }
    }

    public class GetTokenResponseModel
    {
        public string access_token { get; set; }
        public int token_type { get; set; }
    }
}
