using CommunityToolkit.Maui.Core.Extensions;
using IxsaNia.Models;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using SQLite;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;

namespace BelsaBex.Models;

public partial class certificate : base_model, INotifyPropertyChanged
{
    public certificate()
    {
        client_id = 0;
        installation_id = 0;
        job_no = "";
        master_no = "";
        status = CertificateStatus.NotStarted;
        client_is_installation = "";

        design1_date = DateTime.Now;
        design2_date = DateTime.Now;
        inspection1_date = DateTime.Now;
        inspection2_date = DateTime.Now;
        construction_date = DateTime.Now;
        construction2_date = DateTime.Now;
        verification1_date = DateTime.Now;
        verification2_date = DateTime.Now;
        construction_departures = "";
        design_departures = "";
        inspection_departures = "";
        construction_exceptions = "";
        design_exceptions = "";
        inspection_exceptions = "";
        validate_date = DateTime.MinValue;
        validate_failed_page = 0;
        validate_message = "";
        validate_pass = false;
        amended_to_month = "March";
        amended_to_year = "2022";
        next_due_date = DateTime.MinValue;
        documents = new ObservableCollection<document>();
    }

    [Ignore]
    public string AmendedToMonth
    {
        get
        {
            return amended_to_month;
        }
        set
        {
            if (value != amended_to_month)
            {
                amended_to_month = value;
                if (PropertyChanged is not null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(AmendedToMonth)));
                }
            }
        }
    }

    [Ignore]
    public string AmendedToYear
    {
        get
        {
            return amended_to_year;
        }
        set
        {
            if (value != amended_to_year)
            {
                amended_to_year = value;
                if (PropertyChanged is not null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(AmendedToYear)));
                }
            }
        }
    }

    [Ignore]
    public double RowHeight { get; set; }

    [Ignore]
    public bool IsFirstLoad { get; set; } = true;
    string c1_list { get; set; }
    string c2_list { get; set; }
    string c3_list { get; set; }
    string fi_ist { get; set; }

    [Ignore]
    public string C1List { get { return c1_list; } set { if (c1_list != value) { c1_list = value; if (PropertyChanged is not null) { PropertyChanged(this, new PropertyChangedEventArgs(nameof(C1List))); } } } }

    [Ignore]
    public CertificateType Type
    {
        get
        {
            return type;
        }
        set
        {
            if (type != value)
            {
                type = value;
                if (PropertyChanged is not null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(Type)));
                }
            }
        }
    }
    bool is_boarded = true;

    [Ignore]
    public bool IsBoarded
    {
        get
        {
            return is_boarded;
        }
        set
        {
            if (is_boarded != value)
            {
                is_boarded = value;
                if (PropertyChanged is not null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsBoarded)));
                }
            }
        }
    }

    [Ignore]
    public int RemarkColWidth
    {
        get
        {
            if (type == CertificateType.DEICR || type == CertificateType.DEIC)
            {
                return 250;
            }
            return 0;
        }
    }

    [Ignore]
    public bool IsDeic => type == CertificateType.DEIC;

    [Ignore]
    public string C2List { get { return c2_list; } set { if (c2_list != value) { c2_list = value; if (PropertyChanged is not null) { PropertyChanged(this, new PropertyChangedEventArgs(nameof(C2List))); } } } }

    [Ignore]
    public string C3List { get { return c3_list; } set { if (c3_list != value) { c3_list = value; if (PropertyChanged is not null) { PropertyChanged(this, new PropertyChangedEventArgs(nameof(C3List))); } } } }

    [Ignore]
    public string FIList { get { return fi_ist; } set { if (fi_ist != value) { fi_ist = value; if (PropertyChanged is not null) { PropertyChanged(this, new PropertyChangedEventArgs(nameof(FIList))); } } } }

    [Ignore]
    public string NextDueDate
    {
        get
        {
            if (next_due_date > DateTime.MinValue)
            {
                return next_due_date.ToString("dd/MM/yyyy");
            }
            return "";
        }
    }

    [Ignore]

    public bool HasValidated
    {
        get
        {
            return validate_date != DateTime.MinValue;
        }
    }

    [Ignore]

    public int ValidateFailPage
    {
        get
        {
            return validate_failed_page;

        }
        set
        {
            if (validate_failed_page != value)
            {
                validate_failed_page = value;

            }
            if (PropertyChanged is not null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidatePassed)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidateMessage)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidateDate)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidateImage)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(HasValidated)));

            }
        }
    }


    [Ignore]

    public string ValidateMessage
    {
        get
        {
            return validate_message;
        }
        set
        {
            if (validate_message != value)
            {
                validate_message = value;
                validate_date = DateTime.Now;
                if (PropertyChanged is not null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidatePassed)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidateMessage)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidateDate)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidateImage)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(HasValidated)));
                }
            }
        }
    }

    [Ignore]

    public bool ValidatePassed
    {
        get
        {
            return validate_pass;
        }
        set
        {
            if (validate_pass != value)
            {
                validate_pass = value;
                if (PropertyChanged is not null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidatePassed)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidateMessage)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidateDate)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ValidateImage)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(HasValidated)));

                }
            }
        }
    }

    [Ignore]

    public string ValidateDate
    {
        get
        {
            return validate_date.ToString("dd/MM/yyyy HH:mm:ss");
        }
    }

    [Ignore]

    public string ValidateImage
    {
        get
        {
            if (!validate_pass)
            {
                return "code_fail.png";
            }
            return "code_pass.png";
        }
    }

    [Ignore]
    public string InstallationAddressList
    {
        get
        {
            if (ClientIsInstallationBool)
            {
                string add = "(As Client)";
                if (client != null)
                {
                    add = add + " " + client.address1 + " " + client.postcode;
                }
                return add;
            }
            else
            {
                if (this.installation is not null)
                {
                    return this.installation.address1 + " " + this.installation.postcode;
                }
                return "";
            }
        }
    }
    [Ignore]

    public ObservableCollection<document> documents { get; set; } = new ObservableCollection<document>();

    public void LoadDetails(bool client_only = false, bool skip_documents = false)
    {
        if (Version == "18.2")
        {
            AllowX = "true";
        }
        if (client_id > 0)
        {
            this.client = AppSettings.Database.Find<client>(client_id);
        }
        if (installation_id > 0)
        {
            this.installation = AppSettings.Database.Find<installation>(installation_id);
        }
        if (!client_only)
        {
            if (con_design1_id > 0)
            {
                this.con_design1 = AppSettings.Database.Find<contractor>(con_design1_id);
            }
            if (con_design2_id > 0)
            {
                this.con_design2 = AppSettings.Database.Find<contractor>(con_design2_id);
            }
            if (con_construction_id > 0)
            {
                this.con_construction = AppSettings.Database.Find<contractor>(con_construction_id);
            }
            if (con_inspection_id > 0)
            {
                this.con_inspection = AppSettings.Database.Find<contractor>(con_inspection_id);
            }
            if (con_verification_id > 0)
            {
                this.con_verification = AppSettings.Database.Find<contractor>(con_verification_id);
            }
            if (eng_design1_id > 0)
            {
                this.eng_design1 = AppSettings.Database.Find<engineer>(eng_design1_id);
            }
            if (eng_design2_id > 0)
            {
                this.eng_design2 = AppSettings.Database.Find<engineer>(eng_design2_id);
            }
            if (eng_con_id > 0)
            {
                this.eng_construction = AppSettings.Database.Find<engineer>(eng_con_id);
            }
            if (eng_con2_id > 0)
            {
                this.eng_construction2 = AppSettings.Database.Find<engineer>(eng_con2_id);
            }
            if (eng_inspection1_id > 0)
            {
                this.eng_inspection1 = AppSettings.Database.Find<engineer>(eng_inspection1_id);
            }
            if (eng_inspection2_id > 0)
            {
                this.eng_inspection2 = AppSettings.Database.Find<engineer>(eng_inspection2_id);
            }
            if (eng_verification1_id > 0)
            {
                this.eng_verification1 = AppSettings.Database.Find<engineer>(eng_verification1_id);
            }
            if (eng_verification2_id > 0)
            {
                this.eng_verification2 = AppSettings.Database.Find<engineer>(eng_verification2_id);
            }
            if (minor_works_id > 0)
            {
                this.minor_works = AppSettings.Database.Find<minor_works>(minor_works_id);
            }
            if (certificate_details_id > 0)
            {
                var c_det = AppSettings.Database.Find<certificate_details>(certificate_details_id);
                if (c_det == null)
                {
                    c_det = new certificate_details();
                }
                this.certificate_details = c_det;
                if (this.certificate_details.inspection_date == DateTime.MinValue)
                {
                    this.certificate_details.inspection_date = DateTime.Now;
                }
                this.certificate_details.LoadDetails();
            }

            if (main_supply_id > 0)
            {
                this.main_supply = AppSettings.Database.Find<supply>(main_supply_id);
            }
            this.additional_supplies = new ObservableCollection<supply>(AppSettings.Database.Table<supply>().Where(e => e.certificate_id == this.id && e.id != this.main_supply_id).OrderBy(e => e.id).ToList<supply>());
            if (this.main_supply != null && this.additional_supplies != null)
            {
                main_supply.number_of_sources = (this.additional_supplies.Count() + 1).ToString();
                main_supply.Save(true, true);
            }

            switch (type)
            {
                case CertificateType.DEIC:
                    if (Version == "18.2")
                    {
                        this.schedules = new ObservableCollection<schedule_item>(AppSettings.Database.Query<schedule_item>("SELECT * FROM schedule_item where type=?", ScheduleType.EIC18_2).OrderBy(e => e.item_section).ThenBy(e => e.item_no).ThenBy(e => e.bullet_no).ToList());

                    }
                    else
                    {
                        this.schedules = new ObservableCollection<schedule_item>(AppSettings.Database.Query<schedule_item>("SELECT * FROM schedule_item where type=?", ScheduleType.DEIC).OrderBy(e => e.item_section).ThenBy(e => e.item_no).ThenBy(e => e.bullet_no).ToList());

                    }
                    break;
                case CertificateType.EIC:
                    if (Version == "18.2")
                    {
                        this.schedules = new ObservableCollection<schedule_item>(AppSettings.Database.Query<schedule_item>("SELECT * FROM schedule_item where type=?", ScheduleType.EIC18_2).OrderBy(e => e.item_section).ThenBy(e => e.item_no).ThenBy(e => e.bullet_no).ToList());

                    }
                    else
                    {
                        this.schedules = new ObservableCollection<schedule_item>(AppSettings.Database.Query<schedule_item>("SELECT * FROM schedule_item where type=?", ScheduleType.EIC).OrderBy(e => e.item_section).ThenBy(e => e.item_no).ThenBy(e => e.bullet_no).ToList());

                    }
                    break;
                case CertificateType.DEICR:
                    if (Version == "18.2")
                    {
                        this.schedules = new ObservableCollection<schedule_item>(AppSettings.Database.Query<schedule_item>("SELECT * FROM schedule_item where type=?", ScheduleType.EICR18_2).OrderBy(e => e.item_section).ThenBy(e => e.item_no).ThenBy(e => e.bullet_no).ToList());

                    }
                    else
                    {
                        this.schedules = new ObservableCollection<schedule_item>(AppSettings.Database.Query<schedule_item>("SELECT * FROM schedule_item where type=?", ScheduleType.EICRLSS100A).OrderBy(e => e.item_section).ThenBy(e => e.item_no).ThenBy(e => e.bullet_no).ToList());

                    }
                    this.observations = new ObservableCollection<observation>(AppSettings.Database.Query<observation>("SELECT * FROM observation WHERE certificate_id=?", this.id).OrderBy(f => f.number));
                    this.observations.CollectionChanged += ObservationListChanged;
                    if (this.observations.Count() > 0)
                    {

                        ObservationListChanged(this.observations, EventArgs.Empty);
                    }
                    break;
                case CertificateType.EICR:
                    if (Version == "18.2")
                    {
                        this.schedules = new ObservableCollection<schedule_item>(AppSettings.Database.Query<schedule_item>("SELECT * FROM schedule_item where type=?", ScheduleType.EICR18_2).OrderBy(e => e.item_section).ThenBy(e => e.item_no).ThenBy(e => e.bullet_no).ToList());

                    }
                    else
                    {
                        this.schedules = new ObservableCollection<schedule_item>(AppSettings.Database.Query<schedule_item>("SELECT * FROM schedule_item where type=?", ScheduleType.EICRGRT100A).OrderBy(e => e.item_section).ThenBy(e => e.item_no).ThenBy(e => e.bullet_no).ToList());

                    }
                    this.observations = new ObservableCollection<observation>(AppSettings.Database.Query<observation>("SELECT * FROM observation WHERE certificate_id=?", this.id).OrderBy(f => f.number));
                    this.observations.CollectionChanged += ObservationListChanged;
                    if (this.observations.Count() > 0)
                    {

                        ObservationListChanged(this.observations, EventArgs.Empty);
                    }
                    break;
                case CertificateType.MW:
                    IsBoarded = false;
                    break;
                case CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations:
                    IsBoarded = false;
                    this.deviations = new ObservableCollection<EmergencyLightingDeviation>(AppSettings.Database.Table<EmergencyLightingDeviation>().Where(e => e.CertificateId == id).ToList());
                    this.EmergencyLightingSchedule = new ObservableCollection<EmergencyLightingScheduleItem>(AppSettings.Database.Table<EmergencyLightingScheduleItem>().Where(e => e.CertificateType == CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations).OrderBy(e => e.DisplayOrder).ToList());
                    break;
                case CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations:
                    IsBoarded = false;
                    this.deviations = new ObservableCollection<EmergencyLightingDeviation>(AppSettings.Database.Table<EmergencyLightingDeviation>().Where(e => e.CertificateId == id).ToList());
                    this.EmergencyLightingSchedule = new ObservableCollection<EmergencyLightingScheduleItem>(AppSettings.Database.Table<EmergencyLightingScheduleItem>().Where(e => e.CertificateType == CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations).OrderBy(e => e.DisplayOrder).ToList());
                    break;
                case CertificateType.EmergencyLightingExistingSiteComplianceCertificate:
                    IsBoarded = false;
                    this.deviations = new ObservableCollection<EmergencyLightingDeviation>(AppSettings.Database.Table<EmergencyLightingDeviation>().Where(e => e.CertificateId == id).ToList());
                    this.EmergencyLightingSchedule = new ObservableCollection<EmergencyLightingScheduleItem>(AppSettings.Database.Table<EmergencyLightingScheduleItem>().Where(e => e.CertificateType == CertificateType.EmergencyLightingExistingSiteComplianceCertificate).OrderBy(e => e.DisplayOrder).ToList());
                    break;
                case CertificateType.EmergencyLightingPeriodInspectionCertificate:
                    IsBoarded = false;
                    this.deviations = new ObservableCollection<EmergencyLightingDeviation>(AppSettings.Database.Table<EmergencyLightingDeviation>().Where(e => e.CertificateId == id).ToList());
                    this.EmergencyLightingSchedule = new ObservableCollection<EmergencyLightingScheduleItem>(AppSettings.Database.Table<EmergencyLightingScheduleItem>().Where(e => e.CertificateType == CertificateType.EmergencyLightingPeriodInspectionCertificate).OrderBy(e => e.DisplayOrder).ToList());
                    break;
            }


            this.associated_images = new ObservableCollection<AssociatedImage>(AppSettings.Database.Query<AssociatedImage>("SELECT * FROM associatedimage WHERE certificate_id=?", this.id).OrderBy(f => f.number));
            this.associated_images.CollectionChanged += AssociatedImagesListChanged;
            if (this.associated_images.Count() > 0)
            {
                AssociatedImagesListChanged(this.associated_images, EventArgs.Empty);
            }
            if (schedules != null && schedules.Count > 0)
            {
                foreach (var item in schedules)
                {

                    item.cert_type = type;
                    item.LoadResult(id);
                }
            }
            if (EmergencyLightingSchedule != null && EmergencyLightingSchedule.Count > 0)
            {
                foreach (var item in EmergencyLightingSchedule)
                {
                    item.LoadResult(id);
                }
            }
            if (IsBoarded)
            {

                boards = new ObservableCollection<board>(AppSettings.Database.Table<board>().Where(e => e.certificate_id == id).OrderBy(e => e.number).ToList());
                foreach (board item in boards)
                {
                    item.LoadSupplyCircuit();
                    item.LoadWays();
                }
                boards.CollectionChanged += BoardListchanged;
            }
            if (!skip_documents)
            {
                documents = new ObservableCollection<document>(AppSettings.Database.Table<document>().Where(e => e.certificate_id == id).OrderByDescending(e => e.created).ToList());
            }
        }
    }
    public async Task DeleteObservationsAsync()
    {
        if (this.observations != null)
        {
            List<string> images = this.observations.Select(e => e.photo_url).ToList();
            var all_other_certificate_images = AppSettings.Database.Table<observation>().Where(e => e.certificate_id != id && images.Contains(e.photo_url)).Select(e => e.photo_url).ToList();
            foreach (observation obs in this.observations)
            {
                if (!string.IsNullOrEmpty(obs.photo_url))
                {
                    if (!all_other_certificate_images.Contains(obs.photo_url))
                    {
                        string img_filename = FileManager.GetFileName(obs.photo_url);
                        string c_path = FileManager.ObsPhotoFolder;
                        try
                        {
                            string pt = Path.Combine(c_path, img_filename);
                            if (File.Exists(pt))
                            {
                                File.Delete(pt);
                            }
                        }
                        catch
                        {

                        }
                    }
                }

                obs.Delete(true);
            }
        }



        this.Save(true, true);
    }
}
