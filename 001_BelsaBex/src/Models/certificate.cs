using SQLite;
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using BelsaBex.Enums;
using IxsaNia.Models;

namespace BelsaBex.Models
{
    public partial class certificate : base_model, INotifyPropertyChanged
    {
        public BelsaBex.Enums.CertificateType type { get; set; }
        public CertificateStatus status { get; set; }
        public string job_no { get; set; }
        public string master_no { get; set; }
        public int client_id { get; set; }
        public string client_is_installation { get; set; }
        public int installation_id { get; set; }
        public int con_design1_id { get; set; }
        public int con_design2_id { get; set; }
        public int eng_design1_id { get; set; }
        public int eng_design2_id { get; set; }
        public int con_construction_id { get; set; }
        public int eng_con_id { get; set; }
        public int eng_con2_id { get; set; }
        public int con_inspection_id { get; set; }
        public int eng_inspection1_id { get; set; }
        public int eng_inspection2_id { get; set; }
        public int con_verification_id { get; set; }
        public int eng_verification1_id { get; set; }
        public int eng_verification2_id { get; set; }
        public DateTime design1_date { get; set; }
        public DateTime design2_date { get; set; }
        public DateTime construction_date { get; set; }
        public DateTime construction2_date { get; set; }
        public DateTime inspection1_date { get; set; }
        public DateTime inspection2_date { get; set; }
        public DateTime verification1_date { get; set; }
        public DateTime verification2_date { get; set; }
        public DateTime validate_date { get; set; }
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
        public int certificate_details_id { get; set; }
        public int main_supply_id { get; set; }
        public DateTime next_due_date { get; set; }
        public bool HasBeenCopied { get; set; }
        public string HasBeenCopyByUserId { get; set; }
        public string HasBeenCopyByName { get; set; }
        public bool HasBeenClaimed { get; set; }
        public bool IsReassigned { get; set; }
        public string Version { get; set; }
        public bool SyncError { get; set; }
        public string SyncErrorMessage { get; set; }
        [Ignore]
        public bool StatusHasChanged { get; set; }
        public int LocalUserId { get; set; }
        public DateTime LastSyncDate { get; set; }
        public bool MissingData { get; set; }
        [Ignore]
        public string ReceivedImageTip
        {
            get { 
                string value = "";
                if (HasBeenCopied || IsReassigned)
                {
                    value = "Has been copied";
                }
                return value;
            }
        }

        [Ignore]
        public string ReceivedImage
        {
            get
            {
                string value = "";
                if (HasBeenCopied || IsReassigned)
                {
                    value = "board_copied_icon.png";
                }
                return value;
            }
        }

        [Ignore]
        public bool IsEmergencyLighting
        {
            get
            {
                return type == BelsaBex.Enums.CertificateType.EmergencyLightingExistingSiteComplianceCertificate ||
                    type == BelsaBex.Enums.CertificateType.EmergencyLightingPeriodInspectionCertificate ||
                    type == BelsaBex.Enums.CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations ||
                    type == BelsaBex.Enums.CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations;
            }
        }


        private int refStroke;
        [Ignore]

