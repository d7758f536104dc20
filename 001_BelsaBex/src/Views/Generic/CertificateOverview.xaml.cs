/*
 * Lets the user create a certificate, validate it or reset it, and turns the certificate shown in
 * the shell into PDF files. ProduceMaster asks for a watermark and passes it to ProducePDF.
 * ProducePDF saves the certificate and reloads it with its details, then builds a file name and
 * gets a path from GetPath, which clears any earlier file there. It then fills image bytes through
 * PopulateByteArrays, runs the PDF builder chosen by certificate version and writes the file.
 * KeepDocument then records the file as a document and DocumentRowClick opens its options.
 * MakeBoardList and MakeCircuitPdf follow the same path for one board's circuit schedule. The code
 * shares state through CertificateShell.Instance, the CreatingPDF flag and LastMessage.
 */
using IxsaNia.ViewModels.Generic;
using BelsaBex.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BelsaBex.Views.Generic;
public partial class CertificateOverview : ContentView, ISliderView
{
    /// <summary>
    /// Watermark choices offered by ProduceMaster. In ProducePDF, only MASTER_DOCUMENT and
    /// DRAFT_DOCUMENT map to their own document types; CUSTOM opens a text prompt, and any other
    /// text, NO_WATERMARK included, is stored as a Custom document with that text as its watermark.
    /// </summary>
    public const string NO_WATERMARK = "No Watermark";
    public const string MASTER_DOCUMENT = "Master";
    public const string DRAFT_DOCUMENT = "Draft";
    public const string CUSTOM = "Custom Text";



    /// <summary>
    /// Stops ProducePDF from starting again while a PDF is being built. It is set after the storage
    /// permission check and cleared on the early error returns and once the document has been kept.
    /// </summary>
    private bool CreatingPDF = false;

    /// <summary>
    /// Label of the logo, signature or photo that PopulateByteArrays is loading. When that method
    /// returns null, this still names the item that failed, and both PDF paths put it into their
    /// error text. It is reset to an empty string once every image has loaded.
    /// </summary>
    public string LastMessage = "";

    /// <summary>
    /// Set only by the constructor. Load reads it to choose between the "create" title with an
    /// automatic reference and the plain overview title.
    /// </summary>
    private bool Create { get; set; }

    public CertificateOverview(bool create)
    {
        InitializeComponent();
        Create = create;
        // Binds to the shell's shared view model; with no shell instance the binding context is
        // null.
        BindingContext = CertificateShell.Instance?.ViewModel;
    }

