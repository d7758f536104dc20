namespace IxsaNia.Enums;

/// <summary>
/// Kinds of emergency lighting schedule; Unknown is the default value 0.
/// </summary>
public enum EmergencyLightingScheduleType
{
    Unknown,
    Design,
    Installation,
    Verification,
    Generic,

    /// <summary>
    /// The name the deviation code uses for the default value: no type chosen.
    /// </summary>
    None = Unknown
}
