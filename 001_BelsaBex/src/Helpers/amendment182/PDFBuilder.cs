/*
 * Builds certificate PDFs in memory with the Mivoza.Pdf library. Each PDFBuilder instance holds
 * shared drawing state: fonts, brushes, layout options, page counters, the template colour name
 * and the current PdfFixedDocument. CreatePDF reads the template setting, prepares the shared text
 * appearance and hands off to a creation routine chosen by certificate type. CreateCircuitPDF
 * starts a fresh document, draws the circuit pages, then the headers, and saves the result to a
 * stream. The primary brush comes from colour settings read when the instance is constructed.
 */
using BelsaBex.Enums;
using BelsaBex.Helpers.amendment182;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using System.Reflection;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace BelsaBex.Helpers.amendment182;

public partial class PDFBuilder
{
    private bool DEBUG = false;

    private PdfFixedDocument document;

    /// <summary>
    /// Shared text appearance; CreatePDF sets its brush and font before dispatching, while
    /// CreateCircuitPDF leaves them as they are.
    /// </summary>
    PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions();
    PdfStringLayoutOptions slo = new PdfStringLayoutOptions();
    PdfStringLayoutOptions addtionalslo = new PdfStringLayoutOptions();
    PdfStringLayoutOptions sloContinuationPage = new PdfStringLayoutOptions();

    private string Watermark = "No Watermark";

    private int PageNo = 0;
    private int totalPages;

    private PdfBrush brush = new PdfBrush();
    private PdfBrush whiteBrush = new PdfBrush(new PdfRgbColor(255, 255, 255));
    private PdfBrush greenBrush = new PdfBrush(new PdfRgbColor(43, 178, 33));
    private PdfBrush lightBlueBrush = new PdfBrush(new PdfRgbColor(113, 194, 252));
    private PdfBrush darkBlueBrush = new PdfBrush(new PdfRgbColor(0, 32, 56));
    private PdfBrush redBrush = new PdfBrush(new PdfRgbColor(178, 42, 42));
    private PdfBrush orangeBrush = new PdfBrush(new PdfRgbColor(255, 165, 0));
    /// <summary>
    /// Light grey 1-point pen (202, 202, 202).
    /// </summary>
    private PdfPen blackPen = new PdfPen(new PdfRgbColor(202, 202, 202), 1);

    private PdfStandardFont helvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
    private PdfStandardFont circuitHelvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 7.5);
    private PdfStandardFont cross = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 13);
    private PdfStandardFont smallCross = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 7);
    private PdfStandardFont boardsHelvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 6);
    private PdfStandardFont boardsSmallHelvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 5);
    private PdfStandardFont helveticaBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
    private PdfStandardFont subTitleHelveticaBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
    private PdfStandardFont helveticaBoldSmall = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 5);
    private PdfStandardFont titleHelveticaBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 13);
    private PdfStandardFont titleHelvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 14);
    private PdfStandardFont titleHelveticaSmaller = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
    private PdfStandardFont crossHelvetica = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 16);

    private PdfStandardFont observationHelvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

    /// <summary>
    /// Runs at each construction, so colour settings changed afterwards do not affect this
    /// instance's brush.
    /// </summary>
    private PdfBrush customBrush = GetCustomBrush();

    private Dictionary<string, string> StoredAdditionalText = new Dictionary<string, string>();

    private MyDeviceInfo DeviceInfo;

    /// <summary>
    /// Template colour name; each create method overwrites it from the "pdf_template" setting and
    /// falls back to "GREEN" when that is empty.
    /// </summary>
    private string PDF_COLOR = "GREEN";
    double ELFullWidth = 552.6;
    double ELX = 21;



    int AdditionalPageOffset = 0;

    public PDFBuilder()
    {
        DeviceInfo = Utility.GetDeviceInfo();
        // The reported platform "apple" is renamed to "iPad"; every other platform value is kept
        // unchanged.
        if (DeviceInfo.Platform == "apple")
        {
            DeviceInfo.Platform = "iPad";
        }
    }

    public async Task<MemoryStream> CreateCircuitPDF(string path, BelsaBex.Models.board board, List<circuit> circuits, Assembly assembly, BelsaBex.Models.certificate certificate)
    {
        PDF_COLOR = AppSettings.GetSetting("pdf_template");



        if (string.IsNullOrEmpty(PDF_COLOR))
        {
            PDF_COLOR = "GREEN";
        }
        // A new document is created on every call, replacing any document left from an earlier
        // call on this instance.
        document = new PdfFixedDocument();

        // The circuit pages are drawn before the header call below runs.
        await MakeCircuitPDF(circuits,false, certificate, board);

        PageCircuitHeaders(board.designation, "", certificate.job_no, certificate, customBrush, true);



        MemoryStream compressedMemory = new MemoryStream();
        // The stream is returned without being rewound, so its position is wherever Save left it.
        document.Save(compressedMemory, true);

        return compressedMemory;
    }

    public async Task<MemoryStream> CreatePDF(string path, BelsaBex.Models.certificate certificate, string watermark)
    {
        // Stored on the instance before dispatch, so it stays in place for later calls until
        // CreatePDF sets it again.
        Watermark = watermark;

        PDF_COLOR = AppSettings.GetSetting("pdf_template");

        if (string.IsNullOrEmpty(PDF_COLOR))
        {
            PDF_COLOR = "GREEN";
        }

        sao.Brush = brush;
        sao.Font = helvetica;

        // MW, EIC/DEIC and EICR/DEICR routines receive the custom brush; the four emergency
        // lighting routines receive only the certificate.
        switch (certificate.type)
        {
            case BelsaBex.Enums.CertificateType.MW:
                return await CreateMinorWorks(certificate, customBrush);

            case BelsaBex.Enums.CertificateType.EIC:
            case BelsaBex.Enums.CertificateType.DEIC:
                return await CreateEIC(certificate, customBrush);

            case BelsaBex.Enums.CertificateType.EICR:
            case BelsaBex.Enums.CertificateType.DEICR:
                return await CreateEICR(certificate, customBrush);

            case BelsaBex.Enums.CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations:
                return await CreateEMS(certificate);

            case BelsaBex.Enums.CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations:
                return await CreateEML(certificate);

            case BelsaBex.Enums.CertificateType.EmergencyLightingExistingSiteComplianceCertificate:
                return await CreateEMEX(certificate);

            case BelsaBex.Enums.CertificateType.EmergencyLightingPeriodInspectionCertificate:
                return await CreateEMPIR(certificate);
        }

        // Any certificate type not matched above gives null, so callers must check for it.
        return null;
    }

    /// <summary>
    /// Each channel falls back to "0" when its setting is empty or missing, then goes through
    /// byte.Parse; for example, settings "43", "178" and empty give the colour (43, 178, 0). A
    /// non-numeric value or one outside 0–255 makes byte.Parse throw, and that happens during
    /// construction.
    /// </summary>
    public static PdfBrush GetCustomBrush()
    {
        string red = AppSettings.GetSetting("primary_red");
        if (string.IsNullOrEmpty(red))
        {
            red = "0";
        }

        string green = AppSettings.GetSetting("primary_green");
        if (string.IsNullOrEmpty(green))
        {
            green = "0";
        }

        string blue = AppSettings.GetSetting("primary_blue");
        if (string.IsNullOrEmpty(blue))
        {
            blue = "0";
        }

        return new PdfBrush(new PdfRgbColor(byte.Parse(red), byte.Parse(green), byte.Parse(blue)));
    }
}
