/*
 * Names eleven admin roles, split into contractor and engineer kinds. Values count up from 0, so
 * inserting a member renumbers every later one.
 */
namespace BelsaBex.Controls
{
    public enum AdminType
    {
        DesignContractor,
        DesignContractor2,
        ConstructionContractor,
        InspectionContractor,
        DesignEngineer,
        DesignEngineer2,
        ConstructionEngineer,
        InspectionEngineer,
        InspectionEngineer2,
        BoardEngineer,
        ScheduleEngineer
    }
}
