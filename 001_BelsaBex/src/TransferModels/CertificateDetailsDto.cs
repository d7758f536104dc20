/*
 * Carries the free-text details section of a certificate: report extent, reasons and limitations,
 * previous-record fields, serial numbers, condition notes, dates, and emergency-lighting entries
 * with two sets of category values. Nearly every field is a string, so values pass through
 * unchanged and unparsed. The certificate_details constructor copies each field across and turns
 * the two dates into text. It reduces the schedule engineer to an external reference string.
 */
using BelsaBex.Models;

namespace BelsaBex.TransferModels
{
    public class CertificateDetailsDto: BaseCertDto
    {
        public CertificateDetailsDto() { }

        /// <summary>
        /// Assigns each DTO field from the same-named details field, except
        /// schedule_engineer_external_reference, which is taken from schedule_eng.
        /// schedule_engineer_id is not assigned and stays 0, and the inherited id and IsDeleted
        /// also keep their defaults.
        /// </summary>
        public CertificateDetailsDto(certificate_details details)
        {

            this.ExternalReference = details.ExternalReference;
            this.installation_extent = details.installation_extent;
            this.labc_no = details.labc_no;
            this.eic_type = details.eic_type;
            this.comments = details.comments;
            this.next_inspection = details.next_inspection;
            this.serial_multifunction = details.serial_multifunction;
            this.serial_resistance = details.serial_resistance;
            this.serial_continuity = details.serial_continuity;
            this.serial_earth_electrode = details.serial_earth_electrode;
            this.operation_limits= details.operation_limits;
            this.amended_month = details.amended_month;
            this.amended_year= details.amended_year;
            this.overall_condition= details.overall_condition;
            this.general_condition= details.general_condition;
            // Both dates use the parameterless ToString, so their text is not in the dd/MM/yyyy
            // HH:mm:ss pattern that CertificateDto applies to its own dates.
            this.inspection_date = details.inspection_date.ToString();
            this.schedule_date = details.schedule_date.ToString();
            // Null when no schedule engineer is attached, rather than an exception.
            this.schedule_engineer_external_reference= details.schedule_eng?.ExternalReference;
            this.serial_earth_fault= details.serial_earth_fault;
            this.serial_rcd=details.serial_rcd;
            this.risk_assessment=details.risk_assessment;
            this.report_reasons= details.report_reasons;
            this.estimated_age= details.estimated_age;
            this.previous_date_known= details.previous_date_known;
            this.previous_date= details.previous_date;
            this.records_available=details.records_available;
            this.records_held_by=details.records_held_by;
            this.previous_report_no=details.previous_report_no;
            this.premises_description=details.premises_description;
            this.alterations_made=details.alterations_made;
            // alterations_age is copied from its own field on the details.
            this.alterations_age=details.alterations_age;
            this.report_extent=details.report_extent;
            this.agreed_limitations=details.agreed_limitations;
            this.agreed_with=details.agreed_with;
            this.emergency_escape_lighting=details.emergency_escape_lighting;
            this.emergency_safety_lighting=details.emergency_safety_lighting;
            this.open_area_lighting=details.open_area_lighting;
            this.standby_generator_system=details.standby_generator_system;
            this.standby_lighting=details.standby_lighting;
            this.partial_standby_lighting=details.partial_standby_lighting;
            this.high_risk_task_area_lighting=details.high_risk_task_area_lighting;
            this.self_contained_emergency_luminaire=details.self_contained_emergency_luminaire;
            this.central_battery_system=details.central_battery_system;
            this.combined_emergency_luminaire=details.combined_emergency_luminaire;
            this.el_category_duration_1=details.el_category_duration_1;
            this.el_category_duration_2=details.el_category_duration_2;
            this.el_category_facilities_1 = details.el_category_facilities_1;
            this.el_category_facilities_2 = details.el_category_facilities_2;
            this.el_category_mode_1 = details.el_category_mode_1;
            this.el_category_mode_2 = details.el_category_mode_2;
            this.el_category_type_1 = details.el_category_type_1;
            this.el_category_type_2 = details.el_category_type_2;
        }
        /// <summary>
        /// Any property added below also needs a matching line in the constructor; otherwise it
        /// stays null when the DTO is built from a details model.
        /// </summary>
        public string installation_extent { get; set; }
        public string labc_no { get; set; }
        public string eic_type { get; set; }
        public string comments { get; set; }
        public string next_inspection { get; set; }
        public string serial_multifunction { get; set; }
        public string serial_resistance { get; set; }
        public string serial_continuity { get; set; }
        public string serial_earth_electrode { get; set; }
        public string serial_earth_fault { get; set; }
        public string serial_rcd { get; set; }
        public string risk_assessment { get; set; }
        public string report_reasons { get; set; }
        public string estimated_age { get; set; }
        /// <summary>
        /// previous_date is assigned directly rather than through ToString, unlike inspection_date
        /// and schedule_date, so the constructor passes it through as the details model holds it.
        /// </summary>
        public string previous_date_known { get; set; }
        public string previous_date { get; set; }
        public string records_available { get; set; }
        public string records_held_by { get; set; }
        public string previous_report_no { get; set; }         
        public string premises_description {  get; set; }

        public string alterations_made { get; set; }
        public string alterations_age { get; set; }       

        public string report_extent { get; set; }
        public string agreed_limitations { get; set; }

        public string agreed_with { get; set; }

        public string operation_limits {  get; set; }

        public string amended_month { get; set; }

        public string amended_year { get; set; }
        public string overall_condition { get; set; }
        public string general_condition { get; set; }
        public string inspection_date { get; set; }
        public string schedule_date { get; set; }
        /// <summary>
        /// Not set by the constructor: after conversion, only the external reference identifies the
        /// schedule engineer.
        /// </summary>
        public int schedule_engineer_id { get; set; }
        public string schedule_engineer_external_reference { get; set; }
        public string emergency_escape_lighting { get; set; }
        public string emergency_safety_lighting { get; set; }
        public string open_area_lighting { get; set; }
        public string standby_lighting { get; set; }
        public string partial_standby_lighting { get; set; }
        public string high_risk_task_area_lighting { get; set; }
        public string self_contained_emergency_luminaire { get; set; }
        public string central_battery_system { get; set; }
        public string combined_emergency_luminaire { get; set; }
        public string standby_generator_system { get; set; }
        /// <summary>
        /// Two parallel category sets, _1 and _2, each have a type, mode, facilities and duration.
        /// The constructor copies all eight separately, and nothing ties one set to the other.
        /// </summary>
        public string el_category_type_1 { get; set; }
        public string el_category_mode_1 { get; set; }
        public string el_category_facilities_1 { get; set; }
        public string el_category_duration_1 { get; set; }
        public string el_category_type_2 { get; set; }
        public string el_category_mode_2 { get; set; }
        public string el_category_facilities_2 { get; set; }
        public string el_category_duration_2 { get; set; }
    }
}
