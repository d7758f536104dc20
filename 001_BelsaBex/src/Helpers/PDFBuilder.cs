/*
 * Renders a certificate to a PDF in a MemoryStream by picking a rendering routine from the
 * certificate's type. Before dispatching, it loads the template colour name and the default text
 * appearance. Brushes, fonts and layout options are held in fields so the other members of this
 * partial class can share them. Set-up happens inside CreatePDF, so each build reads the current
 * watermark and template setting before any drawing call runs.
 */
using BelsaBex.Models;
using BelsaBex.TransferModels;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace BelsaBex.Helpers
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Shared default text appearance; CreatePDF resets its brush and font on every call.
        /// </summary>
        PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions();
        PdfStringLayoutOptions slo = new PdfStringLayoutOptions();
        PdfStringLayoutOptions addtionalslo = new PdfStringLayoutOptions();
        PdfStringLayoutOptions sloContinuationPage = new PdfStringLayoutOptions();
        PdfFixedDocument document;
        /// <summary>
        /// Placeholder value only; every CreatePDF call overwrites it with the caller's watermark.
        /// </summary>
        string Watermark = "No Watermark";

        private int PageNo;
        private int totalPages;
        private MyDeviceInfo DeviceInfo;
        private PdfBrush brush = new PdfBrush();
        private PdfBrush whiteBrush = new PdfBrush(new PdfRgbColor(255, 255, 255));
        private PdfBrush greenBrush = new PdfBrush(new PdfRgbColor(43, 178, 33));
        private PdfBrush lightBlueBrush = new PdfBrush(new PdfRgbColor(113, 194, 252));
        private PdfBrush darkBlueBrush = new PdfBrush(new PdfRgbColor(0, 32, 56));
        private PdfBrush redBrush = new PdfBrush(new PdfRgbColor(178, 42, 42));
        private PdfBrush orangeBrush = new PdfBrush(new PdfRgbColor(255, 165, 0));
        /// <summary>
        /// Field initialisers run at construction, so the configured colour is read once per
        /// builder. Later setting changes need a new PDFBuilder.
        /// </summary>
        private PdfBrush customBrush = GetCustomBrush();

        private PdfPen blackPen = new PdfPen(new PdfRgbColor(202, 202, 202), 1);
        private PdfStandardFont helvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
        private PdfStandardFont cross = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 13);
        private PdfStandardFont smallCross = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 7);

        private PdfStandardFont boardsHelvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 6);
        private PdfStandardFont boardsSmallHelvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 5);
        private PdfStandardFont helveticaBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        private PdfStandardFont helveticaBoldSmall = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 5);
        private PdfStandardFont titleHelveticaBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 14);
        private PdfStandardFont titleHelvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 14);
        private PdfStandardFont titleHelveticaSmaller = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);

        private PdfStandardFont crossHelvetica = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 16);
        private PdfStandardFont observationHelvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

        private Dictionary<string, string> StoredAdditionalText = new Dictionary<string, string>();
        private string PDF_COLOR = "GREEN";

        public PDFBuilder()
        {
            // Device details are fetched once here and kept for the builder's lifetime.
            DeviceInfo = Utility.GetDeviceInfo();
        }

        public MemoryStream CreatePDF(string path, certificate certificate, string watermark)
        {
            Watermark = watermark;
            // The setting is read again on every call. A null or empty value falls back to
            // "GREEN", the same value the field starts with.
            PDF_COLOR = AppSettings.GetSetting("pdf_template");
            if (string.IsNullOrEmpty(PDF_COLOR))
                PDF_COLOR = "GREEN";
            sao.Brush = brush;
            sao.Font = helvetica;
            // Each branch returns directly, so at most one rendering method runs per call.
            if (certificate.type == Enums.CertificateType.MW)
            {
                return CreateMinorWorks(path, certificate, customBrush);
            }
            else if (certificate.type == Enums.CertificateType.EIC)
            {
                return CreateEIC(path, certificate, customBrush, false);
            }
            else if (certificate.type == Enums.CertificateType.DEIC)
            {
                // DEIC shares the EIC routine and passes true, just as DEICR shares the EICR
                // routine below.
                return CreateEIC(path, certificate, customBrush, true);
            }
            else if (certificate.type == Enums.CertificateType.EICR)
            {
                return CreateEICR(path, certificate, customBrush, false);
            }
            else if (certificate.type == Enums.CertificateType.DEICR)
            {
                return CreateEICR(path, certificate, customBrush, true);
            }
            // Any other certificate type produces no stream, so callers receive null.
            return null;
        }

        public static PdfBrush GetCustomBrush()
        {
            // Each channel defaults to "0" when its setting is missing, so an unconfigured app
            // gets black (0, 0, 0).
            string strRed = AppSettings.GetSetting("primary_red");
            if (string.IsNullOrEmpty(strRed))
                strRed = "0";
            string strGreen = AppSettings.GetSetting("primary_green");
            if (string.IsNullOrEmpty(strGreen))
                strGreen = "0";
            string strBlue = AppSettings.GetSetting("primary_blue");
            if (string.IsNullOrEmpty(strBlue))
                strBlue = "0";

            // byte.Parse throws FormatException for non-numeric text and OverflowException outside
            // 0–255. For example, a "300" setting fails here instead of being clamped.
            byte red = byte.Parse(strRed);
            byte blue = byte.Parse(strBlue);
            byte green = byte.Parse(strGreen);
            // The channels are parsed in red, blue, green order but passed in red, green, blue
            // order. For example, settings 43/178/33 give an RGB colour of (43, 178, 33).
            return new PdfBrush(new PdfRgbColor(red, green, blue));
        }
    }
}
