/*
 * Transfer shapes for emergency lighting deviations and schedule results, carrying Type as a plain
 * int instead of an enum, with an ExternalReference string alongside the ids.
 */
using System;

namespace IxsaNia.TransferModels
{
    public class EmergencyLightingDeviationsDto
    {
        public int Type { get; set; }

        public string ClauseNumber { get; set; }

        public string Details { get; set; }

        public int EmergencyLightingScheduleResultId { get; set; }

        public string ExternalReference { get; set; }
    }


    public class EmergencyLightingScheduleResultDto
    {
        public int Type { get; set; }

        public int EmergencyLightingScheduleId { get; set; }

        public string Outcome { get; set; }

        public string ExternalReference { get; set; }
    }
}
