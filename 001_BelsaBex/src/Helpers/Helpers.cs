/*
 * Shared helpers for the certificate app: a sync result holder, a menu of actions on a stored PDF,
 * app-data folder paths, XAML value converters, and the option lists behind the app's choice
 * fields. DocumentOptions uses FileManager to rebuild and name PDF paths, and reads certificate,
 * client and installation rows through AppSettings.Database to address an email. FileManager's
 * folder properties create their folder on first read, so reading one has a side effect on disk.
 * ListHelper mixes fixed static lists with methods that build lists from existing database rows.
 */
using BelsaBex.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using BelsaBex.Controls;
using BelsaBex.Enums;

namespace BelsaBex.Helpers
{
    /// <summary>
    /// Outcome of a sync, with a status and any error messages gathered along the way.
    /// </summary>
    public class SyncResult
    {
        public SyncResult()
        {
            Errors = new List<string>();
            // Defaulting to Error means a result that nobody updates reads as a failure, so
            // success must be set explicitly.
            Status = SynnStatus.Error;
        }

        public SynnStatus Status { get; set; }
        /// <summary>
        /// Created empty in the constructor so callers can Add messages without a null check,
        /// unless they assign null themselves.
        /// </summary>
        public List<string> Errors { get; set; }
    }

    public class DocumentManager
    {
        public static double x = 0;
        public static double y = 0;
        public static double width = 0;
        public static double height = 0;
        /// <summary>
        /// File.WriteAllText creates or overwrites the file at path, and throws if the directory
        /// does not exist. Failure therefore surfaces as an exception, since the method returns
        /// true unconditionally.
        /// </summary>
        public static bool ProduceDocument(string path, int certificate_id)
        {
            // mock document generation
            File.WriteAllText(path, "mock document for certificate " + certificate_id);
            return true;
        }

        /// <summary>
        /// Asks the user what to do with the PDF at d.uri and carries out that choice. It returns
        /// the chosen action text, or null when the picker gives none. On iOS, d.uri is rewritten
        /// on the passed-in object, so the caller sees the new path afterwards.
        /// </summary>
        public static async Task<string> DocumentOptions(document d, ContentPage page, bool is_open, object sender = null)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var rootFolder = BelsaBex.Helpers.FileManager.RootFolder;
                // Keeps the path from "/PDFs" onward and prepends the current RootFolder, so
                // "/x/y/PDFs/a.pdf" becomes RootFolder + "/PDFs/a.pdf". The uri must contain
                // "/PDFs": if it does not, IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException.
                d.uri = rootFolder + d.uri.Substring(d.uri.IndexOf("/PDFs"));
            }

            // These strings are both the labels shown and the keys compared below. Renaming an
            // entry here requires the matching comparison to change too.
            var actions = new List<string> { "Save PDF", "Open PDF", "Email PDF", "Share PDF" };
            // On iOS, when the caller says the document is already open, the Open choice is not
            // offered.
            if (DeviceInfo.Platform == DevicePlatform.iOS & is_open)
            {
                actions.Remove("Open PDF");
            }
            var action = await App.Instance.OpenPickerForResponse("What would you like to do?", actions, true);

