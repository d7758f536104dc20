namespace BelsaBex.Models;

/// <summary>
/// Schedule results; the same as ObservationOutcome plus LIM, X and Note.
/// </summary>
public enum ScheduleResult
{
    Blank,
    C1,
    C2,
    C3,
    FI,
    NA,
    NV,
    Pass,
    Fail,
    LIM,
    X,
    Note
}
