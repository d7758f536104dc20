/*
 * Like ResponseStatus without 202: values equal HTTP codes, so none is 0.
 */
namespace BelsaBex.TransferModels;

public enum WSResultStatus2
{
    OK = 200,
    NOTFOUND = 404,
    UNAUTHORIZED = 401,
    ERROR = 500,
    UNPROCESSABLE = 422
}