            if (action != null)
            {
                if (action == "Open PDF")
                {
                    // On mobile the file goes through OpenFileRequest with its bare file name as
                    // title and an explicit PDF content type. Other platforms pass the path string
                    // straight to the launcher.
                    if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        await Launcher.OpenAsync(new OpenFileRequest(BelsaBex.Helpers.FileManager.GetFileName(d.uri), new ReadOnlyFile(d.uri, "application/pdf")));
                    }
                    else
                    {
                        await Launcher.Default.OpenAsync(d.uri);
                    }
                }
                else if (action == "Save PDF")
                {
                    // Reads the whole file into memory and offers it to the save dialog under its
                    // own file name. The SaveAsync result is not inspected, so a cancelled or
                    // failed save still returns "Save PDF".
                    await CommunityToolkit.Maui.Storage.FileSaver.Default.SaveAsync(Path.GetFileName(d.uri), new MemoryStream(File.ReadAllBytes(d.uri)));
                }
                else if (action == "Print PDF")
                {
                    DependencyService.Get<IPrintDocument>().PrintDocuments(d.uri);
                }
                else if (action == "Email PDF")
                {
                    if (is_open)
                    {
                        // When the PDF is shown in a modal page, that page is popped before the
                        // mail composer opens.
                        await page.Navigation.PopModalAsync();
                    }

                    var cert = AppSettings.Database.Table<certificate>().Where(e => e.id == d.certificate_id).FirstOrDefault();
                    // A client_id of 0 means no client is linked; the method returns before any
                    // email is composed.
                    if (cert.client_id == 0)
                    {
                        return action;
                    }
                    var cl = AppSettings.Database.Table<client>().Where(e => e.id == cert.client_id).FirstOrDefault();
                    // A missing client row becomes an empty client, so the field reads below do
                    // not throw; the recipient and greeting then use that object's default values.
                    if (cl == null)
                    {
                        cl = new client();
                    }

                    var install = AppSettings.Database.Table<installation>().Where(e => e.id == cert.installation_id).FirstOrDefault();

                    var address1 = "";
                    var postcode = "";

                    // The installation row's address wins. Without one, the client's address is
                    // used only when ClientIsInstallationBool is set; otherwise both stay empty
                    // and the body reads "for  ()".
                    if (install == null)
                    {
                        if (cert.ClientIsInstallationBool)
                        {
                            address1 = cl.address1;
                            postcode = cl.postcode;
                        }
                    }
                    else
                    {
                        address1 = install.address1;
                        postcode = install.postcode;

                    }

                    var fileBytes = File.ReadAllBytes(d.uri);
                    var encodedFile = Convert.ToBase64String(fileBytes);


                    // The subject is fixed and the body carries the client contact name, the
                    // certificate job_no and the chosen address and postcode. The PDF is attached
                    // by file path.
                    var message = new EmailMessage
                    {
                        Subject = "Electrical Certificate Document",
                        To = new List<string> { cl.contact_email },
                        Body = "Dear " + cl.contact_name + ",\n\nPlease find attached your Electrical Certificate / Report " + cert.job_no + ", for " + address1 + " (" + postcode + ").\n\nKind Regards",
                        Attachments = new List<EmailAttachment>
                        {
                            new EmailAttachment(d.uri, "application/pdf")
                        }
                    };

                    await Email.ComposeAsync(message);
                }
                else if (action == "Share PDF")
                {
                    // Mobile platforms share the path as is.
                    if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        await Share.RequestAsync(new ShareFileRequest()
                        {
                            File = new ShareFile(d.uri, "application/pdf")
                        });
                    }
                    else
                    {
                        // Other platforms turn every forward slash into a backslash before
                        // sharing.
                        await Share.RequestAsync(new ShareFileRequest()
                        {
                            File = new ShareFile(d.uri.Replace("/", "\\"), "application/pdf")
                        });
                    }
                }
            }

            return action;
        }
    }

    /// <summary>
    /// Resolves the app's storage folders under the app data directory. Every subfolder property
    /// creates its directory when it is missing, so callers can write into the returned path
    /// without checking.
    /// </summary>
    public static class FileManager
    {
        private const string COMPANY_LOGO_FOLDER_NAME = "CLogos";
        private const string SIGNATURES_FOLDER_NAME = "Signatures";
        private const string OBS_PHOTO_FOLDER_NAME = "ObservationPhotos";
        private const string SQL_FOLDER_NAME = "SQL";
        private const string PDF_FOLDER_NAME = "PDFs";

        /// <summary>
        /// Root for all the subfolders below; DocumentOptions also uses it to rebuild PDF paths on
        /// iOS.
        /// </summary>
        public static string RootFolder
        {
            get
            {
                return FileSystem.AppDataDirectory;
            }
        }
        /// <summary>
        /// Exposed as is, with no existence check or creation, unlike the subfolder properties.
        /// </summary>
        public static string CacheFolder
        {
            get
            {
                return FileSystem.CacheDirectory;
            }
        }

        public static string CompanyLogoFolder
        {
            get
            {
                string path = Path.Combine(RootFolder, COMPANY_LOGO_FOLDER_NAME);

                // Creating the folder on read is what lets callers skip their own existence
                // checks.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string SignatureFolder
        {
            get
            {
                string path = Path.Combine(RootFolder, SIGNATURES_FOLDER_NAME);

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string ObsPhotoFolder
        {
            get
            {
                string path = Path.Combine(RootFolder, OBS_PHOTO_FOLDER_NAME);

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string SQLFolder
        {
            get
            {
                string path = Path.Combine(RootFolder, SQL_FOLDER_NAME);

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string PDFFolder
        {
            get
            {
                string path = Path.Combine(RootFolder, PDF_FOLDER_NAME);

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        /// <summary>
        /// Splits on both '\\' and '/' and returns the last piece, so "a/b\\c.pdf" gives "c.pdf". A
        /// path ending in a separator gives "", a path with no separator comes back whole, and a
        /// null url throws.
        /// </summary>
        public static string GetFileName(string url)
        {
            var p = url.Split('\\', '/');
            return p[p.Length - 1];
        }

    }

    /// <summary>
    /// Binding converter between an enum value and its integer. Any non-enum input converts to 0.
    /// </summary>
    public class IntEnumConverter : IValueConverter
    {
        public object Convert(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Enum)
            {
                // Unboxing to int requires the enum's underlying type to be int; any other
                // underlying type throws InvalidCastException.
                return (int)value;
            }
            return 0;
        }

        public object ConvertBack(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            // An int is turned back into a member of the binding's target enum type. Other input
            // yields the int 0, not an enum value.
            return value is int
                ? Enum.ToObject(target, value)
                : 0;
        }
    }

    /// <summary>
    /// Short label for a certificate type. The converter parameter must be a IxsaNiaFieldLabel, or
    /// the cast throws.
    /// </summary>
    public class CertificateTypeAbbrConverter : IValueConverter
    {
        /// <summary>
        /// When the parameter's Info equals "18.2", MW, EIC, DEIC, DEICR and EICR map to A2 labels,
        /// with DEIC folding into "EIC A2" and DEICR into "EICR A2". Otherwise each keeps its own
        /// short name. For example, DEIC with Info "18.2" gives "EIC A2", and with any other Info
        /// gives "DEIC".
        /// </summary>
        public object Convert(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            var info = ((IxsaNiaFieldLabel)parameter).Info;
            // The value must be a boxed CertificateType; a null or other type throws on the cast.
            switch ((CertificateType)value)
            {
                case CertificateType.MW:
                    if (info == "18.2")
                    {
                        return "MW A2";
                    }
                    return "MW";
                case CertificateType.EIC:
                    if (info == "18.2")
                    {
                        return "EIC A2";
                    }
                    return "EIC";
                case CertificateType.DEIC:
                    if (info == "18.2")
                    {
                        return "EIC A2";
                    }
                    return "DEIC";
                case CertificateType.DEICR:
                    if (info == "18.2")
                    {
                        return "EICR A2";
                    }
                    return "DEICR";
                case CertificateType.EICR:
                    if (info == "18.2")
                    {
                        return "EICR A2";
                    }
                    return "EICR";
                // The four emergency lighting types ignore Info and always get the same label.
                case CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations:
                    return "EL-SM";
                case CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations:
                    return "EL-LG";
                case CertificateType.EmergencyLightingExistingSiteComplianceCertificate:
                    return "EL-EXT";
                case CertificateType.EmergencyLightingPeriodInspectionCertificate:
                    return "EL-PIR";
                // Any other certificate type shows as an empty label.
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is string
                ? Enum.ToObject(target, value)
                : 0;
        }
    }

    /// <summary>
    /// Shows a certificate type as its enum member name passed through SplitCamelCase.
    /// </summary>
    public class SpaceCertificateTypeConverter : IValueConverter
    {
        public object Convert(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Enum)
            {
                // The name is looked up in CertificateType whatever enum the value belongs to. A
                // value of another enum type makes Enum.GetName throw ArgumentException.
                return Enum.GetName(typeof(CertificateType), value).SplitCamelCase();
            }
            return "";
        }

        public object ConvertBack(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is string
                ? Enum.ToObject(target, value)
                : 0;
        }
    }

    /// <summary>
    /// Same as the converter above, but names are looked up in CertificateStatus.
    /// </summary>
    public class SpaceCertificateStatusConverter : IValueConverter
    {
        public object Convert(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Enum)
            {
                return Enum.GetName(typeof(CertificateStatus), value).SplitCamelCase();
            }
            return "";
        }

        public object ConvertBack(object value, Type target, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is string
                ? Enum.ToObject(target, value)
                : 0;
        }
    }

    /// <summary>
    /// Fixed choice lists and lists built from saved rows. The static lists are public mutable
    /// fields shared by every user, so adding to or removing from one changes it everywhere it is
    /// read.
    /// </summary>
    public class ListHelper
    {
        public static List<string> SingleItemList(string list)
        {
            return new List<string> { list };
        }

        public static List<string> Reasons()
        {
            // Loads every certificate_details row newest id first; ToList runs the query before
            // Select, so the whole table is read into memory.
            var reasons = AppSettings.Database.Table<certificate_details>().OrderByDescending(e => e.id).ToList().Select(e => e.report_reasons).ToList();
            // Only empty strings are removed here; null reasons pass this filter.
            reasons = reasons.Where(x => x != "").ToList();
            if (reasons.Count() == 0)
            {
                // With no saved reasons the list holds just "...", so it is never empty.
                reasons.Add("...");
            }
            // Duplicates are removed before taking, so up to ten distinct reasons come back.
            return reasons.Distinct().Take(10).ToList();
        }

        public static List<string> Locations()
        {
            // Same newest-first read over supply rows, but empty and null switch locations are
            // kept and an empty table gives an empty list.
            var locations = AppSettings.Database.Table<supply>().OrderByDescending(e => e.id).ToList().Select(e => e.switch_location).ToList();
            return locations.Distinct().Take(10).ToList();
        }

        /// <summary>
        /// The fixed lists below hold display strings. Several share "N/A", "LIM" and "N/V" entries
        /// alongside their values.
        /// </summary>
        public static List<string> ELCategoryTypes = new List<string>
        {
            "X - Self contained",
            "Z - Central supply",
        };

        public static List<string> ELCategoryModes = new List<string>
        {
            "0 - Non-maintained",
            "1 - Maintained",
            "2 - Combined non-maintained",
            "3 - Combined maintained",
            "4 - Compound non-maintained",
            "5 - Compound maintained",
            "6 - Satellite",
            "N/A",
        };

        public static List<string> ELCategoryFacilities = new List<string>
        {
            "A - Including test device",
            "B - Including remote rest mode",
            "C - Including inhibiting",
            "D - High risk task area lighting",
        };

        public static List<string> ELCategoryDuration = new List<string>
        {
            "60 - 1 hour",
            "120 - 2 hours",
            "180 - 3 hours",
            "N/A",
        };

        public static List<string> RCDTypes = new List<string>
        {
            "A",
            "AC",
            "B",
            "EV",
            "F",
            "N/A",
            "LIM",
            "N/V"
        };

        public static List<string> SPDDetails = new List<string>
        {
            "Type 1",
            "Type 2",
            "Type 3",
            "Combined Type 1+2",
            "Combined Type 2+3",
            "Combined Type 1+2+3",
            "LIM",
            "F/I",
            "N/A"
        };

        public static List<string> SPDTypes = new List<string>
        {
            "1",
            "2",
            "3",
            "1+2",
            "1+2+3",
        };

        /// <summary>
        /// Device names without type letters; BoardProtectiveDevices below splits most of these
        /// into one entry per type.
        /// </summary>
        public static List<string> ProtectiveDevices = new List<string>
        {
            "60898 MCB",
            "61009 RCD/RCBO",
            "3871 MCB",
            "60947-2 MCCB",
            "IEC 60269-2",
            "88-2 Fuse HRC",
            "3036 Fuse",
            "88-3 Fuse",
            "1361 Fuse",
            "1362 Fuse Domestic",
            "60947-3 Isolator",
            "5419 Isolator",
            "62423 RCD",
            "62606 AFDD",
            "Fuse Obsolete Type",
            "Fuse Unidentified Type",
            "MCB Obsolete Type",
            "MCCB Obsolete Type",
            "60947-2 ACB",
            "ACB Obsolete Type",
            "60947-2 MCB",
            "4293 RCD",
            "61008 RCD",
            "LIM",
            "N/A"
        };

        /// <summary>
        /// Type-qualified variant of ProtectiveDevices, for example "60898 MCB" becomes separate
        /// Type B, C and D entries.
        /// </summary>
        public static List<string> BoardProtectiveDevices = new List<string>
        {
            "60898 MCB Type B",
            "60898 MCB Type C",
            "60898 MCB Type D",
            "61009 RCD/RCBO Type B",
            "61009 RCD/RCBO Type C",
            "61009 RCD/RCBO Type D",
            "3871 MCB Type 1",
            "3871 MCB Type 2",
            "3871 MCB Type 3",
            "3871 MCB Type 4",
            "3871 MCB Type B",
            "3871 MCB Type C",
            "3871 MCB Type D",
            "60947-2 MCCB",
            "IEC 60269-2",
            "88-2 Fuse HRC gG",
            "88-2 Fuse HRC mG",
            "3036 Fuse",
            "88-3 Fuse",
            "1361 Fuse Type 1",
            "1361 Fuse Type 2",
            "1362 Fuse Domestic",
            "60947-3 Isolator",
            "5419 Isolator",
            "62423 RCD",
            "62606 AFDD",
            "Fuse Obsolete Type",
            "Fuse Unidentified Type",
            "MCB Obsolete Type",
            "MCCB Obsolete Type",
            "60947-2 ACB",
            "ACB Obsolete Type",
            "60947-2 MCB Type B",
            "60947-2 MCB Type C",
            "60947-2 MCB Type D",
            "4293 RCD",
            "61008 RCD",
            "LIM",
            "N/A"
        };

        public static List<string> SPDDevices = new List<string>
        {
            "BS EN 61643-11 SPD",
        };

        public static List<string> AFDDDevices = new List<string>
        {
            "62606 AFDD",
            "EIC 62423 AFDD",
        };

        public static List<string> ResidualDevices = new List<string>
        {
            "61008 RCD",
            "61009 RCD/RCBO",
            "4293 RCD",
            "62423 RCD",
            "7288 RCD Socket/Spur",
            "N/A",
            "LIM",
            "N/V"
        };

        /// <summary>
        /// A short rating list, separate from the fuller DeviceRatings list further down.
        /// </summary>
        public static List<string> DeviceRatings2 = new List<string>
        {
            "10",
            "30",
            "100",
            "300",
            "LIM",
            "N/A",
        };

        public static List<string> SystemTypes = new List<string>
        {
            "TN-C-S",
            "TN-S",
            "TT",
            "IT",
            "TN-C"
        };

        /// <summary>
        /// The first three entries of SystemTypes, without IT and TN-C.
        /// </summary>
        public static List<string> SystemTypesMW = new List<string>
        {
            "TN-C-S",
            "TN-S",
            "TT"
        };

        public static List<string> InstallationIs = new List<string>
        {
            "New installation",
            "Addition to an existing installation",
            "Alteration to an existing installation",
        };

        public static List<string> DeviceTypes = new List<string>
        {
            "N/A",
            "A",
            "AC",
            "B",
            "C",
            "D",
            "F",
            "1",
            "2",
            "3",
            "4",
            "gG",
            "mG",
            "LIM"
        };

        public static List<string> DeviceRatings = new List<string>
        {
            "3",
            "5",
            "6",
            "10",
            "13",
            "15",
            "16",
            "20",
            "25",
            "30",
            "32",
            "40",
            "45",
            "50",
            "60",
            "63",
            "80",
            "100",
            "125",
            "160",
            "200",
            "LIM",
            "N/A",
            "N/V",
        };

        public static List<string> R1R2Options = new List<string>
        {
            "N/A",
            "LIM",
            "N/V",
            "FAIL",
            "PASS",
            "YES",
            "NO"
        };

        public static List<string> MaxMeasureEarthFault = new List<string>
        {
            "FAIL", "LIM"
        };

        public static List<string> ProtectiveMeasures = new List<string>
        {
            "ADS",
            "Class II equipment or equivalent",
            "Non-conduction location",
            "Earth-free local equipotential",
            "Electrical separation",
        };

        public static List<string> WiringTypes = new List<string>
        {
            "PVC/PVC cables",
            "PVC cables in metallic conduit",
            "PVC cables in non-metallic conduit",
            "PVC cables in metallic trunking",
            "PVC cables in non-metallic trunking",
            "PVC cables armoured",
            "XLPE cables armoured",
            "XLPE cables non-armoured",
            "Mineral insulated cables",
        };

        public static List<string> CircuitWiringTypes = new List<string>
        {
            "A - Thermoplastic insulated / sheathed cables",
            "B - Thermoplastic cables in metallic conduit",
            "C - Thermoplastic cables in non metallic conduit",
            "D - Thermoplastic cables in metallic trunking",
            "E - Thermoplastic cables in non metallic trunking",
            "F - Thermoplastic / SWA cables",
            "G - Thermosetting / SWA cables",
            "H - Mineral-insulated cables",
            "O - Other",
        };

        public static List<string> Phases = new List<string>
        {
            "S",
            "TP",
            "L1",
            "L2",
            "L3",
        };

        /// <summary>
        /// Phases without the "S" entry.
        /// </summary>
        public static List<string> TPPhases = new List<string>
        {
            "TP",
            "L1",
            "L2",
            "L3",
        };

        public static List<string> DeviationTypes = new List<string>
        {
            "Design",
            "Installation",
            "Verification",
        };

        public static List<string> ReferenceMethods = new List<string>
        {
            "A Enclosed in conduit in a thermally insulating wall",
            "B Enclosed in trunking or conduit on a wall",
            "C Clipped direct",
            "D Direct in Ground or in Ducting",
            "E Free air / Perforated Cable tray (Multi-core)",
            "F Free air / Perforated Cable tray (Single-core)",
            "G Free air, flat spaced by 1 cable diameter",
            "100 Above ceiling ≤100mm insulation",
            "101 Above ceiling >100mm insulation",
            "102 In wall touching",
            "103 In wall not touching",
        };

        public static List<string> Statuses = new List<string>
        {
            "Not Started",
            "In Progress",
            "Completed",
            "Signed Off",
            "Rejected",
        };

        public static List<string> CSA = new List<string>
        {
            "1",
            "1.5",
            "2.5",
            "4",
            "6",
            "10",
            "16",
            "25",
            "35",
            "50",
            "70",
            "95",
            "120",
            "150",
            "185",
            "240",
            "300",
            "400",
            "500",
            "630",
            "N/A",
        };

        public static List<string> CircuitResistance = new List<string>
        {
            "> 200",
            "> 299",
            "> 500",
            "> 999",
            "FAIL",
            "LIM",
            "N/A",
        };

        public static List<string> MaxDisconnection = new List<string>
        {
            "5",
            "0.8",
            "0.4",
            "0.3",
            "0.2",
            "0.1",
            "0.07",
            "0.04",
        };

        public static List<string> TimeLength = new List<string>
        {
            "1 Year",
            "2 Years",
            "3 Years",
            "5 Years",
            "10 Years",
            "12 Years",
            "15 Years",
            "18 Years",
            "20 Years",
            "25 Years",
            "30 Years",
            "35 years",
            "40 Years",
            "50 years",
            "60 Years",
            "70 Years",
            "80 Years",
            "90 Years",
            "100 Years",
        };

        public static List<string> TimeLength10Years = new List<string>
        {
            "7 Days",
            "1 Month",
            "3 Months",
            "6 Months",
            "1 Year",
            "2 Years",
            "3 Years",
            "4 Years",
            "5 Years",
            "10 Years",
        };


        public static List<string> LiveConductors = new List<string>
        {
            "AC - 1-phase (2 wire)",
            "AC - 1-phase (3 wire)",
            "AC - 3-phase (3 wire)",
            "AC - 3-phase (4 wire)",
            "DC - 2 Pole",
            "DC - 3 Pole",
            "DC - Other",
            "LIM"
        };

        public static List<string> DesciptionOfPremises = new List<string>
        {
            "Domestic",
            "Commercial",
            "Industrial",
        };

        /// <summary>
        /// Fixed designations that CircuitDesignationsList places first.
        /// </summary>
        public static List<string> CircuitDesignations = new List<string>
        {
            "MAIN SWITCH",
            "Sub Mains()",
            "RCD",
            "SPACER",
            "UNKNOWN",
            "SPARE",
            "SPD"
        };

        public static List<string> VoltagesU = new List<string>
        {
            "400",
            "N/A"
        };

        public static List<string> VoltageRating = new List<string>
        {
            "230",
            "400",
            "LIM",
            "N/A"
        };

        /// <summary>
        /// Copies the fixed designations so the shared static list is not changed, then appends
        /// every non-empty designation already saved on a circuit row.
        /// </summary>
        public static List<string> CircuitDesignationsList()
        {
            List<string> list = new List<string>(CircuitDesignations);
            var existing_designations = AppSettings.Database.Table<circuit>().Where(e => e.designation != null && e.designation != "").Select(e => e.designation).ToList();
            // Saved designations containing "sub mains" in any letter case are dropped, so only
            // the fixed "Sub Mains()" entry offers that option. For example, "Sub Mains (Garage)"
            // is excluded.
            existing_designations = existing_designations.Where(e => (!e.ToLower().Contains("sub mains"))).ToList();
            list.AddRange(existing_designations);
            // Distinct is case-sensitive, so a saved "Spare" stays alongside the fixed "SPARE".
            // Fixed entries keep their place ahead of saved ones.
            return list.Distinct().ToList();
        }

        public static List<string> YesNoNP = new List<string>
        {
            "Yes",
            "No",
            "Not Apparent"
        };

        public static List<string> YesNo = new List<string>
        {
            "Yes",
            "No"
        };

        public static List<string> YesNa = new List<string>
        {
            "Yes",
            "N/A"
        };

        public static List<string> YesNoNa = new List<string>
        {
            "Yes",
            "No",
            "N/A"
        };

        public static List<string> VoltagesUo = new List<string>
        {
            "230",
            "N/A"
        };

        public static List<string> Frequency = new List<string>
        {
            "50",
            "60",
        };

        public static List<string> NA = new List<string>
        {
            "N/A",
        };

        public static List<string> GeneralCondition = new List<string>
        {
            "SATISFACTORY",
            "UNSATISFACTORY",
        };

        public static List<string> LimNA = new List<string>
        {
            "LIM",
            "N/A"
        };

        public static List<string> Lim = new List<string>
        {
            "LIM",
        };

        /// <summary>
        /// Values are kept as strings, so "16.5" and the "LIM" and "N/A" markers sit in one list.
        /// </summary>
        public static List<string> ShortCircuitCapacity = new List<string>
        {
            "1",
            "6",
            "10",
            "15",
            "16.5",
            "33",
            "80",
            "LIM",
            "N/A",
        };

        public static List<string> RatedCurrent = new List<string>
        {
            "2",
            "4",
            "6",
            "10",
            "16",
            "20",
            "25",
            "32",
            "35",
            "40",
            "50",
            "63",
            "80",
            "100",
            "125",
            "160",
            "200",
            "250",
            "300",
            "315",
            "355",
            "400",
            "450",
            "500",
            "560",
            "630",
            "670",
            "710",
            "780",
            "800",
            "1000",
            "1250",
            "LIM",
            "N/A",
        };

        public static List<string> MeansOfEarthing = new List<string>
        {
            "Distributor's Facility",
            "Installation earth electrode",
        };

        public static List<string> ElectrodeType = new List<string>
        {
            "Earth Rod",
            "Earth Mat",
            "Copper Plate",
            "Building Structure",
        };

        public static List<string> TestVoltage = new List<string>
        {
            "250",
            "500",
            "1000",
            "N/A",
        };

        public static List<string> ElectodeMethod = new List<string>
        {
            "Test Method 1 (3 Wire)",
            "Test Method 1 (4 Wire)",
            "Test Method 2 (loop tester)",
            "Simplified Method",
        };

        public static List<string> ConductorMaterials = new List<string>
        {
            "Copper",
            "Steel",
            "Aluminium",
        };

        public static List<string> ConductorMaterialsNa = new List<string>
        {
            "Copper",
            "Steel",
            "Aluminium",
            "N/A",
        };

        public static List<string> MaxDemandUnit = new List<string>
        {
            "Amps",
            "KVA",
        };

        /// <summary>
        /// Index 0 is January, so a month number minus one indexes this list.
        /// </summary>
        public static List<string> MonthList = new List<string>()
        {
            "January",
            "February",
            "March",
            "April",
            "May",
            "June",
            "July",
            "August",
            "September",
            "October",
            "November",
            "December"
        };

        /// <summary>
        /// Builds the numbers from start up to end inclusive as strings; for example, (1, 10, 3)
        /// gives "1", "4", "7", "10". A start above end gives an empty list. The step must be
        /// positive: with 0 or a negative step the loop never ends while start is at most end.
        /// </summary>
        public static List<string> NumberList(int start, int end, int step = 1)
        {
            List<string> l = new List<string>();
            for (int i = start; i <= end; i += step)
            {
                l.Add(i.ToString());
            }
            return l;
        }
    }
}
