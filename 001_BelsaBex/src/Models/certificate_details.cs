using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using BelsaBex.Helpers;
using SQLite;

namespace BelsaBex.Models
{
    /// <summary>
    /// The report and installation details of a certificate (certificate.certificate_details_id).
    /// The columns match CertificateDetailsDto, except that the two dates are DateTime here and the
    /// schedule engineer is stored by local id. The PascalCase [Ignore] wrappers are what the EICR
    /// pages bind; they write the column and raise PropertyChanged.
    /// </summary>
    public class certificate_details : base_model, INotifyPropertyChanged
    {
        /// <summary>
        /// Text columns start as "" so the pages and the PDF builders can read them without null
        /// checks; both dates start as now.
        /// </summary>
        public certificate_details()
        {
            installation_extent = "";
            labc_no = "";
            eic_type = "";
            comments = "";
            next_inspection = "";
            serial_multifunction = "";
            serial_resistance = "";
            serial_continuity = "";
            serial_earth_electrode = "";
            serial_earth_fault = "";
            serial_rcd = "";
            risk_assessment = "";
            report_reasons = "";
            estimated_age = "";
            previous_date_known = "";
            previous_date = "";
            records_available = "";
            records_held_by = "";
            previous_report_no = "";
            premises_description = "";
            alterations_made = "";
            alterations_age = "";
            report_extent = "";
            agreed_limitations = "";
            agreed_with = "";
            operation_limits = "";
            amended_month = "";
            amended_year = "";
            overall_condition = "";
            general_condition = "";
            emergency_escape_lighting = "";
            emergency_safety_lighting = "";
            open_area_lighting = "";
            standby_lighting = "";
            partial_standby_lighting = "";
            high_risk_task_area_lighting = "";
            self_contained_emergency_luminaire = "";
            central_battery_system = "";
            combined_emergency_luminaire = "";
            standby_generator_system = "";
            el_category_type_1 = "";
            el_category_mode_1 = "";
            el_category_facilities_1 = "";
            el_category_duration_1 = "";
            el_category_type_2 = "";
            el_category_mode_2 = "";
            el_category_facilities_2 = "";
            el_category_duration_2 = "";
            inspection_date = DateTime.Now;
            schedule_date = DateTime.Now;
            schedule_engineer_id = 0;
        }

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
        public string previous_date_known { get; set; }
        public string previous_date { get; set; }
        public string records_available { get; set; }
        public string records_held_by { get; set; }
        public string previous_report_no { get; set; }
        public string premises_description { get; set; }
        public string alterations_made { get; set; }
        public string alterations_age { get; set; }
        public string report_extent { get; set; }
        public string agreed_limitations { get; set; }
        public string agreed_with { get; set; }
        public string operation_limits { get; set; }
        public string amended_month { get; set; }
        public string amended_year { get; set; }
        public string overall_condition { get; set; }
        public string general_condition { get; set; }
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
        public string el_category_type_1 { get; set; }
        public string el_category_mode_1 { get; set; }
        public string el_category_facilities_1 { get; set; }
        public string el_category_duration_1 { get; set; }
        public string el_category_type_2 { get; set; }
        public string el_category_mode_2 { get; set; }
        public string el_category_facilities_2 { get; set; }
        public string el_category_duration_2 { get; set; }
        public DateTime inspection_date { get; set; }
        public DateTime schedule_date { get; set; }
        public int schedule_engineer_id { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        void Changed(params string[] names)
        {
            foreach (var name in names)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        engineer _schedule_eng;

        /// <summary>
        /// The engineer who signs the inspection schedule. Setting it also sets
        /// schedule_engineer_id (0 for none).
        /// </summary>
        [Ignore]
        public engineer schedule_eng
        {
            get => _schedule_eng;
            set
            {
                _schedule_eng = value;
                schedule_engineer_id = value?.id ?? 0;
                Changed(nameof(schedule_eng));
            }
        }

        /// <summary>
        /// Reads the schedule engineer back from the stored id.
        /// </summary>
        public void LoadDetails()
        {
            if (schedule_engineer_id > 0)
            {
                schedule_eng = AppSettings.Database.Find<engineer>(schedule_engineer_id);
            }
            else
            {
                _schedule_eng = null;
            }
        }

        /// <summary>
        /// The date of the next inspection: the inspection date plus the interval in
        /// next_inspection ("5 Years", "6 Months", "7 Days", "1 Year"). Any other text, such as a
        /// free description, gives DateTime.MinValue and the PDFs then print the text instead.
        /// </summary>
        [Ignore]
        public DateTime NextDate
        {
            get
            {
                if (string.IsNullOrEmpty(next_inspection) || inspection_date == DateTime.MinValue)
                {
                    return DateTime.MinValue;
                }

                var match = Regex.Match(next_inspection.Trim(), @"^(\d+)\s*(day|days|week|weeks|month|months|year|years)$", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    return DateTime.MinValue;
                }

                int count = int.Parse(match.Groups[1].Value);
                switch (match.Groups[2].Value.ToLower().TrimEnd('s'))
                {
                    case "day":
                        return inspection_date.AddDays(count);
                    case "week":
                        return inspection_date.AddDays(7 * count);
                    case "month":
                        return inspection_date.AddMonths(count);
                    default:
                        return inspection_date.AddYears(count);
                }
            }
        }

        [Ignore]
        public string RecordsAvailable
        {
            get => records_available;
            set
            {
                if (records_available != value)
                {
                    records_available = value;
                    Changed(nameof(RecordsAvailable), nameof(records_available), nameof(BRecordsAvailable));
                }
            }
        }

        /// <summary>
        /// True when records are available, which enables "records held by". The setter exists only
        /// for two-way bindings and changes nothing.
        /// </summary>
        [Ignore]
        public bool BRecordsAvailable
        {
            get => records_available == "Yes";
            set { }
        }

        [Ignore]
        public string RecordsHeldBy
        {
            get => records_held_by;
            set
            {
                if (records_held_by != value)
                {
                    records_held_by = value;
                    Changed(nameof(RecordsHeldBy), nameof(records_held_by));
                }
            }
        }

        [Ignore]
        public string AlterationsMade
        {
            get => alterations_made;
            set
            {
                if (alterations_made != value)
                {
                    alterations_made = value;
                    Changed(nameof(AlterationsMade), nameof(alterations_made), nameof(BAlterationsMade));
                }
            }
        }

        /// <summary>
        /// True when alterations were made, which enables their estimated age. The setter exists
        /// only for two-way bindings and changes nothing.
        /// </summary>
        [Ignore]
        public bool BAlterationsMade
        {
            get => alterations_made == "Yes";
            set { }
        }

        [Ignore]
        public string AlterationAge
        {
            get => alterations_age;
            set
            {
                if (alterations_age != value)
                {
                    alterations_age = value;
                    Changed(nameof(AlterationAge), nameof(alterations_age));
                }
            }
        }

        /// <summary>
        /// Whether the date of the previous inspection is known ("Yes" or "No").
        /// </summary>
        [Ignore]
        public string DateKnown
        {
            get => previous_date_known;
            set
            {
                if (previous_date_known != value)
                {
                    previous_date_known = value;
                    Changed(nameof(DateKnown), nameof(previous_date_known), nameof(BDateUnknown));
                }
            }
        }

        /// <summary>
        /// True when the previous date is known not to be known, which covers the date picker with
        /// "UNKNOWN".
        /// </summary>
        [Ignore]
        public bool BDateUnknown
        {
            get => previous_date_known == "No";
            set { }
        }

        /// <summary>
        /// The previous inspection date for the date picker. It is stored as "dd/MM/yyyy" text in
        /// previous_date, which is what the PDFs print; a blank or unreadable value shows as today.
        /// </summary>
        [Ignore]
        public DateTime PreviousDate
        {
            get
            {
                if (DateTime.TryParseExact(previous_date, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                {
                    return date;
                }
                return DateTime.Today;
            }
            set
            {
                string text = value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                if (previous_date != text)
                {
                    previous_date = text;
                    Changed(nameof(PreviousDate), nameof(previous_date));
                }
            }
        }
    }
}
