/*
 * Six certificate states, NotStarted through Rejected, numbered 0 to 5.
 */
namespace BelsaBex.Enums
{
    public enum CertificateStatus
    {
        NotStarted,
        InProgress,
        Completed,
        Mastered,
        SignedOff,
        Rejected
    }
}
