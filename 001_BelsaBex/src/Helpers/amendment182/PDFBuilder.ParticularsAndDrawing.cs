/*
 * Draws the text, symbols and images of a certificate PDF onto the shared document, through a
 * shared layout object (slo) and appearance object (sao) that each helper moves or restyles before
 * drawing on the page picked by PageNo. ParticularsLayout fills four contractor columns of a
 * particulars page through DrawString, and the long-text overload of DrawString moves overflow
 * onto an extra page built by AddStringToConinuationPage. Tick, cross and governing-body image
 * helpers draw at given coordinates. PageHeaders and DrawWaterMark loop over every page, so they
 * belong after all pages, the continuation page included, exist. Most helpers that change font or
 * brush restore them, but DrawString and DrawCircuitLargeString leave their font set.
 */
using Maui.PDFView;
using BelsaBex.Models;
using System;
using System.Linq;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using BelsaBex.TransferModels;
namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        #region Particulars Page Layout
        /// <summary>
        /// Draws up to four contractor columns (two design parties, construction, inspection) side
        /// by side, each 136 points right of the last, from the top-left corner x, y. Each column
        /// gets name, six address lines, contact, governing body, enrolment number and branch
        /// number, all through DrawString(string), so it draws on the current page.
        /// </summary>
        public void ParticularsLayout(double x, double y, certificate certificate)
        {
            // Starts one column left of the first so that the else branch, which adds 136, still
            // lands absent parties in their own slot. For example, with con_design1 null, i = 0
            // gives -136 + 136 = 0, the same as if it were present.
            double offsetX = -136;
            for (int i = 0; i < 4; i++)
            {
                // Each pass starts from empty strings, so a missing party prints "N/A" in name,
                // address1, contact and the other single fields, because DrawString substitutes
                // "N/A" for empty text.
                string name = "";
                string address1 = "";
                string address2 = "";
                string address3 = "";
                string town = "";
                string county = "";
                string postcode = "";
                string contact = "";
                string governingBody = "";
                string enrollment_no = "";
                string branch_no = "";
                if (i == 0 && certificate.con_design1 != null)
                {
                    name = certificate.con_design1.name;
                    address1 = certificate.con_design1.address1;
                    address2 = certificate.con_design1.address2;
                    address3 = certificate.con_design1.address3;
                    town = certificate.con_design1.town;
                    county = certificate.con_design1.county;
                    postcode = certificate.con_design1.postcode;
                    contact = certificate.con_design1.contact_no;
                    governingBody = certificate.con_design1.governing_body;
                    enrollment_no = certificate.con_design1.enrolment_no;
                    branch_no = certificate.con_design1.branch_no;
                    offsetX = 0;
                }
                else
                if (i == 1 && certificate.con_design2 != null)
                {
                    name = certificate.con_design2.name;
                    address1 = certificate.con_design2.address1;
                    address2 = certificate.con_design2.address2;
                    address3 = certificate.con_design2.address3;
                    town = certificate.con_design2.town;
                    county = certificate.con_design2.county;
                    postcode = certificate.con_design2.postcode;
                    contact = certificate.con_design2.contact_no;
                    governingBody = certificate.con_design2.governing_body;
                    enrollment_no = certificate.con_design2.enrolment_no;
                    branch_no = certificate.con_design2.branch_no;
                    offsetX = 136;
                }
                else
                if (i == 2 && certificate.con_construction != null)
                {
                    name = certificate.con_construction.name;
                    address1 = certificate.con_construction.address1;
                    address2 = certificate.con_construction.address2;
                    address3 = certificate.con_construction.address3;
                    town = certificate.con_construction.town;
                    county = certificate.con_construction.county;
                    postcode = certificate.con_construction.postcode;
                    contact = certificate.con_construction.contact_no;
                    governingBody = certificate.con_construction.governing_body;
                    enrollment_no = certificate.con_construction.enrolment_no;
                    branch_no = certificate.con_construction.branch_no;
                    offsetX = 272;
                }
                else
                if (i == 3 && certificate.con_inspection != null)
                {
                    name = certificate.con_inspection.name;
                    address1 = certificate.con_inspection.address1;
                    address2 = certificate.con_inspection.address2;
                    address3 = certificate.con_inspection.address3;
                    town = certificate.con_inspection.town;
                    county = certificate.con_inspection.county;
                    postcode = certificate.con_inspection.postcode;
                    contact = certificate.con_inspection.contact_no;
                    governingBody = certificate.con_inspection.governing_body;
                    enrollment_no = certificate.con_inspection.enrolment_no;
                    branch_no = certificate.con_inspection.branch_no;
                    offsetX = 408;
                }
                else
                {
                    // Steps one column right when this party is null, keeping every column i at
                    // 136 * i whether or not earlier parties exist.
                    offsetX = offsetX + 136;
                }

                // A single space is not empty, so it prints as a blank line instead of "N/A" and
                // also stops the checks below from treating this slot as a gap. For a missing
                // party the shifts below turn address2 through postcode into single spaces.
                if (string.IsNullOrEmpty(postcode))
                {
                    postcode = " ";
                }
                // Checks run from the bottom line upward, so each blank slot pulls every later
                // line up one place and fills the bottom with a space.
                if (string.IsNullOrEmpty(county))
                {
                    county = postcode;
                    postcode = " ";
                }

                if (string.IsNullOrEmpty(town))
                {
                    town = county;
                    county = postcode;
                    postcode = " ";
                }

                // Several gaps collapse together: with address2 and address3 empty and town T,
                // county C, postcode P, this step gives address3 T, town C, county P, postcode
                // blank. The address2 step then gives address2 T, address3 C, town P, leaving
                // county and postcode blank. address1 is never moved.
                if (string.IsNullOrEmpty(address3))
                {
                    address3 = town;
                    town = county;
                    county = postcode;
                    postcode = " ";
                }
                if (string.IsNullOrEmpty(address2))
                {
                    address2 = address3;
                    address3 = town;
                    town = county;
                    county = postcode;
                    postcode = " ";
                }

                //Name
                slo.X = x + 11 + offsetX;
                slo.Y = y + 16;
                slo.Width = 66;
                
                // The name box is forced to 35 points high with long-word wrapping, and both
                // settings are put back afterwards so later text drawn through slo keeps the
                // earlier height and wrapping.
                var height = slo.Height;
                slo.Height = 35;
                slo.ForceLongWordsWrap = true;
                DrawString(name);
                slo.ForceLongWordsWrap = false;
                slo.Height = height;
                // Address
                slo.X = x + 11 + offsetX;
                slo.Width = 120;
                for (int p = 1; p < 7; p++)
                {

                    switch (p)
                    {
                        case 1:
                            slo.Y = y + 54;
                            DrawString(address1);
                            break;
                        case 2:
                            slo.Y = y + 64;
                            DrawString(address2);
                            break;
                        case 3:
                            slo.Y = y + 74;
                            DrawString(address3);
                            break;
                        case 4:
                            slo.Y = y + 84;
                            DrawString(town);
                            break;
                        case 5:
                            slo.Y = y + 94;
                            DrawString(county);
                            break;
                        case 6:
                            slo.Y = y + 104;
                            DrawString(postcode);
                            break;
                        default:
                            break;
                    }
                }
                //Contact
                slo.X = x + 58 + offsetX;
                slo.Y = y + 139;
                slo.Width = 60;
                DrawString(contact);
                //governingbody
                slo.X = x + 58 + offsetX;
                slo.Y = y + 162;
                slo.Width = 60;
                DrawString(governingBody);
                //Enroll
                slo.X = x + 58 + offsetX;
                slo.Y = y + 184;
                slo.Width = 60;
                DrawString(enrollment_no);
                //Branch
                slo.X = x + 58 + offsetX;
                slo.Y = y + 207;
                slo.Width = 50;
                DrawString(branch_no);
            }
        }
        #endregion

        #region Text Drawing Functions
        /// <summary>
        /// Draws text at the current slo box with the current sao font, cutting overlong text at a
        /// word break and sending the rest to the continuation page under the given title at
        /// continuation-page coordinates x, y. Empty text becomes "N/A" and is never cut.
        /// </summary>
        public void DrawString(string text, string title, int maxLength, double x, double y)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = "N/A";
            }
            else
            {
                // The cut point is the first space at or after maxLength - 22. For example, with
                // maxLength 100 and a 150-character text whose first space after index 78 is 5
                // characters in, the main page keeps 83 characters plus a "See Continuation" note,
                // and the remaining 67 go to the continuation page.
                if (text.Length > maxLength)
                {
                    string extraText = text.Substring(maxLength - 22);
                    int wordPos = extraText.IndexOf(" ");
                    int newLength = maxLength - 22 + wordPos;
                    string strStart = text.Substring(0, newLength);
                    extraText = text.Substring(newLength);
                    text = strStart + "                             See Continuation";
                    // Overflow text still starts with the space it was split at.
                    AddStringToConinuationPage(extraText, title, x, y);
                }
            }
            // Unlike the one-argument overload, this keeps whatever font sao already holds.
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
        }
        /// <summary>
        /// Draws text in the slo box with the regular font; empty, null or "NA" text prints as
        /// "N/A".
        /// </summary>
        public void DrawString(string text)
        {
 
            if (string.IsNullOrEmpty(text) || text == "NA")
            {
                text = "N/A";
            }
            // Sets the font on the shared sao and leaves it set, so later draws that rely on
            // sao.Font get this regular font too.
            sao.Font = helvetica;
            // In debug builds the slo box is outlined, showing where each field's layout area
            // falls.
            if (DEBUG)
            {
                document.Pages[PageNo].Graphics.DrawRectangle(customBrush, slo.X, slo.Y, slo.Width, slo.Height);
            }
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
        }

        /// <summary>
        /// Draws header text in the bold subtitle font with the white brush, then puts back the
        /// previous font and brush so the surrounding text style is not disturbed.
        /// </summary>
        public void DrawBoldCircuitHeader(string text)
        {
            PdfFont tmpFont = sao.Font as PdfFont;
            PdfBrush tmpBrush = sao.Brush;

            if (string.IsNullOrEmpty(text) || text == "NA")
            {
                text = "N/A";
            }
            sao.Font = subTitleHelveticaBold;
            sao.Brush = whiteBrush;
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);

            sao.Font = tmpFont;
            sao.Brush = tmpBrush;

        }
        /// <summary>
        /// Draws text as given, so empty text leaves the box blank instead of printing "N/A"; the
        /// regular font stays set afterwards.
        /// </summary>
        public void DrawStringAllowBlank(string text)
        {
            sao.Font = helvetica;
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
        }
        /// <summary>
        /// Draws in the regular font at size 7, then sets its size back so later text using this
        /// font is not shrunk too.
        /// </summary>
        public void DrawSmallString(string text)
        {
            if (string.IsNullOrEmpty(text) || text == "NA")
            {
                text = "N/A";
            }
            sao.Font = helvetica;
            double tmpFontSize = sao.Font.Size;
            sao.Font.Size = 7;
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
            sao.Font.Size = tmpFontSize;
        }
        /// <summary>
        /// Keeps the current sao font, turns "NA" into "N/A", and draws null or empty text as
        /// nothing rather than "N/A".
        /// </summary>
        public void DrawCircuitString(string text)
        {
            if (text == "NA")
            {
                text = "N/A";
            }
            if (string.IsNullOrEmpty(text))
                text = "";
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
        }
        /// <summary>
        /// Same substitutions as DrawCircuitString but switches sao to the circuit font and leaves
        /// it set; a following DrawString call changes it back to the regular font.
        /// </summary>
        public void DrawCircuitLargeString(string text)
        {
            if (text == "NA")
            {
                text = "N/A";
            }
            if (string.IsNullOrEmpty(text))
                text = "";
            sao.Font = circuitHelvetica;
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
        }

        /// <summary>
        /// Draws in the small bold font with the red brush, then restores the previous font and
        /// brush.
        /// </summary>
        public void DrawRedBoldString(string text)
        {
            PdfFont tempFont = sao.Font as PdfFont;
            PdfBrush tempBrush = sao.Brush;

            if (string.IsNullOrEmpty(text) || text == "NA")
            {
                text = "N/A";
            }
            sao.Font = helveticaBoldSmall;
            sao.Brush = redBrush;
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
            sao.Font = tempFont;
            sao.Brush = tempBrush;
        }
        /// <summary>
        /// Only the brush is swapped and restored here; DrawString sets the regular font, which
        /// stays set after the call, and this holds for DrawRedString as well.
        /// </summary>
        public void DrawGreenString(string text)
        {
            PdfBrush tempBrush = sao.Brush;

            sao.Brush = greenBrush;
            DrawString(text);
            sao.Brush = tempBrush;
        }
        public void DrawRedString(string text)
        {
            PdfBrush tempBrush = sao.Brush;

            sao.Brush = redBrush;
            DrawString(text);
            sao.Brush = tempBrush;
        }



        #endregion
        #region Continuation Pages
        /// <summary>
        /// Writes text and its title on one extra page after the last expected page, adding that
        /// page the first time overflow appears. The page count reaches totalPages plus one once
        /// the page exists, so later calls reuse it and each caller's x, y decides where its block
        /// lands.
        /// </summary>
        public void AddStringToConinuationPage(string text, string title, double x, double y)
        {
            if (document.Pages.Count() == totalPages)
            {
                // The new page copies its size from the first page and gets a "Continuation Page"
                // heading before any text is written on it.
                PdfPage page1 = document.Pages.Add();
                var oldpage = document.Pages[0];
                if (oldpage.Width < 0)
                    LogError("width issue line 6259");
                else
                    page1.Width = oldpage.Width;
                page1.Height = oldpage.Height;

                int snco = document.Pages.Count() - 1;
                document.Pages[snco].Graphics.DrawString("Continuation Page", titleHelvetica, customBrush, 20, 70);
            }

            // Always writes to the last page, which at this point is the continuation page.
            int co = document.Pages.Count() - 1;
            sloContinuationPage.X = x;
            sloContinuationPage.Y = y;
            // Each overflow block is laid out in a 580 by 70 point box at the given position, with
            // its title drawn in bold 12 points above it.
            sloContinuationPage.Width = 580;
            sloContinuationPage.Height = 70;
            document.Pages[co].Graphics.DrawString(text, sao, sloContinuationPage);
            document.Pages[co].Graphics.DrawString(title, helveticaBold, brush, x, y - 12);
        }
        #endregion
        #region Ticks And Crosses
        /// <summary>
        /// Draws the character "4" in the cross font just inside the given box, in green unless
        /// green is false, in which case the current brush is used. The small variant uses the
        /// small cross font and starts 2 points further right. Font and brush are put back
        /// afterwards.
        /// </summary>
        public void DrawTick(Double x, double y, double width, double height, bool green = true, bool smallTick = false)
        {
            PdfBrush tmpBrush = sao.Brush;
            PdfFont tmpFont = sao.Font as PdfFont;
            if (green)
                sao.Brush = greenBrush;
            if (smallTick)
            {
                slo.X = x + 4;
                slo.Y = y + 2;
                sao.Font = smallCross;
            }
            else
            {
                slo.X = x + 2;
                slo.Y = y + 2;
                sao.Font = cross;
            }

            document.Pages[PageNo].Graphics.DrawString("4", sao, slo);
            sao.Font = tmpFont;
            sao.Brush = tmpBrush;
        }
        /// <summary>
        /// Draws the watermark text once on every page existing at the call, so it belongs after
        /// all pages are added. Each copy is grey, 66-point Helvetica, centred on the page middle
        /// and rotated 60 degrees.
        /// </summary>
        public void DrawWaterMark(string watermark)
        {
            for (int i = 0; i < document.Pages.Count(); i++)
            {
                PdfBrush pdfBrush = new PdfBrush(new PdfRgbColor(175, 175, 175));
                PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 66);
                // Saving and restoring the graphics state keeps the 0.4 fill transparency from
                // also applying to anything drawn on the page afterwards.
                document.Pages[i].Graphics.SaveGraphicsState();
                PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions();
                stringAppearanceOptions.Brush = pdfBrush;
                stringAppearanceOptions.Font = font;

                PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
                stringLayoutOptions.X = document.Pages[i].Width / 2;
                stringLayoutOptions.Y = document.Pages[i].Height / 2;
                stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                stringLayoutOptions.Rotation = 60;

                PdfExtendedGraphicState extendedGraphicState = new PdfExtendedGraphicState();
                extendedGraphicState.FillAlpha = 0.4;
                document.Pages[i].Graphics.SetExtendedGraphicState(extendedGraphicState);

                document.Pages[i].Graphics.DrawString(watermark, stringAppearanceOptions, stringLayoutOptions);
                document.Pages[i].Graphics.RestoreGraphicsState();
            }
        }
        /// <summary>
        /// Mirrors DrawTick but draws the character "8" in red unless red is false, with the same
        /// small and normal offsets and the same restore of font and brush.
        /// </summary>
        public void DrawCross(Double x, double y, double width, double height, bool red = true, bool smallCrossBool = false)
        {
            PdfBrush tmpBrush = sao.Brush;
            PdfFont tmpFont = sao.Font as PdfFont;
            if (red)
                sao.Brush = redBrush;
            if (smallCrossBool)
            {
                slo.X = x + 4;
                slo.Y = y + 2;
                sao.Font = smallCross;
            }
            else
            {
                slo.X = x + 2;
                slo.Y = y + 2;
                sao.Font = cross;
            }

            document.Pages[PageNo].Graphics.DrawString("8", sao, slo);
            sao.Font = tmpFont;
            sao.Brush = tmpBrush;
        }
        #endregion

        #region Governing Body Images

        /// <summary>
        /// Looks up the embedded logo image for the contractor's governing body, scales it to the
        /// given height and draws it right-aligned so that it ends at xValue. Returns the drawn
        /// width in whole points, or 0 when the contractor, its governing body or a matching image
        /// is absent, so callers can make room beside it.
        /// </summary>
        public int DrawGoverningBodyImages(double xValue, double yValue, contractor contractor, double height, int? pageNumber = -1, bool center = false)
        {
            if (contractor != null)
            {
                if (contractor.governing_body != null)
                {
                    byte[] imgBytes = null;
                    // Horizontal nudge applied only when center is true, and only for two of the
                    // governing bodies; it shifts the image left by that many points.
                    var extraAngle = 0;

                    switch (contractor.governing_body)
                    {
                        case "NICEIC Approved Contractor":
                            imgBytes = Convert.FromBase64String(PDFTemplates.NICApproved);
                            break;
                        case "NICEIC Domestic Installer":
                            imgBytes = Convert.FromBase64String(PDFTemplates.NICDomestic);
                            break;
                        case "NAPIT":
                            imgBytes = Convert.FromBase64String(PDFTemplates.Napit);
                            if (center)
                                extraAngle = -10;
                            break;
                        case "ECA":
                            imgBytes = Convert.FromBase64String(PDFTemplates.ECA);
                            if (center)
                                extraAngle = -2;
                            break;
                        case "ELECSA":
                            imgBytes = Convert.FromBase64String(PDFTemplates.Elecsa);
                            break;
                        case "Stroma":
                            imgBytes = Convert.FromBase64String(PDFTemplates.Stroma);
                            break;
                        case "BSI":
                            imgBytes = Convert.FromBase64String(PDFTemplates.BSI);
                            break;
                        default:
                            break;
                    }

                    // A null or -1 page number means the page PageNo currently points at.
                    if (pageNumber == null || pageNumber == -1)
                        pageNumber = PageNo;
                    if (imgBytes != null)
                    {


                        MemoryStream ms = new MemoryStream(imgBytes);
                        PdfImage im;
                        // Two of the stored images decode as PNG and the rest as JPEG, keyed by
                        // the same governing-body string.
                        switch (contractor.governing_body)
                        {
                            case "BSI":
                            case "ELECSA":
                                im = new PdfPngImage(ms);
                                break;
                            default:
                                im = new PdfJpegImage(ms);
                                break;
                        }

                        Double newWidth = 200;
                        // Width keeps the image's aspect ratio at the requested height; for
                        // example a 300 by 150 image at height 36 gives ratio 0.24, so width 72,
                        // drawn from xValue - 72 and returned as 72.
                        double ratio = height / im.Height;
                        newWidth = (double)im.Width * ratio;

                        // Images wider than 100 points are capped at 100 and their height shrunk
                        // by the same factor. For example, a 600 by 100 image at height 36 would
                        // be 216 wide, so it becomes 100 wide and about 16.7 high.
                        if (newWidth > 100)
                        {
                            var maxWidth = 100.0;
                            var shrinkRatio = maxWidth / newWidth;
                            var newHeight = height * shrinkRatio;
                            document.Pages[(int)pageNumber].Graphics.DrawImage(im, xValue - maxWidth + extraAngle, yValue, maxWidth, newHeight);
                            newWidth = maxWidth;
                        }
                        else
                            document.Pages[(int)pageNumber].Graphics.DrawImage(im, xValue - newWidth + extraAngle, yValue, newWidth, height);
                        ms.Dispose();

                        // The fraction is dropped when converting to int, so the returned width
                        // can be up to one point less than the drawn width.
                        return (int)newWidth;
                    }
                }
            }
            return 0;


        }

        /// <summary>
        /// Draws the governing-body image of the certificate's inspection contractor on the current
        /// or given page, scaled like DrawGoverningBodyImages but returning nothing. When the image
        /// is not capped, it is shifted further left by an amount chosen per governing body.
        /// </summary>
        public void DrawCircuitGoverningBodyImages(Double xValue, double yValue, certificate certificate, double height, int? pageNumber = -1)
        {
            if (certificate.con_inspection != null)
            {
                if (certificate.con_inspection.governing_body != null)
                {
                    byte[] imgBytes = null;

                    switch (certificate.con_inspection.governing_body)
                    {
                        case "NICEIC Approved Contractor":
                            imgBytes = Convert.FromBase64String(PDFTemplates.NICApproved);
                            break;
                        case "NICEIC Domestic Installer":
                            imgBytes = Convert.FromBase64String(PDFTemplates.NICDomestic);
                            break;
                        case "NAPIT":
                            imgBytes = Convert.FromBase64String(PDFTemplates.Napit);
                            break;
                        case "ECA":
                            imgBytes = Convert.FromBase64String(PDFTemplates.ECA);
                            break;
                        case "ELECSA":
                            imgBytes = Convert.FromBase64String(PDFTemplates.Elecsa);
                            break;
                        case "Stroma":
                            imgBytes = Convert.FromBase64String(PDFTemplates.Stroma);
                            break;
                        case "BSI":
                            imgBytes = Convert.FromBase64String(PDFTemplates.BSI);
                            break;
                        default:
                            break;
                    }
                    if (pageNumber == null || pageNumber == -1)
                        pageNumber = PageNo;
                    if (imgBytes != null)
                    {


                        MemoryStream ms = new MemoryStream(imgBytes);
                        PdfImage im;
                        switch (certificate.con_inspection.governing_body)
                        {
                            case "BSI":
                            case "ELECSA":
                                im = new PdfPngImage(ms);
                                break;
                            default:
                                im = new PdfJpegImage(ms);
                                break;
                        }
                        Double newWidth = 200;
                        double ratio = height / im.Height;
                         newWidth = (double)im.Width * ratio;

                        // A capped image ends exactly at xValue with no extra shift; only uncapped
                        // images get the per-body offsets of 75, 25, 20 or 10 points below.
                        if (newWidth > 100)
                        {
                            var maxWidth = 100.0;
                            var shrinkRatio = maxWidth / newWidth;
                            var newHeight = height * shrinkRatio;
                            document.Pages[(int)pageNumber].Graphics.DrawImage(im, xValue - maxWidth, yValue, maxWidth, newHeight);
                        }
                        else if (certificate.con_inspection.governing_body == "NAPIT")
                            document.Pages[(int)pageNumber].Graphics.DrawImage(im, xValue - newWidth - 75, yValue, newWidth, height);
                        else if (certificate.con_inspection.governing_body == "ECA")
                            document.Pages[(int)pageNumber].Graphics.DrawImage(im, xValue - newWidth - 25, yValue, newWidth, height);
                        else if (certificate.con_inspection.governing_body == "BSI")
                            document.Pages[(int)pageNumber].Graphics.DrawImage(im, xValue - newWidth - 20, yValue, newWidth, height);
                        else
                            document.Pages[(int)pageNumber].Graphics.DrawImage(im, xValue - newWidth - 10, yValue, newWidth, height);
                        ms.Dispose();

                    }
                }
            }


        }
        #endregion
        #region Page Headers
        /// <summary>
        /// Stamps the header and footer on every page. Logo and governing-body image are drawn only
        /// on pages no wider than 700 points, and then the title, sub-heading and reference. The
        /// footer position and paging text depend on page width. The customBrush parameter, not the
        /// field of that name, colours the title lines.
        /// </summary>
        public void PageHeaders(string headerTitle, string subHeading, string certificateReference, certificate cert, PdfBrush customBrush, bool paging = true, bool header = true, bool footer = true, string headerSecondLine = null)
        {
            PdfImage image;

            // headerEnd is the width given to the title box; it shrinks as the logo and
            // governing-body image take space on the right.
            var rhsSpacing = 20d;
            var headerEnd = 555d;

            // Stays 0 without a logo, and keeps the width from the last loop pass when one exists,
            // placing the governing-body image just left of the logo.
            double logoWidth = 0;
            try
            {
                if (header)
                {
                    if (cert.logo_bytes != null && cert.logo_bytes.Length > 0)
                    {

                        // Logo bytes are tried as PNG first and, if that throws, re-read from the
                        // start as JPEG.
                        MemoryStream ms = new MemoryStream(cert.logo_bytes);
                        try
                        {
                            ms.Position = 0;
                            image = new PdfPngImage(ms);
                        }
                        catch
                        {
                            ms.Position = 0;
                            image = new PdfJpegImage(ms);
                        }
                        ms.Dispose();

                        for (int i = 0; i < document.Pages.Count(); i++)
                        {
                            var logoHeight = 50d;
                            // The logo is scaled to 50 points high; if that makes it wider than
                            // 120 it is instead scaled to 120 wide. For example a 400 by 100 logo
                            // would be 200 wide, so it becomes 120 by 30.
                            var ratio = image.Height / logoHeight;
                            logoWidth = image.Width / (double)ratio;


                            if (logoWidth > 120)
                            {
                                ratio = image.Width / 120d;
                                logoHeight = (double)image.Height / ratio;
                                logoWidth = 120;
                            }


                            var xstart = 595.440;
                             if (cert.logo_bytes != null && cert.logo_bytes.Length > 0)
                            {
                                if (document.Pages[i].Width <= 700)
                                {
                                    // The logo's right edge is always at 572, since its left edge
                                    // is 372 + 200 - logoWidth.
                                    xstart = 372 + (200 - logoWidth);
                                    document.Pages[i].Graphics.DrawImage(image, xstart, 10, logoWidth, logoHeight);
                                }
                                  // Reserves the logo width plus a 20-point gap; the
                                  // governing-body step below replaces this value when an image is
                                  // drawn.
                                  headerEnd = 555 - logoWidth - 20;
                            }
                        }
                      
                    }
                    for (int i = 0; i < document.Pages.Count(); i++)
                    {
                        if (document.Pages[i].Width <= 700)
                        {
                            // The governing-body image is right-aligned 30 points left of the
                            // logo, at 565 - logoWidth, at height 36 on page i.
                            var gbWidth = DrawGoverningBodyImages(595 - logoWidth - 10 - rhsSpacing, 10, cert.con_inspection, 36, i);

                            if (gbWidth > 0)
                            {

                                // For example, a 120-point logo and a 72-point governing-body
                                // image leave a 363-point title box.
                                headerEnd = 555 - logoWidth - gbWidth;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                var x = ex.Message;
            }
            //Add Header and Footer
            double tmpFontSize = helvetica.Size;
            // The regular font is set to size 6 for the footer line and set back after all pages
            // are done.
            helvetica.Size = 6;
            for (int i = 0; i < document.Pages.Count(); i++)
            {
                if (header && document.Pages[i].Width <= 700)
                {
                    // With a second title line the first moves up to 8, and the second is drawn 14
                    // points below it, at 22.
                    var headerTitleY = 22d;
                    if(!string.IsNullOrEmpty(headerSecondLine))
                    {
                        headerTitleY = 8;
                    }
                    document.Pages[i].Graphics.DrawString(headerTitle, titleHelveticaBold, customBrush, new PdfVisualRectangle(21, headerTitleY, headerEnd, 20));

                    //draw second off adr2 etc is to big
                    if (!string.IsNullOrEmpty(headerSecondLine))
                    {
                        document.Pages[i].Graphics.DrawString(headerSecondLine, titleHelveticaBold, customBrush, new PdfVisualRectangle(21, headerTitleY + 14, headerEnd, 20));
                    }
                    document.Pages[i].Graphics.DrawString(subHeading, helveticaBold, brush, 21, 37);

                    //certificateReference

                    document.Pages[i].Graphics.DrawString(certificateReference, helveticaBold, brush, 100, 50);
                }
                   
                if (footer)
                {
                    var copy = i + 1;
                    // Pages wider than 700 points get the footer near y 580 and pages of 700 or
                    // less near y 827, with page numbers at matching right-hand positions.
                    if (document.Pages[i].Width > 700)
                    {
 
                        // Display Certificate ID and only display if cert id and LastFourID is not null
                        document.Pages[i].Graphics.DrawString("© Copyright 2019-" + DateTime.Now.Year.ToString() + " IxsaNia Software Ltd | Report produced using the 'IxsaNia' " + DeviceInfo.Platform + " App V:" + DeviceInfo.AppVersion + " | www.ixsaniasoftware.example", helvetica, brush, 23, 580);
                        if (paging)
                        {
                            // The certificate UID prefix appears only when LastFourID is non-empty
                            // and not "0"; otherwise an empty string is drawn in its place.
                            document.Pages[i].Graphics.DrawString((!String.IsNullOrEmpty(cert.LastFourID) && cert.LastFourID != "0") ? "Cert UID: " + cert.LastFourID + " | " : "", helveticaBold, brush, 702, 580);
                            // The total comes from the page count at the time of this call, so any
                            // continuation page must be added first for "Page n of total" to be
                            // right.
                            document.Pages[i].Graphics.DrawString("Page " + copy.ToString() + " of " + document.Pages.Count().ToString(), helveticaBold, brush, 765, 580);
                        }
                    }
                    else
                    {
                        document.Pages[i].Graphics.DrawString("© Copyright 2019-" + DateTime.Now.Year.ToString() + " IxsaNia Software Ltd | Report produced using the 'IxsaNia' " + DeviceInfo.Platform + " App V:" + DeviceInfo.AppVersion + " | www.ixsaniasoftware.example", helvetica, brush, 21, 827);
                        if (paging)
                        {
                            document.Pages[i].Graphics.DrawString((!String.IsNullOrEmpty(cert.LastFourID) && cert.LastFourID != "0") ? "Cert UID: " + cert.LastFourID + " | " : "", helveticaBold, brush, 467, 825);
                            document.Pages[i].Graphics.DrawString("Page " + copy.ToString() + " of " + document.Pages.Count().ToString(), helveticaBold, brush, 530, 825);
                        }

                    }

                }

            }
            helvetica.Size = tmpFontSize;
        }
        #endregion

    }
}
