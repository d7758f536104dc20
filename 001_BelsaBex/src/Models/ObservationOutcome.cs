/*
 * Nine outcome codes numbered 0 to 8, with Blank as the default value of zero.
 */
namespace BelsaBex.Models;

public enum ObservationOutcome
{
    Blank,
    C1,
    C2,
    C3,
    FI,
    NA,
    NV,
    Pass,
    Fail
}
