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
    Note,

    /// <summary>
    /// Other names the code uses for the default value: no code chosen yet (None, NotSet), which is
    /// drawn on the PDFs as not applicable (NotApplicable).
    /// </summary>
    None = Blank,
    NotSet = Blank,
    NotApplicable = Blank
}
