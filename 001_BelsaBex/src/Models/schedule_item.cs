using BelsaBex.Enums;
using BelsaBex.Helpers;
using SQLite;

namespace BelsaBex.Models
{
    /// <summary>
    /// One row of an inspection schedule, seeded by AppSettings.CheckDatabaseUpgrades and read
    /// with "SELECT * FROM schedule_item where type=?". Rows are listed by item_section, item_no
    /// and bullet_no, and the PDF builders place results by that order, so the seeded numbering
    /// must not change. The outcome of a row on a certificate is a schedule_result (result).
    /// </summary>
    public class schedule_item : base_model
    {
        /// <summary>hide_controls values: a row with an outcome and a comment.</summary>
        public const int NormalRow = 0;
        /// <summary>A row of text only, with no outcome (a note or a sub-heading).</summary>
        public const int TextRow = 1;
        /// <summary>A free-text row ("Locations:") holding the comment of the row before it.</summary>
        public const int FreeTextRow = 2;
        /// <summary>A row answered Yes or N/A, kept in the result's comment.</summary>
        public const int YesNaRow = 3;

        public ScheduleType type { get; set; }
        public int item_section { get; set; }
        public int item_no { get; set; }
        public string bullet_no { get; set; }
        /// <summary>1 for a section heading, whose outcome fills every item of its section.</summary>
        public int heading { get; set; }
        public string description { get; set; }
        public int hide_controls { get; set; }
        /// <summary>1 for an item whose outcome fills its own bullets.</summary>
        public int flood_fill { get; set; }
        /// <summary>1 for the special locations item, followed by the free-text row listing them.</summary>
        public int special_locations { get; set; }

        public schedule_item()
        {
            bullet_no = "";
            description = "";
        }

        /// <summary>
        /// The certificate type the row is shown for; set when a certificate loads its schedule.
        /// </summary>
        [Ignore]
        public CertificateType cert_type { get; set; }

        [Ignore]
        public schedule_result result { get; set; }

        /// <summary>
        /// Loads this row's result for the certificate; null when it has none. When several match,
        /// the last one is taken.
        /// </summary>
        public void LoadResult(int certId)
        {
            result = AppSettings.Database.Table<schedule_result>().Where(e => e.certificate_id == certId && e.schedule_item_id == id).ToList().LastOrDefault();
        }

        /// <summary>
        /// The printed number: "4.0" for a heading, "4.2" for an item, "4.2.1" for a bullet.
        /// </summary>
        [Ignore]
        public string ItemNo => string.IsNullOrEmpty(bullet_no) ? $"{item_section}.{item_no}" : $"{item_section}.{item_no}.{bullet_no}";

        [Ignore]
        public bool IsHeader => heading == 1;

        [Ignore]
        public bool IsFloodFill => heading == 1 || flood_fill == 1;

        /// <summary>
        /// False when the row was answered with the Note code, so filling a section or item leaves
        /// notes as they are.
        /// </summary>
        [Ignore]
        public bool IsNotNote => result == null || result.result != ScheduleResult.Note;

        [Ignore]
        public bool HasSpecialLocations => special_locations == 1;

        [Ignore]
        public bool IsFreetext => hide_controls == FreeTextRow;

        [Ignore]
        public bool IsNotFreetext => !IsFreetext;

        [Ignore]
        public bool NotFreeText => !IsFreetext;

        [Ignore]
        public bool ShowOutcome2 => heading == 1 || hide_controls == NormalRow || HasSpecialLocations;

        [Ignore]
        public bool ShowTextbox => heading == 0 && flood_fill == 0 && (hide_controls == NormalRow || HasSpecialLocations);

        [Ignore]
        public bool ShowValueButtonControl => hide_controls == YesNaRow;

        /// <summary>
        /// The X code is offered on the Amd 2 schedules only.
        /// </summary>
        [Ignore]
        public bool AllowX => type == ScheduleType.EICR18_2 || type == ScheduleType.EIC18_2;

        [Ignore]
        public string FloodFillMessage => heading == 1 ? "Applies to every item in this section" : flood_fill == 1 ? "Applies to every item below" : "";

        [Ignore]
        public Color Cell1BGColor => heading == 1 ? Color.FromArgb("#C0C0C0") : Color.FromArgb("#E9EEF5");

        [Ignore]
        public Color Cell2BGColor => heading == 1 || hide_controls == TextRow ? Color.FromArgb("#C0C0C0") : Colors.White;

        [Ignore]
        public Color TextboxColor => Colors.White;

        [Ignore]
        public GridLength RemarkColWidth => new GridLength(250);

        [Ignore]
        public GridLength Remark2ColWidth => new GridLength(0);
    }
}
