/*
 * Carries a whole certificate and, when filled, its parts: details, main and additional supplies,
 * minor works, boards, observations, images, schedule results, emergency-lighting lists, client,
 * installation, and the companies and engineers for design, construction, inspection and
 * verification. A related record can appear in up to three ways: an int id, an external reference
 * string, and a nested DTO. The certificate constructor fills only the flat fields. It turns type
 * and status into ints, navigation objects into external references and dates into fixed-pattern
 * text, and leaves ids and nested DTOs to the caller.
 */
using IxsaNia.TransferModels;
using BelsaBex.Models;
using System;
using System.Collections.Generic;

namespace BelsaBex.TransferModels
{
    public class CertificateDto : BaseCertDto
    {
        public CertificateDto() { }

        /// <summary>
        /// Each ?. lookup yields null when that company, engineer, client or installation is
        /// absent, so a sparse certificate converts without throwing. The constructor does not set
        /// any *_id int, the minor works, details and main supply references, IsFreshFromCloud, or
        /// the nested objects; they keep 0, null or false.
        /// </summary>
        public CertificateDto(certificate certificate)
        {
            this.ExternalReference = certificate.ExternalReference;  
            // Stored as the integer value of the source, so the receiver must map the number back
            // using the same numbering.
            this.type = (int)certificate.type;
            this.status = (int)certificate.status;
            this.job_no = certificate.job_no;
            this.master_no = certificate.master_no;
            this.client_external_reference = certificate.client?.ExternalReference;
            this.installation_external_reference = certificate.installation?.ExternalReference;
            this.con_design1_external_reference = certificate.con_design1?.ExternalReference;
            this.con_design2_external_reference = certificate.con_design2?.ExternalReference;
            this.eng_design1_external_reference = certificate.eng_design1?.ExternalReference;
            this.eng_design2_external_reference = certificate.eng_design2?.ExternalReference;
            this.con_construction_external_reference = certificate.con_construction?.ExternalReference;
            this.eng_con_external_reference = certificate.eng_construction?.ExternalReference;
            this.eng_con2_external_reference = certificate.eng_construction2?.ExternalReference;
            this.con_inspection_external_reference = certificate.con_inspection?.ExternalReference;
            this.eng_inspection1_reference = certificate.eng_inspection1?.ExternalReference;
            this.eng_inspection2_external_reference = certificate.eng_inspection2?.ExternalReference;
            this.con_verification_external_reference = certificate.con_verification?.ExternalReference;
            this.eng_verification1_external_reference = certificate.eng_verification1?.ExternalReference;
            this.eng_verification2_external_reference = certificate.eng_verification2?.ExternalReference;
            // The pattern gives a two-digit day and month, a four-digit year and 24-hour time with
            // seconds. For example, day 5 of month 3 at 14:07:09 prints as 05/03/, then the year,
            // then 14:07:09. In a .NET custom format, '/' and ':' stand for the current culture's
            // date and time separators, so the exact characters follow that culture.
            this.design1_date = certificate.design1_date.ToString("dd/MM/yyyy HH:mm:ss");
            this.design2_date = certificate.design2_date.ToString("dd/MM/yyyy HH:mm:ss");
            this.construction_date = certificate.construction_date.ToString("dd/MM/yyyy HH:mm:ss");
            this.construction2_date = certificate.construction2_date.ToString("dd/MM/yyyy HH:mm:ss");
            this.inspection1_date = certificate.inspection1_date.ToString("dd/MM/yyyy HH:mm:ss");
            this.inspection2_date = certificate.inspection2_date.ToString("dd/MM/yyyy HH:mm:ss");
            this.verification2_date = certificate.verification2_date.ToString("dd/MM/yyyy HH:mm:ss");
            this.verification1_date = certificate.verification1_date.ToString("dd/MM/yyyy HH:mm:ss");
            this.validate_date = certificate.validate_date.ToString("dd/MM/yyyy HH:mm:ss");
            this.validate_pass = certificate.validate_pass;
            this.validate_message = certificate.validate_message;
            this.validate_failed_page = certificate.validate_failed_page;
            this.design_departures = certificate.design_departures;
            this.design_exceptions = certificate.design_exceptions;
            this.inspection_departures = certificate.inspection_departures;
            this.inspection_exceptions = certificate.inspection_exceptions;
            this.construction_exceptions = certificate.construction_exceptions;
            this.construction_departures = certificate.construction_departures;
            this.amended_to_month = certificate.amended_to_month;
            this.amended_to_year = certificate.amended_to_year;
            // A null source becomes an empty string, so this field is never null after the
            // constructor, unlike the other copied strings.
            this.client_is_installation = certificate.client_is_installation ?? "";
            this.HasBeenCopied = certificate.HasBeenCopied;
            this.HasBeenCopyByUserId = certificate.HasBeenCopyByUserId;
            // The source property is HasBeenCopyByName; only the spelling differs from the DTO
            // property.
            this.HasBeenCopiedByName = certificate.HasBeenCopyByName;
            this.HasBeenClaimed = certificate.HasBeenClaimed;
            this.IsReassigned = certificate.IsReassigned;
            this.Version = certificate.Version;
            // next_due_date uses the same fixed pattern as the other certificate dates.
            this.next_due_date = certificate.next_due_date.ToString("dd/MM/yyyy HH:mm:ss");
            // Built from modified with the parameterless ToString, so unlike the dates above it is
            // not in the dd/MM/yyyy HH:mm:ss pattern.
            this.last_updated_string = certificate.modified.ToString();
        }

