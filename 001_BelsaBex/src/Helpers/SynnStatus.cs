/*
 * Six status values, Success through Canceled, numbered 0 to 5.
 */
namespace BelsaBex.Helpers;

public enum SynnStatus
{
    Success,
    AlreadySyncing,
    Error,
    Unauthorised,
    NoInternet,
    Canceled
}
