/*
 * Six serial number kinds, numbered 0 to 5 in declaration order.
 */
namespace BelsaBex.Controls
{
    public enum SerialNoTypes
    {
        Multifunctional,
        Continuity,
        InsulationResistance,
        EarthFault,
        RCD,
        Other
    }
}