    /// <summary>
    /// After a 10 ms wait, the scroll view's content gets a minimum width equal to the scroll
    /// view's own width, so the content never lays out narrower than the visible area. Zero-width
    /// passes are skipped.
    /// </summary>
    protected override async void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        if (width > 0)
        {
            await Task.Delay(10);
            scrollview.Content.MinimumWidthRequest = scrollview.Width;
        }
    }

    /// <summary>
    /// Only fills in the reference. The stored next number is not advanced here; Create_Clicked
    /// advances it through Utility.IncreaseAutoCertNumbersIfRequired, and only after the
    /// certificate is created.
    /// </summary>
    public void Load()
    {
        if (Create)
        {
            title_label.Text = "Create New Certificate";
            // The setting must equal "Yes" exactly. The reference is prefix + next number +
            // suffix, so a prefix "EIC-", a next number "42" and an empty suffix give "EIC-42".
            if (AppSettings.GetSetting("auto_ref") == "Yes")
            {
                var next_num = AppSettings.GetSetting("ref_next_number");
                if (CertificateShell.Instance != null && CertificateShell.Instance.ViewModel.Certificate != null)
                {
                    CertificateShell.Instance.ViewModel.Certificate.JobNo = AppSettings.GetSetting("ref_prefix") + next_num + AppSettings.GetSetting("ref_suffix");
                }
            }
        }
        else
        {
            title_label.Text = "Certificate Overview";
        }
    }

    /// <summary>
    /// Handler for a board row's button, whose CommandParameter carries the board.
    /// </summary>
    public async void MakeBoardList(object sender, EventArgs e)
    {
        try
        {
            var board = (sender as Button).CommandParameter as board;
            // The board is read again from the database by id, so the log check below sees the
            // stored schedule state and not the bound copy. If no stored row exists, the handler
            // does nothing.
            board = AppSettings.Database.Table<board>().Where(e => e.id == board.id).FirstOrDefault();
            if (board == null)
            {
                return;
            }
            // The question is asked only when the board's log already holds a non-empty ccf value.
            // Without a log, or with an empty one, the schedule is made without asking. Because of
            // short-circuit evaluation, the alert is shown only after both earlier tests fail.
            if (board.log == null || string.IsNullOrEmpty(board.log.ccf) || await App.Instance.DisplayAlert("Warning", "You have previously created a schedule for this board, do you want to replace it with a new one?", "Yes", "No"))
            {
                await MakeCircuitPdf(board);
            }
        }
        catch (Exception ex)
        {
            await App.Instance.DisplayAlert("Error", ex.Message, "OK");
        }
    }

    private async Task MakeCircuitPdf(board board)
    {
        try
        {
            // With no current certificate the id is 0 and the lookup finds no row.
            var cert_id = CertificateShell.Instance?.ViewModel.Certificate?.id ?? 0;
            var cert = AppSettings.Database.Table<certificate>().Where(e => e.id == cert_id).FirstOrDefault();
            // The full details are loaded so the nested records read by PopulateByteArrays and the
            // PDF builder are present.
            cert.LoadDetails(client_only: false, skip_documents: true);

            // Circuit schedules need the same images as the full certificate. A null result means
            // one image failed to load, and LastMessage names it.
            cert = await PopulateByteArrays(cert);

            if (cert == null)
            {
                // The Replace calls drop the trailing word so the user is told what to reselect.
                // For example, "Inspection engineer signature" becomes "Inspection engineer", and
                // "Company/Contractor logo" becomes "Company/Contractor".
                await App.Instance.DisplayAlert("Error", "There is an issue with " + LastMessage + ". Please check the image is a valid png/jpg file. Or this could have been deleted since adding it to the certificate, you could try reselecting " + LastMessage.Replace(" signature", "").Replace(" Photo", "").Replace(" logo", "") + " and trying again.", "OK");
                return;
            }

            // URL encoding makes the designation safe to use as a file name; a board "DB 1" gives
            // "DB+1_Schedule.pdf". GetPath strips the ".pdf" and adds it back inside the
            // certificate's folder.
            var filename = WebUtility.UrlEncode(board.designation) + "_Schedule.pdf";
            // The assembly holding DataService is passed to the builder with the board, its
            // circuits and the image-filled certificate.
            Assembly assembly = typeof(DataService).GetTypeInfo().Assembly;

            var path = GetPath(filename, board.certificate_id);

            var pb182 = new Helpers.amendment182.PDFBuilder();
            var stream = await pb182.CreateCircuitPDF(path, board, board.circuits.ToList(), assembly, cert);

            if (stream == null)
            {
                await App.Instance.DisplayAlert("Error", "An error occurred generating the circuit pdf", "OK");
                return;
            }
            var x = stream.ToArray();

            // The builder's stream is copied to an array and written over the path that GetPath
            // has just cleared.
            File.WriteAllBytes(path, x);
            stream.Dispose();

            document doc = new()
            {
                certificate_id = board.certificate_id!,
                type = DocumentType.Circuits,
            };

            // On iOS the app data directory is removed from the stored uri, leaving a path
            // relative to it. ProducePDF does the same, so KeepDocument compares uris in the same
            // form.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var appDataDirPath = FileSystem.AppDataDirectory;
                path = path.Replace(appDataDirPath, "");
            }

            doc.uri = path;
            KeepDocument(doc);
            DocumentRowClick(doc);

        }
        catch (Exception ex)
        {
            // The message and stack trace are sent to the remote error log before the user sees a
            // general alert.
            var err = ex.Message + "|" + ex.StackTrace;
            await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = err });
            await App.Instance.DisplayAlert("Error", "An error occurred generating the circuit pdf", "OK");
        }
    }

    private async void ProduceMaster(object sender, EventArgs e)
    {
        List<string> buttons = [NO_WATERMARK, MASTER_DOCUMENT, DRAFT_DOCUMENT, "Sample", "Not for Issue", "Satisfactory", "Unsatisfactory", CUSTOM];
        // A null response means the picker was cancelled; nothing is produced then.
        string response = await App.Instance.OpenPickerForResponse("Choose Watermark...", buttons, true);
        if (response == CUSTOM)
        {
            // The prompt is prefilled with the last custom text and limited to 15 characters.
            // Cancelling the prompt gives null and stops here. Only a non-empty answer is
            // remembered for next time.
            var last_watermark = AppSettings.GetSetting("last_custom_watermark");
            string searchText = "";
            if (!string.IsNullOrEmpty(last_watermark))
            {
                searchText = last_watermark;
            }
            response = await App.Instance.Page.DisplayPromptAsync("Custom Watermark", "Maximum 15 characters", "Create PDF", "Cancel", "", 15, Keyboard.Default, searchText);
            if (!string.IsNullOrEmpty(response))
            {
                AppSettings.SetSetting("last_custom_watermark", response, false);
            }
        }
        if (response != null)
        {
            ProducePDF(response ?? "");
        }
    }


    /// <summary>
    /// Typing in the reference field removes the red outline that ProducePDF sets (RefStroke = 1)
    /// when the reference is missing.
    /// </summary>
    private void OnRefTextChanged(object sender, EventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (CertificateShell.Instance?.ViewModel.Certificate != null)
            {
                CertificateShell.Instance.ViewModel.Certificate.RefStroke = 0;
            }
        });

    }

    private async void ProducePDF(string wMark)
    {

        // The permission check runs before the reentry test, and the flag is set only after both
        // pass.
        if (!await CheckAndroidStoragePermission() || CreatingPDF)
        {
            return;
        }

        CreatingPDF = true;
        string path = "";

        // The shell's certificate is saved. The copy used for the PDF is then read back from the
        // database by id and loaded with its full details, but without its document list.
        var cert_id = CertificateShell.Instance?.ViewModel.Certificate?.id ?? 0;
        _ = CertificateShell.Instance?.ViewModel.Certificate?.Save(false);
        var cert = AppSettings.Database.Table<certificate>().Where(e => e.id == cert_id).FirstOrDefault();
        if (cert == null)
        {
            CreatingPDF = false;
            return;
        }
        cert?.LoadDetails(client_only: false, skip_documents: true);
        // Clears any earlier missing-reference outline before checking the reference again.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (CertificateShell.Instance != null && CertificateShell.Instance.ViewModel.Certificate != null)
            {
                CertificateShell.Instance.ViewModel.Certificate.RefStroke = 0;
            }
        });

        var filename = cert?.TypeName + "_";
        // A missing reference is allowed only for a draft: the loaded copy gets "Draft" as its
        // JobNo. Any other watermark stops the run with an alert, outlines the reference field and
        // focuses it.
        if (string.IsNullOrEmpty(cert?.JobNo))
        {
            if (wMark == DRAFT_DOCUMENT)
            {
                if (cert != null)
                {
                    cert.JobNo = DRAFT_DOCUMENT;
                }
            }
            else
            {
                await App.Instance.DisplayAlert("Error", "Missing Certificate Reference", "OK");
                CreatingPDF = false;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (CertificateShell.Instance != null && CertificateShell.Instance.ViewModel.Certificate != null)
                    {
                        CertificateShell.Instance.ViewModel.Certificate.RefStroke = 1;
                    }
                });
                CertRef.Focus();
                return;
            }
        }
        string client = "";
        if (cert == null)
        {
            return;
        }

        // The address part of the name comes from the client when the client is the installation,
        // otherwise from the installation. It stays empty when the chosen record is absent.
        if (cert.ClientIsInstallationBool && cert.client != null)
        {
            client = cert.client.GetAddressFilename;
        }
        else if (cert.installation != null)
        {
            client = cert.installation.GetAddressFilename;
        }
        var sub = "";
        if (wMark == DRAFT_DOCUMENT)
        {
            sub = "_DRAFT";
        }
        // job_no is a separate member from JobNo and is appended only when set.
        if (!string.IsNullOrEmpty(cert.job_no))
        {
            sub = sub + "_" + cert.job_no;
        }

        // For example, TypeName "EIC", client "12 High St", a draft and job_no "J7" give "EIC_12
        // High St_DRAFT_J7". The regex keeps only letters, digits, spaces and hyphens, so this
        // becomes "EIC-12 High St-DRAFT-J7" before GetPath adds the folder and ".pdf".
        var full_filename = filename + client + sub;

        Regex re = new("[^a-zA-Z0-9 -]");
        full_filename = re.Replace(full_filename, "-");
        path = GetPath(full_filename, cert_id);


        // Image bytes are filled into the loaded copy after the path is chosen. On failure the
        // flag is cleared and LastMessage names the item.
        cert = await PopulateByteArrays(cert);

        if (cert == null)
        {
            CreatingPDF = false;
            await App.Instance.DisplayAlert("Error", "There is an issue with " + LastMessage + ". Please check the image is a valid png/jpg file. Or this could have been deleted since adding it to the certificate, you could try reselecting " + LastMessage.Replace(" signature", "").Replace(" Photo", "").Replace(" logo", "") + " and trying again.", "OK");
            return;
        }

        try
        {
            byte[]? x = null;
            // Versions "18.2" and "1.0" use the amendment182 builder, whose CreatePDF is awaited.
            // Every other version uses the other builder, which returns its stream directly.
            if (cert.Version == "18.2" || cert.Version == "1.0")
            {
                var pdfBuilder182 = new Helpers.amendment182.PDFBuilder();
                var stream = await pdfBuilder182.CreatePDF(path, cert, wMark);
                if (stream == null)
                {
                    await App.Instance.DisplayAlert("", "PDF was not created", "OK");
                    CreatingPDF = false;
                    return;
                }
                x = stream.ToArray();

                // A write exception is caught here. Only one whose message contains "The process
                // cannot access the file" raises the "already open" alert, and in either case the
                // document record below is still made.
                var file_error = 0;
                Exception? lastk = null;
                try
                {
                    File.WriteAllBytes(path, x);
                }
                catch (Exception ex)
                {
                    lastk = ex;
                    file_error = 1;
                }
                if (file_error == 1 && lastk!.Message.Contains("The process cannot access the file"))
                {
                    await MainThread.InvokeOnMainThreadAsync(async delegate
                    {
                        await App.Instance.DisplayAlert("Error", "You already have the PDF open, please close the previous PDF before opening another one", "OK");
                    });
                }
                stream.Dispose();
            }
            else
            {
                var pdfBuilder = new PDFBuilder();
                var stream = pdfBuilder.CreatePDF(path, cert, wMark);
                if (stream == null)
                {
                    await App.Instance.DisplayAlert("", "PDF was not created", "OK");
                    CreatingPDF = false;
                    return;
                }
                x = stream.ToArray();

                int file_error = 0;
                Exception? ex = null;
                try
                {
                    File.WriteAllBytes(path, x);
                }
                catch (Exception lastk)
                {
                    ex = lastk;
                    file_error = 1;
                }
                if (file_error == 1 && ex!.Message.Contains("The process cannot access the file"))
                {
                    await MainThread.InvokeOnMainThreadAsync(async delegate
                    {
                        await App.Instance.DisplayAlert("Error", "You already have the PDF open, please close the previous PDF before opening another one", "OK");
                    });
                }
                stream.Dispose();
            }
        }
        catch (Exception ex)
        {
            // Exceptions from building the PDF clear the flag, are shown to the user, and are
            // logged both locally and remotely with the certificate serialized to JSON.
            CreatingPDF = false;
            await App.Instance.DisplayAlert("Error", ex.Message, "OK");
            LogManager.AddError(ex);
            var err = ex.Message + "|" + ex.StackTrace + "|object:" + cert.JSON();
            await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = err });
            return;
        }

        document doc = new()
        {
            certificate_id = cert_id,
        };

        // Maps the watermark text to a document type. For example, "Sample", "No Watermark" or a
        // prompt answer such as "Issue A" all reach the shared default/CUSTOM branch, which stores
        // the text in wMark with type Custom.
        switch (wMark)
        {
            case DRAFT_DOCUMENT:
                doc.type = DocumentType.Draft;
                break;

            case MASTER_DOCUMENT:
                doc.type = DocumentType.Master;
                break;

            //CUSTOM Watermarks are always type Custom, see below for watermark
            default:
            case CUSTOM:
                doc.wMark = wMark;
                doc.type = DocumentType.Custom;
                break;
        }

        // Same relative-uri step as in MakeCircuitPdf, so the comparison in KeepDocument matches
        // earlier entries for this file.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            var appDataDirPath = FileSystem.AppDataDirectory;
            path = path.Replace(appDataDirPath, "");
        }

        doc.uri = path;
        KeepDocument(doc);
        // The document is saved and listed before the flag is cleared; the options for the new
        // file open afterwards.
        CreatingPDF = false;
        DocumentRowClick(doc);
    }

    /// <summary>
    /// Stores a made PDF with the certificate and lists it first on it. GetPath replaced the file at
    /// its path, so the row of the PDF made there before goes too.
    /// </summary>
    private static void KeepDocument(document doc)
    {
        var documents = CertificateShell.Instance?.ViewModel.Certificate?.documents;
        // Documents are matched by exact uri, the value both PDF paths build through GetPath.
        var replaced = documents?.FirstOrDefault(d => d.uri == doc.uri);
        if (replaced != null)
        {
            documents.Remove(replaced);
            // Removes the stored row of the replaced entry, not only its place in the list.
            replaced.Delete();
        }
        // The new document is saved even when no shell certificate or document list is available;
        // it is then only left out of the list.
        doc.Save();
        // Inserting at index 0 puts the newest PDF at the top of the list.
        documents?.Insert(0, doc);
    }

    private static string GetPath(string filename, int cert_id)
    {
        // Callers may pass a name with or without ".pdf". For certificate 5, "DB+1_Schedule.pdf"
        // becomes ".../PDFs/5/DB+1_Schedule.pdf".
        filename = filename.Replace(".pdf", "");
        var myDocumentsForTestingPath = System.IO.Path.Combine(FileSystem.AppDataDirectory, "PDFs");
        // CreateDirectory does nothing when the folder already exists, so this is safe on every
        // call.
        Directory.CreateDirectory(myDocumentsForTestingPath);

        //create a folder for each certificate id saved, then return the full path back to the caller
        var cert_path = System.IO.Path.Combine(myDocumentsForTestingPath, cert_id.ToString());
        Directory.CreateDirectory(cert_path);

        var itemPath = cert_path;

        //replacing the PDF if it exists
        if (File.Exists(itemPath + "/" + filename + ".pdf"))
        {
            // A failed delete is ignored and the path is still returned. A locked file then shows
            // up when the caller writes it, where ProducePDF checks for "The process cannot access
            // the file".
            try
            {
                File.Delete(itemPath + "/" + filename + ".pdf");
            }
            catch
            {
            }
        }
        itemPath = itemPath + "/" + filename + ".pdf";
        return itemPath;
    }

    /// <summary>
    /// Loads every image the PDF needs into the byte fields of the given certificate, in place. The
    /// order is: four contractor logos, the engineer signatures, the schedule engineer, each
    /// board's engineer, observation photos and associated images. It returns null at the first
    /// item that cannot be read, leaving earlier fields filled and LastMessage naming the failed
    /// item; otherwise it returns the same certificate.
    /// </summary>
    private async Task<certificate?> PopulateByteArrays(certificate cert)
    {
        byte[] bytes;
        if (cert.con_inspection != null)
        {

            if (!string.IsNullOrEmpty(cert.con_inspection.logo_url))
            {
                LastMessage = "Company/Contractor logo";

                var cb = await GetContractorLogoAsync(cert.con_inspection.logo_url);
                // A failed logo leaves an empty array in the field before the method returns null.
                cert.logo_bytes = cb ?? [];

                if (cb == null)
                {
                    return null;
                }
            }
        }
        if (cert.con_design1 != null)
        {

            if (!string.IsNullOrEmpty(cert.con_design1.logo_url))
            {
                LastMessage = "Design Company/Contractor logo";

                var cb = await GetContractorLogoAsync(cert.con_design1.logo_url);
                cert.logo_design1_bytes = cb ?? [];
                if (cb == null)
                {
                    return null;
                }
            }
        }
        if (cert.con_construction != null)
        {

            if (!string.IsNullOrEmpty(cert.con_construction.logo_url))
            {
                LastMessage = "Construction Company/Contractor logo";

                var cb = await GetContractorLogoAsync(cert.con_construction.logo_url);
                cert.logo_construction_bytes = cb ?? [];
                if (cb == null)
                {
                    return null;
                }
            }
        }
        if (cert.con_verification != null)
        {

            if (!string.IsNullOrEmpty(cert.con_verification.logo_url))
            {
                LastMessage = "Verification Company/Contractor logo";

                var cb = await GetContractorLogoAsync(cert.con_verification.logo_url);
                cert.logo_verification_bytes = cb ?? [];
                if (cb == null)
                {
                    return null;
                }
            }
        }
        if (cert.eng_inspection1 != null && !string.IsNullOrEmpty(cert.eng_inspection1.signature_url))
        {
            LastMessage = "Inspection engineer signature";

            bytes = await GetSignatureAsync(cert.eng_inspection1.signature_url);
            cert.eng_inspection1.signature_bytes = bytes ?? [];
            if (bytes == null)
            {
                return null;
            }
        }
        if (cert.eng_inspection2 != null && !string.IsNullOrEmpty(cert.eng_inspection2.signature_url))
        {
            LastMessage = "Reviewed By engineer signature";

            bytes = await GetSignatureAsync(cert.eng_inspection2.signature_url);
            cert.eng_inspection2.signature_bytes = bytes ?? [];
            if (bytes == null)
            {
                return null;
            }
        }
        if (cert.eng_design1 != null && !string.IsNullOrEmpty(cert.eng_design1.signature_url))
        {
            LastMessage = "Design (1) engineer signature";

            bytes = await GetSignatureAsync(cert.eng_design1.signature_url);
            cert.eng_design1.signature_bytes = bytes ?? [];
            if (bytes == null)
            {
                return null;
            }
        }
        if (cert.eng_design2 != null && !string.IsNullOrEmpty(cert.eng_design2.signature_url))
        {
            LastMessage = "Design (2) engineer signature";

            bytes = await GetSignatureAsync(cert.eng_design2.signature_url);
            cert.eng_design2.signature_bytes = bytes ?? [];
            if (bytes == null)
            {
                return null;
            }
        }

        if (cert.eng_construction != null && !string.IsNullOrEmpty(cert.eng_construction.signature_url))
        {
            LastMessage = "Construction (1) engineer signature";

            bytes = await GetSignatureAsync(cert.eng_construction.signature_url);
            cert.eng_construction.signature_bytes = bytes ?? [];
            if (bytes == null)
            {
                return null;
            }
        }
        if (cert.eng_construction2 != null && !string.IsNullOrEmpty(cert.eng_construction2.signature_url))
        {
            LastMessage = "Construction (2) engineer signature";

            bytes = await GetSignatureAsync(cert.eng_construction2.signature_url);
            cert.eng_construction2.signature_bytes = bytes ?? [];
            if (bytes == null)
            {
                return null;
            }
        }
        if (cert.eng_verification1 != null && !string.IsNullOrEmpty(cert.eng_verification1.signature_url))
        {
            LastMessage = "Verification (1) engineer signature";

            bytes = await GetSignatureAsync(cert.eng_verification1.signature_url);
            cert.eng_verification1.signature_bytes = bytes ?? [];
            if (bytes == null)
            {
                return null;
            }
        }
        if (cert.eng_verification2 != null && !string.IsNullOrEmpty(cert.eng_verification2.signature_url))
        {
            LastMessage = "Verification (2) engineer signature";

            bytes = await GetSignatureAsync(cert.eng_verification2.signature_url);
            cert.eng_verification2.signature_bytes = bytes ?? [];
            if (bytes == null)
            {
                return null;
            }
        }
        if (
            cert.certificate_details != null &&
            cert.certificate_details.schedule_eng != null &&
            !string.IsNullOrEmpty(cert.certificate_details.schedule_eng.signature_url)
            )
        {
            LastMessage = "Schedule engineer signature";

            bytes = await GetSignatureAsync(cert.certificate_details.schedule_eng.signature_url);
            cert.certificate_details.schedule_eng.signature_bytes = bytes ?? [];
            if (bytes == null)
            {
                return null;
            }
        }

        // Board signatures are labelled with the board designation, so the error text points to
        // the board concerned.
        if (cert.boards != null)
        {
            foreach (board b in cert.boards)
            {
                if (b.engineer != null && !string.IsNullOrEmpty(b.engineer.signature_url))
                {
                    LastMessage = "DB (" + b.designation + ")  engineer signature";

                    bytes = await GetSignatureAsync(b.engineer.signature_url);
                    b.engineer.signature_bytes = bytes ?? [];

                    if (bytes == null)
                    {
                        return null;
                    }
                }
            }
        }
        if (cert.observations != null)
        {
            foreach (observation o in cert.observations)
            {
                // Photo URLs containing "camera_icon" are skipped and need no file.
                if (!string.IsNullOrEmpty(o.photo_url) && !o.photo_url.Contains("camera_icon"))
                {
                    int image_error = 0;
                    Exception? lastk = null;
                    try
                    {
                        LastMessage = "Observation #" + o.number.ToString() + " Photo";
                        // Only the file name is taken from the stored URL and looked up in the
                        // local observation photo folder.
                        var filename = FileManager.GetFileName(o.photo_url);
                        var root_path = System.IO.Path.Combine(FileManager.ObsPhotoFolder, filename);
                        o.image_bytes = File.ReadAllBytes(root_path);
                    }
                    catch (Exception ex)
                    {
                        lastk = ex;
                        image_error = 1;
                    }
                    // The read error is logged remotely; the null test on image_bytes below then
                    // decides whether to stop.
                    if (image_error == 1)
                    {
                        var err = lastk!.Message + "|" + lastk.StackTrace + "|regular exception observation photo";
                        await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = err });
                    }

                    if (o.image_bytes == null)
                    {
                        return null;
                    }
                }
            }
        }

        if (cert.associated_images != null)
        {
            foreach (AssociatedImage ai in cert.associated_images)
            {
                if (!string.IsNullOrEmpty(ai.photo_url) && !ai.photo_url.Contains("camera_icon"))
                {
                    int image_error = 0;
                    Exception? lastk = null;
                    try
                    {
                        // Associated images are read from the same folder as observation photos.
                        LastMessage = "asst images #" + ai.number.ToString() + " Photo";

                        var filename = FileManager.GetFileName(ai.photo_url);
                        var root_path = System.IO.Path.Combine(FileManager.ObsPhotoFolder, filename);
                        ai.image_bytes = File.ReadAllBytes(root_path);
                    }
                    catch (Exception ex)
                    {
                        lastk = ex;
                        image_error = 1;
                    }
                    if (image_error == 1)
                    {
                        var err = lastk!.Message + "|" + lastk.StackTrace + "|regular exception asst image photo";
                        await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = err });
                    }

                    if (ai.image_bytes == null)
                    {
                        return null;
                    }
                }
            }
        }
        LastMessage = "";
        return cert;
    }

    /// <summary>
    /// Returns the signature file's bytes, or null. Only URLs ending in .png, .jpg or .jpeg (in any
    /// case) are read; for example, "sig_12.PNG" is read from the signature folder. Other URLs
    /// return null without logging, and read failures are logged before returning null.
    /// </summary>
    private static async Task<byte[]?> GetSignatureAsync(string url)
    { 
        if (!string.IsNullOrEmpty(url))
        {
            if (url.ToLower().EndsWith(".png") || url.ToLower().EndsWith(".jpg") || url.ToLower().EndsWith(".jpeg"))
            {
                try
                {
                    var filename = FileManager.GetFileName(url);
                    var root_path = Path.Combine(FileManager.SignatureFolder, filename);
                    return File.ReadAllBytes(root_path);
                }
                catch (Exception ex)
                {
                    var err = ex.Message + "|" + ex.StackTrace + "|regular exception signature photo root path = " + url;
                    await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = err });
                }
            }
        }
        return null;
    }


    /// <summary>
    /// Works like GetSignatureAsync, but reads from the company logo folder and tags the logged
    /// error as a contractor logo.
    /// </summary>
    private static async Task<byte[]?> GetContractorLogoAsync(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            if (url.ToLower().EndsWith(".png") || url.ToLower().EndsWith(".jpg") || url.ToLower().EndsWith(".jpeg"))
            {
                try
                {
                    var filename = FileManager.GetFileName(url);
                    var root_path = Path.Combine(FileManager.CompanyLogoFolder, filename);
                    return File.ReadAllBytes(root_path);
                }
                catch (Exception ex)
                {
                    var err = ex.Message + "|" + ex.StackTrace + "|regular exception contractor logo root path = " + url;
                    await DataService.LogError(new LogErrorModel { access_key = AppSettings.GetSetting("access_key"), date_stamp = DateTime.Now, error_details = err });
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Opens the options for a newly made or chosen document through DocumentManager. Errors whose
    /// message mentions another process or access being denied get the "file in use" text; any
    /// other error shows its own message.
    /// </summary>
    private async void DocumentRowClick(document doc)
    {
        if (CertificateShell.Instance == null)
        {
            return;
        }
        try
        {
            await DocumentManager.DocumentOptions(doc, CertificateShell.Instance, false);
        }
        catch (Exception ex)
        {
            if (ex.Message.Contains("because it is being used by another process") || ex.Message.Contains("is denied"))
            {
                await App.Instance.DisplayAlert("Error", "Could not delete the file as it is being used by another program. Please ensure all copies of your PDFs are closed", "OK");
            }
            else
            {
                await App.Instance.DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }

    /// <summary>
    /// The button's parent grid is the document row. Its BindingContext is the document, which
    /// travels as the menu item's CommandParameter to DeleteDocument.
    /// </summary>
    private async void DeletePdfs(object sender, EventArgs e)
    {
        var rb = (sender as Button)?.Parent as Microsoft.Maui.Controls.Grid;

        if (rb == null)
        {
            return;
        }

        var items = new ObservableCollection<MenuItem>()
        {
            new MenuItem { Text = "Delete", CommandParameter = rb.BindingContext, IconImageSource = "bin" },
        };

        List<MenuFlyoutItem> subMenus = [];

        // The flyout opens 10 units to the right of the row's right edge, level with the row's
        // top. GetScreenCoordinates gives the row's position.
        var (x, y) = GetScreenCoordinates(rb);
        float posX = (float)(x + rb.Width + 10);
        float posY = (float)y;

        var flyout = new MenuFlyout(posX, posY, items, subMenus);
        flyout.Clicked += DeleteDocument;
        flyout.BackgroundColor = Microsoft.Maui.Graphics.Colors.White;
        flyout.IsVisible = true;
    }

    /// <summary>
    /// Adds X and Y up the parent chain until the parent is the Window (each MAUI page sits in
    /// one) or App. Every parent on the way must be a VisualElement, or the cast throws.
    /// </summary>
    public static ValueTuple<double, double> GetScreenCoordinates([DisallowNull] Microsoft.Maui.Controls.VisualElement view)
    {
        double screenX = view.X;
        double screenY = view.Y;

        // When the view sits directly in the App or Window, its own X and Y are returned
        // unchanged. For example, a view at X 10 in a grid at X 20 on a page at X 0 gives 30.
        if (view.Parent.GetType() != typeof(App) && view.Parent is not Microsoft.Maui.Controls.Window)
        {
            var parent = (VisualElement)view.Parent;
            while (parent != null)
            {
                screenX += parent.X;
                screenY += parent.Y;
                if (parent.Parent.GetType() == typeof(App) || parent.Parent is Microsoft.Maui.Controls.Window)
                {
                    parent = null;
                }
                else
                {
                    parent = (VisualElement)parent.Parent;
                }
            }
        }
        return (screenX, screenY);
    }

    /// <summary>
    /// Asks for confirmation first, then deletes the file, removes the list entry and deletes the
    /// stored record, in that order. A failed file delete throws before the entry or record are
    /// touched.
    /// </summary>
    private async void DeleteDocument(object sender, EventArgs e)
    {
        if (await App.Instance.DisplayAlert("Warning", "Once deleted it CANNOT be recovered. Do you want to continue?", "Yes", "No"))
        {
            // The CommandParameter is the document set in DeletePdfs.
            var doc = (document?)((MenuItem)sender).CommandParameter;
            try
            {
                File.Delete(doc!.uri);
                CertificateShell.Instance?.ViewModel.Certificate?.documents.Remove(doc);
                doc.Delete();
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("because it is being used by another process"))
                {
                    await App.Instance.DisplayAlert("Error", "Could not delete the file as it is being used by another program. Please ensure all copies of your PDFs are closed", "OK");
                }
                else
                {
                    await App.Instance.DisplayAlert("Error", ex.Message, "OK");
                }
            }
        }
    }

    public void Save()
    {
    }

    private async void Create_Clicked(System.Object? sender, System.EventArgs e)
    {
        // A client is required. An installation is also required, unless the client itself is the
        // installation.
        if (CertificateShell.Instance?.ViewModel.Certificate?.client_id == 0)
        {
            await App.Instance.DisplayAlert("", "You must select a client before you can create a certificate", "OK");
            return;
        }

        if (CertificateShell.Instance?.ViewModel.Certificate?.installation_id == 0 && !CertificateShell.Instance.ViewModel.Certificate.ClientIsInstallationBool)
        {
            await App.Instance.DisplayAlert("", "You must select an installation before you can create a certificate", "OK");
            return;
        }

        // The loading overlay is shown on the main thread. Create then runs on a worker thread,
        // and each later UI step is sent back through BeginInvokeOnMainThread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            App.Instance.DisplayLoading("Creating Certificate...");
        });

        await Task.Run(async () =>
        {
            var success = CertificateShell.Instance != null && CertificateShell.Instance.ViewModel.Certificate != null;
            if (success)
            {
                // success stays false when there is no shell or certificate, so that case ends in
                // the error alert.
                success = await CertificateShell.Instance.ViewModel.Certificate.Create();
            }
            if (success)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await App.Instance.DismissLoading();
                    // After creation the page is replaced by a new shell for the created
                    // certificate, and the automatic reference number is advanced; Load used that
                    // number.
                    App.Instance.Page = new CertificateShell(CertificateShell.Instance.ViewModel.Certificate);
                    Utility.IncreaseAutoCertNumbersIfRequired();
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await App.Instance.DismissLoading();
                    await App.Instance.DisplayAlert("Error", "There has been a problem creating the certificate", "OK");
                });
            }
        });
    }

    private void Validate_clicked(System.Object? sender, System.EventArgs e)
    {
        if (CertificateShell.Instance != null)
        {
            // The result is published through the view model. Without a certificate, an empty
            // validation model is shown.
            CertificateShell.Instance.ViewModel.ValidationInfo = CertificateShell.Instance.ViewModel.Certificate?.Validate() ?? new ValidationDisplayModel();
        }
    }

    private void Reset_Clicked(System.Object? sender, System.EventArgs e)
    {
        // Starts over with a blank certificate on version "18.2", so its PDFs use the amendment182
        // builder in ProducePDF.
        App.Instance.Page = new CertificateShell(new certificate { Version = "18.2" });
    }
}
