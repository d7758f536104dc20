/*
 * Values equal the HTTP status codes they name, such as 404 for NOTFOUND, so none is 0.
 */
namespace BelsaBex.TransferModels
{
    public enum ResponseStatus
    {
        OK = 200,
        PASSWORDNEEDSRESET = 202,
        NOTFOUND = 404,
        UNAUTHORIZED = 401,
        ERROR = 500,
        UNPROCESSABLE = 422
    }
}
