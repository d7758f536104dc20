/*
 * Seven schedule kinds. None is 0, so it is the default for an unset field.
 */
namespace BelsaBex.Models;

public enum ScheduleType
{
    None,
    EIC,
    DEIC,
    EICRGRT100A,
    EICRLSS100A,
    EICR18_2,
    EIC18_2
}
