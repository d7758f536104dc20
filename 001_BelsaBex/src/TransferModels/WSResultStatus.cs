/*
 * Mixes small codes 1 to 5 with OK as 200, and no member has the value 0.
 */
namespace BelsaBex.TransferModels
{
    public enum WSResultStatus
    {
        SUCCESS = 1,

        ERROR = 2,

        NOT_FOUND = 3,

        UNAUTHORISED = 4,
        OK = 200,
        EMPTY = 5,


    }
}