        public int type { get; set; }
        public int status { get; set; }
        public string job_no { get; set; }
        public string master_no { get; set; }
        public string last_updated_string { get; set; }
        /// <summary>
        /// The constructor sets none of the *_id fields below: a DTO built from a certificate has
        /// them all at 0 and relies on the external references instead.
        /// </summary>
        public int client_id { get; set; }
        public string client_external_reference { get; set; }
        public string client_is_installation { get; set; }
        public int installation_id { get; set; }
        public string installation_external_reference { get; set; }
        public int con_design1_id { get; set; }
        public string con_design1_external_reference { get; set; }
        public int con_design2_id { get; set; }
        public string con_design2_external_reference { get; set; }
        public int eng_design1_id { get; set; }
        public string eng_design1_external_reference { get; set; }
        public int eng_design2_id { get; set; }
        public string eng_design2_external_reference { get; set; }
        public int con_construction_id { get; set; }
        public string con_construction_external_reference { get; set; }
        public int eng_con_id { get; set; }
        public string eng_con_external_reference { get; set; }
        public int eng_con2_id { get; set; }
        public string eng_con2_external_reference { get; set; }
        public int con_inspection_id { get; set; }
        public string con_inspection_external_reference { get; set; }
        public int eng_inspection1_id { get; set; }
        /// <summary>
        /// eng_inspection1_reference is filled from eng_inspection1 just like its
        /// _external_reference siblings, despite the shorter name.
        /// </summary>
        public string eng_inspection1_reference { get; set; }
        public int eng_inspection2_id { get; set; }
        public string eng_inspection2_external_reference { get; set; }
        public int con_verification_id { get; set; }
        public string con_verification_external_reference { get; set; }
        public int eng_verification1_id { get; set; }
        public string eng_verification1_external_reference { get; set; }
        public int eng_verification2_id { get; set; }
        public string eng_verification2_external_reference { get; set; }
        public string design1_date { get; set; }
        public string design2_date { get; set; }
        public string construction_date { get; set; }
        public string construction2_date { get; set; }
        public string inspection1_date { get; set; }
        public string inspection2_date { get; set; }
        public string verification1_date { get; set; }
        public string verification2_date { get; set; }
        public string validate_date { get; set; }
        public bool validate_pass { get; set; }
        public string validate_message { get; set; }
        public int validate_failed_page { get; set; }
        public string design_departures { get; set; }
        public string design_exceptions { get; set; }
        public string construction_departures { get; set; }
        public string construction_exceptions { get; set; }
        public string inspection_departures { get; set; }
        public string inspection_exceptions { get; set; }
        public string amended_to_month { get; set; }
        public string amended_to_year { get; set; }
        public int minor_works_id { get; set; }
        /// <summary>
        /// The constructor fills neither the minor works, details and main supply references nor
        /// their ids, although the nested DTOs for those parts sit further down.
        /// </summary>
        public string minor_works_external_reference { get; set; }
        public int certificate_details_id { get; set; }
        public string certificate_details_external_reference { get; set; }
        public int main_supply_id { get; set; }
        public string main_supply_external_reference { get; set; }

        public string next_due_date { get; set; }

        /// <summary>
        /// The constructor does not set this flag, so a certificate converted there reports false.
        /// </summary>
        public bool IsFreshFromCloud { get; set; }
        public bool HasBeenCopied { get; set; }
        public string HasBeenCopyByUserId { get; set; }
        public string HasBeenCopiedByName { get; set; }
        public bool HasBeenClaimed { get; set; }

        public bool IsReassigned { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// The nested parts below stay null after either constructor and must be attached
        /// separately; unassigned lists are null, not empty.
        /// </summary>
        public CertificateDetailsDto Details { get; set; }
        public SupplyDto MainSupply { get; set; }
        public List<SupplyDto> AdditionalSupplies { get; set; }
        public MinorWorksDto MinorWorks { get; set; }
        public List<BoardDto> Boards { get; set; }
        public List<ObservationDto> Observations { get; set; }
        public List<AssociatedImageDto> AssociatedImages { get; set; }
        public List<ScheduleResultDto> ScheduleResults { get; set; }
        public List<EmergencyLightingDeviationsDto> EmergencyLightingDeviations { get; set; }
        public List<EmergencyLightingScheduleResultDto> EmergencyLightingSchedules { get; set; }
        public ClientDto Client { get; set; }
        public InstallationDto Installation { get; set; }
        public RelatedCompanyDto DesignCompany1 { get; set; }
        public RelatedCompanyDto DesignCompany2 { get; set; }
        public EngineerDto DesignEngineer1 { get; set; }
        public EngineerDto DesignEngineer2 { get; set; }
        public RelatedCompanyDto ConstructionCompany1 { get; set; }
        public EngineerDto ConstructionEngineer1 { get; set; }
        public EngineerDto ConstructionEngineer2 { get; set; }
        public RelatedCompanyDto InspectionCompany1 { get; set; }
        public EngineerDto InspectionEngineer1 { get; set; }
        public EngineerDto InspectionEngineer2 { get; set; }
        public RelatedCompanyDto VerificationCompany1 { get; set; }
        public EngineerDto VerificationEngineer1 { get; set; }
        public EngineerDto VerificationEngineer2 { get; set; }
    }
}