        public int RefStroke
        {
            get => refStroke;
            set
            {
                if (refStroke != value)
                {
                    refStroke = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RefStroke)));
                }
            }
        }
        private string _status;

        [Ignore]
        public string StatusStr  
        {
            get {
                switch (status)
                {
                    case BelsaBex.Enums.CertificateStatus.InProgress:
                        return "In Progress";
                    case BelsaBex.Enums.CertificateStatus.NotStarted:
                        return "Not Started";
                    case BelsaBex.Enums.CertificateStatus.Completed:
                        return "Completed";
                    case BelsaBex.Enums.CertificateStatus.Mastered:
                        return "Mastered";
                    case BelsaBex.Enums.CertificateStatus.SignedOff:
                        return "Signed Off";
                    case BelsaBex.Enums.CertificateStatus.Rejected:
                        return "Rejected";
                    default:
                        return "";
                }
            }
            set {
                if (value != _status)
                {
                    _status = value;
                    if (IsFirstLoad)
                    {
                        IsFirstLoad = false;
                    }
                    else
                    {
                        StatusHasChanged = true;
       
                    }

                    switch (_status)
                    {
                        case "In Progress":
                            status = BelsaBex.Enums.CertificateStatus.InProgress;
                            break;
                        case "Not Started":
                            status = BelsaBex.Enums.CertificateStatus.NotStarted;
                            break;
                        case "Completed":
                            status = BelsaBex.Enums.CertificateStatus.Completed;
                            break;
                        case "Mastered":
                            status = BelsaBex.Enums.CertificateStatus.Mastered;
                            break;
                        case "Signed Off":
                            status = BelsaBex.Enums.CertificateStatus.SignedOff;
                            break;
                        case "Rejected":
                            status = BelsaBex.Enums.CertificateStatus.Rejected;
                            break;
                    }
                    if (PropertyChanged != null)
                    {
                       
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(StatusStr)));
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(StatusColor)));
                    }
                }
            }
        }

        [Ignore]
        public Color StatusColor
        {
            get {
                switch (status)
                {
                    case BelsaBex.Enums.CertificateStatus.InProgress:
                        return Color.FromArgb("#d47100");
                    case BelsaBex.Enums.CertificateStatus.NotStarted:
                        return Colors.Gray;
                    case BelsaBex.Enums.CertificateStatus.Completed:
                        return Colors.DarkBlue;
                    case BelsaBex.Enums.CertificateStatus.Mastered:
                        return Colors.Black;
                    case BelsaBex.Enums.CertificateStatus.SignedOff:
                        return Colors.DarkGreen;
                    case BelsaBex.Enums.CertificateStatus.Rejected:
                        return Colors.DarkRed;
                    default:
                        return Colors.Black;

                }
             }
            set { }
        }

        [Ignore]
        public string LastFourID
        {
            get
            {
                if (!string.IsNullOrEmpty(ExternalReference) && ExternalReference.Length > 4)
                {
                   return ExternalReference.Substring(ExternalReference.Length - 4);
                }

                return id.ToString();
            }
        }

        [Ignore]
        public byte[] logo_bytes { get; set; }
        [Ignore]
        public byte[] logo_construction_bytes { get; set; }
        [Ignore]
        public byte[] logo_design1_bytes { get; set; }
        [Ignore]
        public byte[] logo_verification_bytes { get; set; }
        [Ignore]
        public string logo_type { get; set; }

        private client _client;

        [Ignore]
        public client client
        {
            get => _client;
            set {

                if(value != null)
                {
                    _client =  value;
                    client_id = _client.id;
                }
                else
                {
                    _client = null;
                    client_id = 0;
                }

                if (PropertyChanged != null)
                {

                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(client)));
                }
            }
        }

        private string _allowX;

        [Ignore]
        public string AllowX
        {
            get => _allowX;
            set
            {
                if (value != null) 
                {
                    _allowX = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(client)));
                    }
                }
            }
        }

        [Ignore]      
        public string CertModifiedJobNumber { get {
                return job_no;
            } }
        [Ignore]
        public string SyncSymbol
        {
            get {
                if (!IsSynced)
                {
                    return "❌";
                }
                return "✔"; 
            }

        }

        [Ignore]
        public Color SyncColor
        {
            get
            {
                if (!MissingData)
                {
                    if (!IsSynced)
                    {
                        if (!SyncError)
                        {
                            return Color.FromArgb("#cc8b00");
                        }
                        else
                        {
                            return Color.FromArgb("#a62121");
                        }
                    }
                    return Color.FromArgb("#7FA621");
                }
               return Color.FromArgb("#008bdb");

            }
        }

        [Ignore]
        public int SyncStatus
        {
            get
            {
                if (!MissingData)
                {
                    if (!IsSynced)
                    {
                        if (!SyncError)
                        {
                            return 1;
                        }
                        else
                        {
                            return 3;
                        }
                    }
                    return 4;
                }
                return 2;
            }
        }

        public Color SyncBGColor
        {
            get
            {
                if (!MissingData)
                {
                    if (!IsSynced)
                    {
                        if (!SyncError)
                        {
                            return Color.FromArgb("#fff9ed");
                        }
                        else
                        {
                            return Color.FromArgb("#ffc9c9");
                        }
                    }
                    return Color.FromArgb("#faffed");
                }

                return Color.FromArgb("#CFEDFF");

            }
        }
        installation _installation;

        [Ignore]
        public installation installation
        {
            get => _installation;
            set {
                if (this.installation != value)
                {
                    _installation = value;
                    if (_installation != null)
                    {
                        installation_id = _installation.id;
                    }
                    else
                    {
                        installation_id = 0;
                    }
                    if (PropertyChanged != null)
                    {

                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(installation)));
                    }
                }
             }
        }

        [Ignore]
        public string ClientIsInstallation
        {
            get {
                return client_is_installation;
            }
            set {
                if (value != client_is_installation)
                {
                    client_is_installation = value;

                    if (ClientIsInstallationBool)
                    {
                        installation = null;
                        installation_id = 0;
                    }

                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ClientIsInstallation)));
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ClientIsInstallationBool)));
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ClientIsNotInstallationBool)));
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(installation)));
                    }

                }
             }
        }

        [Ignore]
        public bool ClientIsInstallationBool { get { return client_is_installation?.ToUpper() == "YES"; } }
        [Ignore]
        public bool ClientIsNotInstallationBool { get { return client_is_installation?.ToUpper() != "YES"; } }

        [Ignore]
        public string TypeString
        {
            get {
                switch (type)
                {
                    case BelsaBex.Enums.CertificateType.DEIC:
                        return "D-EIC (Obsolete)";
                    case BelsaBex.Enums.CertificateType.DEICR:
                        return "D-EICR (Obsolete)";

                    case BelsaBex.Enums.CertificateType.EIC:
                        if (Version == "18.2")
                        {
                            return "EIC (Amd 2 - 2022)";
                        }
                        else
                        {
                            return "EIC (Obsolete)";
                        }
                    case BelsaBex.Enums.CertificateType.EICR:
                        if (Version == "18.2")
                        {
                            return "EICR (Amd 2 - 2022)";
                        }
                        else
                        {
                            return "EICR (Obsolete)";
                        }
                    case BelsaBex.Enums.CertificateType.MW:
                        if (Version == "18.2")
                        {
                            return "MW (Amd 2 - 2022)";
                        }
                        else
                        {
                            return "MW (Obsolete)";
                        }
                        
                    case BelsaBex.Enums.CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations:
                        return "Emergency Lighting Completion Certificate (Small)";
                    case BelsaBex.Enums.CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations:
                        return "Emergency Lighting Completion Certificate (Large)";
                    case BelsaBex.Enums.CertificateType.EmergencyLightingExistingSiteComplianceCertificate:
                        return "Emergency Lighting Existing Site Compliance Certificate";
                    case BelsaBex.Enums.CertificateType.EmergencyLightingPeriodInspectionCertificate:
                        return "Emergency Lighting Period Inspection & Testing Certificate";
                    default:
                        return "0";
                }
            }

            set
            {
                BelsaBex.Enums.CertificateType newType = CertificateType.MW;
                string newVersion = "";

                switch (value)
                {
                    case "EIC (Obsolete)":
                        newType = CertificateType.EIC;
                        break;
                    case "EIC (Amd 2 - 2022)":
                        newType = CertificateType.EIC;
                        newVersion = "18.2";
                        break;
                    case "EICR (Amd 2 - 2022)":
                        newType = CertificateType.EICR;
                        newVersion = "18.2";
                        break;
                    case "EICR (Obsolete)":
                        newType = CertificateType.EICR;
                        break;
                    case "D-EIC (Obsolete)":
                        newType = CertificateType.DEIC;
                        break;
                    case "D-EICR (Obsolete)":
                        newType = CertificateType.DEICR;
                        break;
                    case "MW (Obsolete)":
                        newType = CertificateType.MW;
                        break;
                    case "MW (Amd 2 - 2022)":
                        newVersion = "18.2";
                        newType = CertificateType.MW;
                        break;
                    case "Emergency Lighting Completion Certificate (Small)":
                        newVersion = "1.0";
                        newType = CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations;
                        break;
                    case "Emergency Lighting Completion Certificate (Large)":
                        newVersion = "1.0";
                        newType = CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations;
                        break;
                    case "Emergency Lighting Period Inspection & Testing Certificate":
                        newVersion = "1.0";
                        newType = CertificateType.EmergencyLightingPeriodInspectionCertificate;
                        break;
                    case "Emergency Lighting Existing Site Compliance Certificate":
                        newVersion = "1.0";
                        newType = CertificateType.EmergencyLightingExistingSiteComplianceCertificate;
                        break;
                }

                if (type != newType)
                {
                    type = newType;
                  
                }
                Version = newVersion;
            }
        }

        [Ignore]
        public bool HasBoards
        {
            get
            {
                return boards != null && boards.Any();
            }
        }

        [Ignore]
        public string TypeName
        {
            get {

                switch (type)
                {
                    case BelsaBex.Enums.CertificateType.DEIC:
                        return "D-EIC";
                    case BelsaBex.Enums.CertificateType.DEICR:
                        return "D-EICR";
                    case BelsaBex.Enums.CertificateType.EIC:
                        return "EIC";
                    case BelsaBex.Enums.CertificateType.EICR:
                        return "EICR";
                    case BelsaBex.Enums.CertificateType.MW:
                        return "MW";
                    case BelsaBex.Enums.CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations:
                        return "EL_LG";
                    case BelsaBex.Enums.CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations:
                        return "EL-SM";
                    case BelsaBex.Enums.CertificateType.EmergencyLightingExistingSiteComplianceCertificate:
                        return "EL-EXT";
                    case BelsaBex.Enums.CertificateType.EmergencyLightingPeriodInspectionCertificate:
                        return "EL-PIR";
                    default:
                        return "";
                }

            }
        }

        contractor _con_design1;
        [Ignore]
        public contractor con_design1 {
            get => _con_design1;
            set
            {
                if (value != null)
                {
                    _con_design1 = value;
                    con_design1_id = _con_design1.id;
                }
                else
                {
                    _con_design1 = null;
                    con_design1_id = 0;
                }
                if (PropertyChanged != null)
                {
         
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(con_design1)));
                }
            }
        }

        contractor _con_design2;

        [Ignore]

        public contractor con_design2
        {
            get => _con_design2;
            set
            {
                if(value != null)
                {
                    _con_design2 = value;
                    con_design2_id = _con_design2.id;
                }
                else
                {
                    _con_design2 = null;
                    con_design2_id = 0;
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(con_design2)));
                }
            }
        }

        contractor _con_construction;
        [Ignore]
        public contractor con_construction {
            get => _con_construction;
            set
            {
                if(value != null)
                {
                    _con_construction = value;
                    con_construction_id = con_construction.id;
                }
                else
                {
                    _con_construction = null;
                    con_construction_id = 0;
                }
                if (PropertyChanged != null)
                {

                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(con_construction)));
                }
             }
        }

        contractor _con_inspection;
        [Ignore]
        public contractor con_inspection { 
            get => _con_inspection;
            set
            {
                if (value != null)
                {
                    _con_inspection = value;
                    con_inspection_id = _con_inspection.id;
                }
                else
                {
                    _con_inspection = null;
                    con_inspection_id = 0;
                }
                if (PropertyChanged != null)
                {

                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(con_inspection)));
                }
             }
        }

        contractor _con_verification;
        [Ignore]
        public contractor con_verification {
            get => _con_verification;
            set
            {
                if(value != null)
                {
                    _con_verification = value;
                    con_verification_id = _con_verification.id;
                }
                else
                {
                    _con_verification = null;
                    con_verification_id = 0;
                }
              
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(con_verification)));
                }
            }

        }

        engineer _eng_design1;
        [Ignore]
        public engineer eng_design1 {
            get => _eng_design1;
            set
            {
                if (value != null)
                {
                    _eng_design1 = value;
                    eng_design1_id = _eng_design1.id;
                }
                else
                {
                    _eng_design1 = null;
                    eng_design1_id = 0;
                }
                if (PropertyChanged != null)
                {
      
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_design1)));
                }
          
            }
        }

        engineer _eng_design2;
        
        [Ignore]
        public engineer eng_design2 
        { 
            get => _eng_design2; 
            set {
                if (value != null)
                {
                    _eng_design2 = value;
                    eng_design2_id = _eng_design2.id;
                }
                else
                {
                    _eng_design2 = null;
                    eng_design2_id = 0;
                }

                if (PropertyChanged != null)
                {
            
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_design2)));
                }
             }
        }

        engineer _eng_construction;
        [Ignore]
        public engineer eng_construction {
            get => _eng_construction;
            set
            {
                if (value != null)
                {
                    _eng_construction = value;
                    eng_con_id = _eng_construction.id;
                }
                else
                {
                    _eng_construction = null;
                    eng_con_id = 0;
                }

                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_construction)));
                }
            }
        }

        engineer _eng_construction2;
        [Ignore]
        public engineer eng_construction2 {
            get => _eng_construction2;
            set
            {
                if(value != null)
                {
                    _eng_construction2 = value;
                    eng_con2_id = _eng_construction2.id;
                }
                else
                {
                    _eng_construction2 = null;
                    eng_con2_id = 0;
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_construction2)));
                }
            }
        }

        engineer _eng_inspection1;
        [Ignore]
        public engineer eng_inspection1 {
            get => _eng_inspection1;
            set
            {
                if(value != null)
                {
                    _eng_inspection1 = value;
                    eng_inspection1_id = _eng_inspection1.id;
                }
                else
                {
                    _eng_inspection1 = null;
                    eng_inspection1_id = 0;
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_inspection1)));
                }
            }
        }

        engineer _eng_inspection2;
        [Ignore]
        public engineer eng_inspection2 {
            get => _eng_inspection2;
            set
            {
                if (value != null)
                {
                    _eng_inspection2 = value;
                    eng_inspection2_id = _eng_inspection2.id;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_inspection2)));
                    }
                }
                else
                {
                    _eng_inspection2 = null;
                    eng_inspection2_id = 0;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_inspection2)));
                    }
                }

            }
        }

        engineer _eng_verification1;
        [Ignore]
        public engineer eng_verification1 {
            get => _eng_verification1;
            set
            {
                if (value != null)
                {
                    _eng_verification1 = value;
                    eng_verification1_id = _eng_verification1.id;
                }
                else
                {
                    _eng_verification1 = null;
                    eng_verification1_id = 0;
                }
                if (PropertyChanged != null)
                {
          
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_verification1)));
                }

            }
        }

        engineer _eng_verification2;
        [Ignore]
        public engineer eng_verification2 {
            get => _eng_verification2;
            set
            {
                if (value != null)
                {
                    _eng_verification2 = value;
                    eng_verification2_id = _eng_verification2.id;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_verification2)));
                    }
                }
                else
                {
                    _eng_verification2 = null;
                    eng_verification2_id = 0;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(eng_verification2)));
                    }
                }
            }
        }

        [Ignore]
        public ObservableCollection<board> boards { get; set; }

        supply _main_supply;
        [Ignore]
        public supply main_supply { get => _main_supply;
            set {
                _main_supply = value;
                if(_main_supply != null)
                {
                    main_supply_id = _main_supply.id;
                }
                else
                {
                    main_supply_id = 0;
                }
            }
        }

        [Ignore]
        public ObservableCollection<supply> additional_supplies { get; set; }
        [Ignore]
        public ObservableCollection<observation> observations { get; set; }
        [Ignore]
        public ObservableCollection<AssociatedImage> associated_images { get; set; }
        [Ignore]
        public ObservableCollection<EmergencyLightingDeviation> deviations { get; set; }

        [Ignore]
        public ObservableCollection<document> Documents { get=> documents; set {

                if (documents != value)
                {
                    documents = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Documents"));
                }
            } }

        minor_works _minor_works;
        [Ignore]
        public minor_works minor_works {
            get => _minor_works;
            set {
                _minor_works = value;
                if (_minor_works != null)
                {
                    minor_works_id = _minor_works.id;
                }
                else
                {
                    minor_works_id = 0;
                }
            }
        }

        certificate_details _certificate_details;
        [Ignore]
        public certificate_details certificate_details {
            get => _certificate_details;
            set
            {
                _certificate_details = value;
                if (_certificate_details != null)
                {
                    certificate_details_id = _certificate_details.id;
                }
                else
                {
                    certificate_details_id = 0;
                }
            }
        }

        [Ignore]
        public ObservableCollection<schedule_item> schedules { get; set; }
        [Ignore]
        public ObservableCollection<EmergencyLightingScheduleItem> EmergencyLightingSchedule { get; set; }
        [Ignore]
        public ObservableCollection<EmergencyLightingScheduleItem> EmergencyLightingDesignSchedule {
            get { return new ObservableCollection<EmergencyLightingScheduleItem>(EmergencyLightingSchedule.Where(e => e.EmergencyLightingDeviationType == IxsaNia.Enums.EmergencyLightingScheduleType.Design).ToList()); }
        }
        [Ignore]
        public ObservableCollection<EmergencyLightingScheduleItem> EmergencyLightingInstallationSchedule
        {
            get { return new ObservableCollection<EmergencyLightingScheduleItem>(EmergencyLightingSchedule.Where(e => e.EmergencyLightingDeviationType == IxsaNia.Enums.EmergencyLightingScheduleType.Installation).ToList()); }
        }
        [Ignore]
        public ObservableCollection<EmergencyLightingScheduleItem> EmergencyLightingVerificationSchedule
        {
            get { return new ObservableCollection<EmergencyLightingScheduleItem>(EmergencyLightingSchedule.Where(e => e.EmergencyLightingDeviationType == IxsaNia.Enums.EmergencyLightingScheduleType.Verification).ToList()); }
        }

       
        [Ignore]
        public bool IsNotCompleteOrMastered { get { return status != Enums.CertificateStatus.Completed && status != Enums.CertificateStatus.Mastered; } }


        [Ignore]
        public CertificateStatus Status
        {
            get => status;
            set
            {
                if (status != value)
                {
                    status = value;
                    if (PropertyChanged != null) {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(status)));
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(IsNotCompleteOrMastered)));
                    }
                }
            }
        }

        [Ignore]
        public string JobNo
        {
            get => job_no;
            set
            {
                if (job_no != value)
                {
                    job_no = value;
                    if (PropertyChanged != null)
                    {
              
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(job_no)));
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(JobNo)));
                    }
                }
            }
        }
    }
}
