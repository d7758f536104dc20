/*
 * Five account states numbered 0 to 4, so NotVerified is the default value.
 */
namespace BelsaBex.TransferModels
{
    public enum AccountStatus
    {
        NotVerified,
        Normal,
        Free,
        Seated,
        Unseated,
    }
}
