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
    Generic
}
