using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text.Json;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using IxsaNia.Models;
using IxsaNia.ViewModels.Generic;
using SQLite;

namespace BelsaBex.Models;

/// <summary>
/// The certificate's life in the database: creating it with its supply, details and schedule
/// rows, copying it, checking it for blank fields and deleting it with everything it owns.
/// </summary>
public partial class certificate : base_model, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The inspection schedule a certificate type and edition uses; None for the types without
    /// one (minor works and emergency lighting).
    /// </summary>
    public static ScheduleType ScheduleTypeFor(CertificateType type, string version)
    {
        bool a2 = version == "18.2";
        switch (type)
        {
            case CertificateType.EIC:
                return a2 ? ScheduleType.EIC18_2 : ScheduleType.EIC;
            case CertificateType.DEIC:
                return a2 ? ScheduleType.EIC18_2 : ScheduleType.DEIC;
            case CertificateType.EICR:
                return a2 ? ScheduleType.EICR18_2 : ScheduleType.EICRGRT100A;
            case CertificateType.DEICR:
                return a2 ? ScheduleType.EICR18_2 : ScheduleType.EICRLSS100A;
            default:
                return ScheduleType.None;
        }
    }

    /// <summary>
    /// Stores a new certificate with what every certificate of its type starts with: the main
    /// supply, the details, the minor works page (MW), a first board (the board-based types) and a
    /// result for every schedule item. Also used on a stored placeholder, which keeps its id and
    /// gets only the parts it lacks. Runs inside the caller's transaction, if any. False when
    /// anything fails.
    /// </summary>
    public async Task<bool> Create()
    {
        try
        {
            if (LocalUserId == 0 && Globals.UserProfile != null)
            {
                LocalUserId = Globals.UserProfile.id;
            }
            if (Save(true, true).status != TransferModels.WSResultStatus.SUCCESS)
            {
                return false;
            }

            if (main_supply_id == 0)
            {
                var mainSupply = new supply { number_of_sources = "1" };
                mainSupply.Save(true, true);
                main_supply = mainSupply;
            }

            if (certificate_details_id == 0)
            {
                var details = new certificate_details();
                details.Save(true, true);
                certificate_details = details;
            }

            if (type == CertificateType.MW && minor_works_id == 0)
            {
                var mw = new minor_works();
                mw.Save(true, true);
                minor_works = mw;
            }

            if (ScheduleTypeFor(type, Version) != ScheduleType.None && AppSettings.Database.Table<board>().Where(e => e.certificate_id == id).Count() == 0)
            {
                boards = new ObservableCollection<board> { new board(id, installation_id, 1) };
            }

            await CreateSchedules(type, Version);

            return Save(true, true).status == TransferModels.WSResultStatus.SUCCESS;
        }
        catch (Exception ex)
        {
            LogManager.AddAction("Create certificate failed: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Gives the certificate a result row for every item of the schedule of the given type and
    /// edition (an empty version keeps the certificate's own) and loads them into schedules. Rows
    /// that already have a result keep it. The emergency lighting types get their checklist
    /// results the same way.
    /// </summary>
    public Task CreateSchedules(CertificateType type, string version)
    {
        this.type = type;
        if (!string.IsNullOrEmpty(version))
        {
            Version = version;
        }

        var scheduleType = ScheduleTypeFor(type, Version);
        if (scheduleType != ScheduleType.None)
        {
            schedules = new ObservableCollection<schedule_item>(AppSettings.Database.Query<schedule_item>("SELECT * FROM schedule_item where type=?", scheduleType).OrderBy(e => e.item_section).ThenBy(e => e.item_no).ThenBy(e => e.bullet_no).ToList());
            foreach (var item in schedules)
            {
                item.cert_type = type;
                item.LoadResult(id);
                if (item.result == null)
                {
                    item.result = new schedule_result { schedule_item_id = item.id, certificate_id = id };
                    item.result.Save(true, true);
                }
            }
        }
        else if (IsEmergencyLighting)
        {
            EmergencyLightingSchedule = new ObservableCollection<EmergencyLightingScheduleItem>(AppSettings.Database.Table<EmergencyLightingScheduleItem>().Where(e => e.CertificateType == type).OrderBy(e => e.DisplayOrder).ToList());
            foreach (var item in EmergencyLightingSchedule)
            {
                item.LoadResult(id);
                if (item.result == null)
                {
                    item.CreateResult(id);
                }
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// A new stored certificate with the same details, supplies, boards and circuits, and its own
    /// reference. It starts again as not started and not validated. The schedule results and
    /// observations come too unless newSchedule is set, for a copy that is about to get the
    /// schedule of another type. Generated documents stay with the original. The original should
    /// have its details loaded. An observation or schedule row the caller removes from the copy's
    /// lists leaves the database too, so a copy made as another type can drop them.
    /// </summary>
    public certificate Copy(bool newSchedule = false)
    {
        var copy = CloneRow(this);
        copy.status = CertificateStatus.NotStarted;
        copy.validate_date = DateTime.MinValue;
        copy.validate_pass = false;
        copy.validate_message = "";
        copy.validate_failed_page = 0;
        copy.HasBeenCopied = false;
        copy.HasBeenCopyByName = null;
        copy.HasBeenCopyByUserId = null;
        copy.HasBeenClaimed = false;
        copy.IsReassigned = false;
        copy.SyncError = false;
        copy.SyncErrorMessage = null;
        copy.MissingData = false;
        copy.LastSyncDate = DateTime.MinValue;
        copy.main_supply_id = 0;
        copy.certificate_details_id = 0;
        copy.minor_works_id = 0;
        copy.Save(true, true);

        if (main_supply != null)
        {
            var mainSupply = CloneRow(main_supply);
            mainSupply.certificate_id = copy.id;
            mainSupply.Save(true, true);
            copy.main_supply_id = mainSupply.id;
        }
        foreach (var additional in additional_supplies ?? new ObservableCollection<supply>())
        {
            var supplyCopy = CloneRow(additional);
            supplyCopy.certificate_id = copy.id;
            supplyCopy.Save(true, true);
        }
        if (certificate_details != null)
        {
            var details = CloneRow(certificate_details);
            details.Save(true, true);
            copy.certificate_details_id = details.id;
        }
        if (minor_works != null)
        {
            var mw = CloneRow(minor_works);
            mw.Save(true, true);
            copy.minor_works_id = mw.id;
        }

        // Circuit ids change, so boards fed from a circuit are pointed at its copy afterwards.
        var circuitIds = new Dictionary<int, int>();
        var boardCopies = new List<(board original, board copy)>();
        foreach (var b in boards ?? new ObservableCollection<board>())
        {
            var boardCopy = CloneRow(b);
            boardCopy.certificate_id = copy.id;
            boardCopy.Save(true, true);
            boardCopies.Add((b, boardCopy));

            var circuits = b.circuits ?? new ObservableCollection<circuit>(AppSettings.Database.Table<circuit>().Where(e => e.board_id == b.id).ToList());
            foreach (var c in circuits)
            {
                var circuitCopy = CloneRow(c);
                circuitCopy.board_id = boardCopy.id;
                circuitCopy.board_external_reference = boardCopy.ExternalReference;
                circuitCopy.Save(true, true);
                circuitIds[c.id] = circuitCopy.id;
            }
        }
        foreach (var (original, boardCopy) in boardCopies.Where(e => e.original.supply_from > 0))
        {
            boardCopy.supply_from = circuitIds.TryGetValue(original.supply_from, out int supplyFrom) ? supplyFrom : 0;
            boardCopy.Save(true, true);
        }

        if (!newSchedule)
        {
            foreach (var item in (schedules ?? new ObservableCollection<schedule_item>()).Where(e => e.result != null))
            {
                var result = CloneRow(item.result);
                result.certificate_id = copy.id;
                result.Save(true, true);
            }
            foreach (var obs in observations ?? new ObservableCollection<observation>())
            {
                var obsCopy = CloneRow(obs);
                obsCopy.certificate_id = copy.id;
                obsCopy.circuit_id = circuitIds.TryGetValue(obs.circuit_id, out int circuitId) ? circuitId : 0;
                obsCopy.Save(true, true);
            }
        }
        foreach (var image in associated_images ?? new ObservableCollection<AssociatedImage>())
        {
            var imageCopy = CloneRow(image);
            imageCopy.certificate_id = copy.id;
            imageCopy.Save(true, true);
        }
        foreach (var deviation in deviations ?? new ObservableCollection<EmergencyLightingDeviation>())
        {
            var deviationCopy = CloneRow(deviation);
            deviationCopy.CertificateId = copy.id;
            deviationCopy.Save(true, true);
        }
        foreach (var item in (EmergencyLightingSchedule ?? new ObservableCollection<EmergencyLightingScheduleItem>()).Where(e => e.result != null))
        {
            var result = CloneRow(item.result);
            result.CertificateId = copy.id;
            result.Save(true, true);
        }

        copy.Save(true, true);
        copy.LoadDetails(false, true);
        if (copy.observations != null)
        {
            copy.observations.CollectionChanged += DeleteRemoved;
        }
        if (copy.schedules != null)
        {
            copy.schedules.CollectionChanged += DeleteRemoved;
        }
        return copy;
    }

    /// <summary>
    /// Deletes the stored observation, or the schedule row's result, that was removed from a
    /// copy's list.
    /// </summary>
    static void DeleteRemoved(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action != NotifyCollectionChangedAction.Remove)
        {
            return;
        }
        foreach (var item in e.OldItems)
        {
            (item as observation)?.Delete(true);
            (item as schedule_item)?.result?.Delete(true);
        }
    }

    /// <summary>
    /// A new unsaved row with the stored columns of source; it gets its own id and reference when
    /// saved.
    /// </summary>
    static T CloneRow<T>(T source) where T : base_model, new()
    {
        var clone = new T();
        foreach (var column in AppSettings.Database.GetMapping<T>().Columns)
        {
            if (column.Name == nameof(id) || column.Name == nameof(ExternalReference) || column.Name == nameof(IsSynced) || column.Name == nameof(created) || column.Name == nameof(modified))
            {
                continue;
            }
            column.SetValue(clone, column.GetValue(source));
        }
        return clone;
    }

    /// <summary>
    /// Checks the pages in the order the certificate shows them and stops at the first blank field
    /// that must be filled. The result (stored on the certificate too) names the field and its page
    /// number, counting the overview as page 0.
    /// </summary>
    public ValidationDisplayModel Validate()
    {
        int additional = additional_supplies?.Count ?? 0;
        bool passed = true;
        ValidateFailPage = 0;

        switch (type)
        {
            case CertificateType.EICR:
            case CertificateType.DEICR:
                {
                    // Overview, reasons, details, extent, supply, particulars, then two pages per
                    // additional supply, the schedule and the observations come before the boards.
                    int page = 6 + 2 * additional + 2;
                    passed = ValidateEICRDetailsOfInstallation()
                        && ValidateEICRExtentOfReport()
                        && ValidateMainSupply()
                        && ValidateBoards(ref page)
                        && ValidateNextInspection(page)
                        && ValidateSummary(page + 1)
                        && ValidateDeclaration(page + 2);
                    break;
                }
            case CertificateType.EIC:
            case CertificateType.DEIC:
                {
                    // Overview, details and extent, contractor, supply, particulars, two pages per
                    // additional supply, then schedule, design, construction, inspection and
                    // testing, next inspection, and the boards last. The supply pages sit one
                    // earlier than on a condition report.
                    int nextInspection = 5 + 2 * additional + 4;
                    int page = nextInspection + 1;
                    passed = ValidateMainSupply();
                    if (!passed)
                    {
                        ValidateFailPage--;
                    }
                    passed = passed && ValidateNextInspection(nextInspection) && ValidateBoards(ref page);
                    break;
                }
            case CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations:
            case CertificateType.EmergencyLightingExistingSiteComplianceCertificate:
                passed = ValidateNextInspection(5);
                break;
            case CertificateType.EmergencyLightingPeriodInspectionCertificate:
                passed = ValidateNextInspection(6);
                break;
            case CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations:
                passed = ValidateNextInspection(10);
                break;
        }

        if (passed)
        {
            ValidateFailPage = 0;
            ValidateMessage = "No blank fields found";
        }
        ValidatePassed = passed;
        validate_date = DateTime.Now;
        Save(true, true);

        return new ValidationDisplayModel
        {
            ValidationPassed = passed,
            ValidationMessage = ValidateMessage,
            ValidationDate = ValidateDate,
            PageNo = ValidateFailPage
        };
    }

    /// <summary>
    /// Deletes the certificate and everything stored for it: supplies, details, minor works,
    /// boards and circuits, schedule and checklist results, observations and their photos,
    /// deviations, images and generated documents. Works from the database, so the details need
    /// not be loaded.
    /// </summary>
    public async Task DeleteEverythingAsync()
    {
        var db = AppSettings.Database;

        observations ??= new ObservableCollection<observation>(db.Table<observation>().Where(e => e.certificate_id == id).ToList());
        await DeleteObservationsAsync();
        await DeleteDocuments();

        foreach (var b in db.Table<board>().Where(e => e.certificate_id == id).ToList())
        {
            foreach (var c in db.Table<circuit>().Where(e => e.board_id == b.id).ToList())
            {
                c.Delete(true);
            }
            b.Delete(true);
        }
        foreach (var s in db.Table<supply>().Where(e => e.certificate_id == id || e.id == main_supply_id).ToList())
        {
            s.Delete(true);
        }
        db.Find<certificate_details>(certificate_details_id)?.Delete(true);
        db.Find<minor_works>(minor_works_id)?.Delete(true);
        foreach (var r in db.Table<schedule_result>().Where(e => e.certificate_id == id).ToList())
        {
            r.Delete(true);
        }
        foreach (var r in db.Table<EmergencyLightingScheduleResult>().Where(e => e.CertificateId == id).ToList())
        {
            r.Delete(true);
        }
        foreach (var d in db.Table<EmergencyLightingDeviation>().Where(e => e.CertificateId == id).ToList())
        {
            d.Delete(true);
        }

        var images = db.Table<AssociatedImage>().Where(e => e.certificate_id == id).ToList();
        var photos = images.Select(e => e.photo_url).Where(e => !string.IsNullOrEmpty(e)).ToList();
        var sharedPhotos = db.Table<AssociatedImage>().Where(e => e.certificate_id != id).ToList().Select(e => e.photo_url).Where(e => photos.Contains(e)).ToList();
        foreach (var image in images)
        {
            if (!string.IsNullOrEmpty(image.photo_url) && !sharedPhotos.Contains(image.photo_url))
            {
                DeleteFile(Path.Combine(FileManager.ObsPhotoFolder, FileManager.GetFileName(image.photo_url)));
            }
            image.Delete(true);
        }

        Delete(true);
    }

    /// <summary>
    /// Deletes the certificate's generated documents, both the rows and the PDF files.
    /// </summary>
    public Task DeleteDocuments()
    {
        foreach (var doc in AppSettings.Database.Table<document>().Where(e => e.certificate_id == id).ToList())
        {
            if (!string.IsNullOrEmpty(doc.uri))
            {
                DeleteFile(doc.uri);
            }
            doc.Delete(true);
        }
        Documents = new ObservableCollection<document>();

        return Task.CompletedTask;
    }

    static void DeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception ex)
        {
            LogManager.AddAction("Could not delete " + path + ": " + ex.Message);
        }
    }

    /// <summary>
    /// The signed-in user's certificates, newest first, each with its client and installation
    /// loaded for the certificate list.
    /// </summary>
    public static List<certificate> GetCertificatesWithClientData()
    {
        int userId = Globals.UserProfile?.id ?? 0;
        var certificates = AppSettings.Database.Table<certificate>().Where(e => e.LocalUserId == userId).ToList().OrderByDescending(e => e.modified).ToList();
        foreach (var cert in certificates)
        {
            cert.LoadDetails(true, true);
        }
        return certificates;
    }

    /// <summary>
    /// The stored columns of the certificate as JSON, for error reports.
    /// </summary>
    public string JSON()
    {
        var columns = new Dictionary<string, object>();
        foreach (var column in AppSettings.Database.GetMapping<certificate>().Columns)
        {
            columns[column.Name] = column.GetValue(this);
        }
        return JsonSerializer.Serialize(columns);
    }

    /// <summary>
    /// Keeps the observations numbered 1, 2, 3... in list order (saving any whose number
    /// changed) and the lists of observation numbers per code up to date.
    /// </summary>
    void ObservationListChanged(object sender, EventArgs e)
    {
        if (observations == null)
        {
            return;
        }

        int number = 1;
        foreach (var obs in observations.ToList())
        {
            if (obs.number != number)
            {
                obs.Number = number;
                obs.Save(true, true);
            }
            number++;
        }

        string Numbers(ScheduleResult code) => string.Join(", ", observations.Where(o => o.result == code).Select(o => o.number));
        C1List = Numbers(ScheduleResult.C1);
        C2List = Numbers(ScheduleResult.C2);
        C3List = Numbers(ScheduleResult.C3);
        FIList = Numbers(ScheduleResult.FI);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(observations)));
    }

    /// <summary>
    /// Keeps the images numbered 1, 2, 3... in list order, saving any whose number changed.
    /// </summary>
    void AssociatedImagesListChanged(object sender, EventArgs e)
    {
        if (associated_images == null)
        {
            return;
        }

        int number = 1;
        foreach (var image in associated_images.ToList())
        {
            if (image.number != number)
            {
                image.Number = number;
                image.Save(true, true);
            }
            number++;
        }
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(associated_images)));
    }

    /// <summary>
    /// Reads the certificate's associated images again from the database, in number order, so the
    /// images page shows what is stored.
    /// </summary>
    public void RefreshAssociatedImages()
    {
        if (associated_images != null)
        {
            associated_images.CollectionChanged -= AssociatedImagesListChanged;
        }
        associated_images = new ObservableCollection<AssociatedImage>(AppSettings.Database.Query<AssociatedImage>("SELECT * FROM associatedimage WHERE certificate_id=?", id).OrderBy(f => f.number));
        associated_images.CollectionChanged += AssociatedImagesListChanged;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(associated_images)));
    }

    /// <summary>
    /// The certificate shell numbers and places the boards itself; this only tells bindings that
    /// the list, and whether there are boards, changed.
    /// </summary>
    void BoardListchanged(object sender, EventArgs e)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(boards)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasBoards)));
    }
}
