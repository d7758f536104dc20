/*
 * Combines input fields (an access key and a since-date) with result fields: client, installation,
 * engineer and related-company lists, settings, current role, server time, success flag and
 * status. Dates and times are plain strings.
 */
using System.Collections.Generic;

namespace BelsaBex.TransferModels
{
    public class CheckUpdatesDto
    {
        public string access_key { get; set; }
        public string SinceDate { get; set; }
        public List<ClientDto> Clients { get; set; }
        public List<InstallationDto> Installations { get; set; }
        public List<EngineerDto> Engineers { get; set; }
        public List<RelatedCompanyDto> RelatedCompanies { get; set; }
        public AppSettingDto Settings { get; set; }

        public bool Success { get; set; }
        public string CurrentRole { get; set; }
        public string ServerTime { get; set; }
        public WSResultStatus2 Status { get; set; }
    }
}
