/*
 * Draws certificate content onto pages of the PDF document that the partial class holds. Most
 * helpers write through the shared `slo` layout object and `sao` appearance object onto the page
 * at index `PageNo`. Styling helpers save the font or brush they change and restore it afterwards,
 * but position and size changes to `slo` are left for the caller to reset. Text too tall for its
 * box goes to continuation pages added after the first `totalPages` pages, and `addtionalslo`
 * carries the next write position between calls. `PageHeaders` and `DrawWaterMark` loop only over
 * the pages that exist when they run, so they should be called after every page has been added.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using CommunityToolkit.Maui.Storage;
using System.Dynamic;
using BelsaBex.TransferModels;
using BelsaBex.Models;
using System;
using System.IO;
using System.Linq;
using Microsoft.Maui.Graphics;
using System.Xml.Linq;




namespace BelsaBex.Helpers
{
    public partial class PDFBuilder
    {

        /// <summary>
        /// Draws four contractor columns 136 units apart from the origin (x, y), in this order:
        /// design 1, design 2, construction, inspection. A missing contractor still gets its
        /// column, filled with N/A and blanks.
        /// </summary>
        public void ParticularsLayout(double x, double y, certificate certificate)
        {

            // Starting at -136 keeps columns aligned when a contractor is null: the else branch
            // adds 136, so slot i always ends at 136 * i. For example, if design 1 is missing,
            // xpos becomes 0, and design 2 then sets 136 explicitly.
            var xpos = -136.0;

            for (int i = 0; i != 4; ++i)
            {


                // Empty defaults let a missing contractor flow through the same drawing code; the
                // single-argument DrawString turns each remaining empty field into N/A.
                var name = "";
                var address1 = "";
                var address2 = "";
                var address3 = "";
                var town = "";
                var county = "";
                var postcode = "";
                var contact_no = "";
                var governing_body = "";
                var enrolment_no = "";
                var branch_no = "";

                if (i == 0 && certificate.con_design1 != null)
                {
                    name = certificate.con_design1.name;
                    address1 = certificate.con_design1.address1;
                    address2 = certificate.con_design1.address2;
                    address3 = certificate.con_design1.address3;
                    town = certificate.con_design1.town;
                    county = certificate.con_design1.county;
                    postcode = certificate.con_design1.postcode;
                    contact_no = certificate.con_design1.contact_no;
                    governing_body = certificate.con_design1.governing_body;
                    enrolment_no = certificate.con_design1.enrolment_no;
                    branch_no = certificate.con_design1.branch_no;
                    xpos = 0;
                }
                else if (i == 1 && certificate.con_design2 != null)
                {
                    name = certificate.con_design2.name;
                    address1 = certificate.con_design2.address1;
                    address2 = certificate.con_design2.address2;
                    address3 = certificate.con_design2.address3;
                    town = certificate.con_design2.town;
                    county = certificate.con_design2.county;
                    postcode = certificate.con_design2.postcode;
                    contact_no = certificate.con_design2.contact_no;
                    governing_body = certificate.con_design2.governing_body;
                    enrolment_no = certificate.con_design2.enrolment_no;
                    branch_no = certificate.con_design2.branch_no;

                    xpos = 136;
                }
                else if (i == 2 && certificate.con_construction != null)
                {
                    name = certificate.con_construction.name;
                    address1 = certificate.con_construction.address1;
                    address2 = certificate.con_construction.address2;
                    address3 = certificate.con_construction.address3;
                    town = certificate.con_construction.town;
                    county = certificate.con_construction.county;
                    postcode = certificate.con_construction.postcode;
                    contact_no = certificate.con_construction.contact_no;
                    governing_body = certificate.con_construction.governing_body;
                    enrolment_no = certificate.con_construction.enrolment_no;
                    branch_no = certificate.con_construction.branch_no;

                    xpos = 272;
                }
                else if (i == 3 && certificate.con_inspection != null)
                {
                    name = certificate.con_inspection.name;
                    address1 = certificate.con_inspection.address1;
                    address2 = certificate.con_inspection.address2;
                    address3 = certificate.con_inspection.address3;
                    town = certificate.con_inspection.town;
                    county = certificate.con_inspection.county;
                    postcode = certificate.con_inspection.postcode;
                    contact_no = certificate.con_inspection.contact_no;
                    governing_body = certificate.con_inspection.governing_body;
                    enrolment_no = certificate.con_inspection.enrolment_no;
                    branch_no = certificate.con_inspection.branch_no;

                    xpos = 408;
                }
                else
                {
                    xpos += 136;
                }


                // Each empty line below pulls the lines after it up by one, filling the vacated
                // last slot with a space. The space keeps DrawString from printing N/A there.
                // Checks run bottom-up so that two gaps both close. For example, address3 "", town
                // "Leeds", county "", postcode "LS1" becomes address3 Leeds, town LS1, county
                // blank, postcode blank. address1 is never shifted.
                if (String.IsNullOrEmpty(postcode))
                    postcode = " ";

                if (String.IsNullOrEmpty(county))
                {
                    county = postcode;
                    postcode = " ";
                }

                if (String.IsNullOrEmpty(town))
                {
                    town = county;
                    county = postcode;
                    postcode = " ";
                }


                if (String.IsNullOrEmpty(address3))
                {
                    address3 = town;
                    town = county;
                    county = postcode;
                    postcode = " ";
                }

                if (String.IsNullOrEmpty(address2))
                {
                    address2 = address3;
                    address3 = town;
                    town = county;
                    county = postcode;
                    postcode = " ";
                }

                // Name
                slo.X = x + 59 + xpos;
                // The name box is only 35 high with forced wrapping, so long names or single long
                // words wrap inside the column. The previous height is saved in a and put back
                // after the draw.
                slo.Y = y + 16;
                slo.Width = 66;
                var a = slo.Height;
                slo.Height = 35;
                slo.ForceLongWordsWrap = true;

                DrawString(name);
                slo.ForceLongWordsWrap = false;
                slo.Height = a;



                // Address rows share this X and width 120 and are spaced 10 units apart, from y +
                // 54 down to y + 104.
                slo.X = x + 11 + xpos;
                slo.Width = 120;

                // Address lines

                for (int j = 1; j != 7; ++j)
                {
                    // Each pass of the loop sets Y before drawing, so the six rows come out in
                    // fixed order no matter what text each holds.
                    if (j == 1)
                    {
                        slo.Y = y + 54;
                        DrawString(address1);
                    }
                    else if (j == 2)
                    {
                        slo.Y = y + 64;
                        DrawString(address2);
                    }
                    else if (j == 3)
                    {
                        slo.Y = y + 74;
                        DrawString(address3);
                    }
                    else if (j == 4)
                    {
                        slo.Y = y + 84;
                        DrawString(town);
                    }
                    else if (j == 5)
                    {
                        slo.Y = y + 94;
                        DrawString(county);
                    }
                    else if (j == 6)
                    {
                        slo.Y = y + 104;

                        DrawString(postcode);
                    }
                }

                // Contact No
                slo.X = x + 58 + xpos;
                // Contact, governing body and enrolment number sit in a 60-wide box at x + 58,
                // about 22 units apart. The branch number uses a narrower box further right. These
                // X, Y and Width values stay on slo after the method returns.
                slo.Y = y + 139;
                slo.Width = 60;
                DrawString(contact_no);

                // Governing Body
                slo.X = x + 58 + xpos;
                slo.Y = y + 162;
                slo.Width = 60;
                DrawString(governing_body);

                // Enrolment Num
                slo.X = x + 58 + xpos;
                slo.Y = y + 184;
                slo.Width = 60;
                DrawString(enrolment_no);

                slo.X = x + 70 + xpos;
                slo.Y = y + 207;
                slo.Width = 50;
                DrawString(branch_no);

            }
        }

        /// <summary>
        /// Draws text at the current slo, using whatever font sao already has. Text longer than
        /// maxLength is cut at the first space at or after index maxLength - 22. The part before
        /// the cut gets a padded "See Continuation" note and the rest goes to the continuation
        /// page. maxLength must be at least 22, or Substring throws.
        /// </summary>
        public void DrawString(String text, String title, int maxLength, double x, double y)
        {
            if (String.IsNullOrEmpty(text))
            {
                text = "N/A";
            }
            else
            {

                if (text.Length > maxLength)
                {
                    // Example: maxLength 100 and a space at index 81. Searching from index 78
                    // finds it at offset 3, so the cut falls at 81. If no space follows, IndexOf
                    // gives -1 and the cut lands at maxLength - 23.
                    var toCutText = text.Substring(maxLength - 22);

                    var firstSpace = toCutText.IndexOf(" ");
                    var posOfCuttingPoint = maxLength - 22 + firstSpace;
                    var visableText = text.Substring(0, posOfCuttingPoint);
                    toCutText = text.Substring(posOfCuttingPoint);
                    text = visableText + "                             See Continuation";
                    AddStringToConinuationPage(toCutText, title, x, y);
                }

            }

            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
        }

        /// <summary>
        /// Empty, null or "NA" prints as N/A. The font is set to helvetica and left that way, so
        /// every caller, including the coloured variants, ends with helvetica on sao.
        /// </summary>
        public void DrawString(String text)
        {
            if (String.IsNullOrEmpty(text) || text == "NA")
            {
                text = "N/A";
            }

            sao.Font = helvetica;
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
        }

        /// <summary>
        /// Like DrawString(text), but at size 7. The font's previous size is saved and restored so
        /// later draws with helvetica keep their usual size.
        /// </summary>
        public void DrawSmallString(String text)
        {
            if (String.IsNullOrEmpty(text) || text == "NA")
            {
                text = "N/A";
            }

            sao.Font = helvetica;
            var a = sao.Font.Size;
            sao.Font.Size = 7;
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
            sao.Font.Size = a;
        }


        /// <summary>
        /// Unlike the other helpers, empty or null text prints nothing rather than N/A, and the
        /// current font is kept. Only the exact string "NA" is rewritten.
        /// </summary>
        public void DrawCircuitString(String text)
        {
            if (text == "NA")
            {
                text = "N/A";
            }

            if (String.IsNullOrEmpty(text))
            {
                text = "";
            }

            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
        }

        /// <summary>
        /// Saves both font and brush, switches to small bold helvetica in red, and restores both
        /// after drawing.
        /// </summary>
        public void DrawRedBoldString(String text)
        {
            var db = sao.Font;
            var d3 = sao.Brush;

            if (String.IsNullOrEmpty(text) || text == "NA")
            {
                text = "N/A";
            }

            sao.Font = helveticaBoldSmall;
            sao.Brush = redBrush;
            document.Pages[PageNo].Graphics.DrawString(text, sao, slo);

            sao.Font = db;
            sao.Brush = d3;
        }

        /// <summary>
        /// Only the brush is restored here; the font stays helvetica because DrawString(text) sets
        /// it.
        /// </summary>
        public void DrawGreenString(String text)
        {
            var d3 = sao.Brush;
            sao.Brush = greenBrush;

            DrawString(text);
            sao.Brush = d3;

        }

        public void DrawRedString(String text)
        {
            var d3 = sao.Brush;
            sao.Brush = redBrush;
            DrawString(text);
            sao.Brush = d3;
        }



        /// <summary>
        /// Writes overflow text at the caller's x, y on the last page. Page count equal to
        /// totalPages means no continuation page exists yet, so one is added, sized from page 0 and
        /// titled. Later calls reuse the last page. The title is drawn 12 units above the text in
        /// bold.
        /// </summary>
        public void AddStringToConinuationPage(String text, String title, double x, double y)
        {
            var page = document.Pages.Count - 1;
            if (document.Pages.Count == totalPages)
            {
                var page2 = document.Pages.Add();
                var cPage1 = document.Pages[0];
                // A negative first-page width is only logged, and the new page keeps its default
                // width; its height is copied either way.
                if (cPage1.Width < 0)
                {
                    LogError("width issue line 6259");
                }
                else
                {
                    page2.Width = cPage1.Width;
                }
                page2.Height = cPage1.Height;

                page = document.Pages.Count - 1;

                document.Pages[page].Graphics.DrawString("Continuation Page", titleHelvetica, customBrush, 20, 70);
            }

            // The continuation box is 580 wide and 70 high, starting at the caller's coordinates.
            sloContinuationPage.X = x;
            sloContinuationPage.Y = y;
            sloContinuationPage.Width = 580;
            sloContinuationPage.Height = 70;

            document.Pages[page].Graphics.DrawString(text, sao, sloContinuationPage);
            document.Pages[page].Graphics.DrawString(title, helveticaBold, brush, x, y - 12);
        }

        /// <summary>
        /// Draws the "4" glyph of the cross font as a tick, green by default. The normal size moves
        /// slo to x + 2, y + 2 and leaves it there; the small size draws wherever slo already
        /// points. Font and brush are restored afterwards.
        /// </summary>
        public void DrawTick(double x, double y, double width, double height, bool green = true, bool smallTick = false)
        {
            var d3 = sao.Brush;
            var d4 = sao.Font;

            if (green)
                sao.Brush = greenBrush;

            if (smallTick)
            {
                sao.Font = smallCross;
            }
            else
            {
                slo.X = x + 2;
                slo.Y = y + 2;
                sao.Font = cross;
            }

            document.Pages[PageNo].Graphics.DrawString("4", sao, slo); // Draw a tick

            sao.Font = d4;
            sao.Brush = d3;
        }

        /// <summary>
        /// Stamps large grey text centred on each existing page and rotated 60. The save/restore
        /// pair keeps the 40% fill alpha from carrying into anything drawn later on that page.
        /// </summary>
        public void DrawWaterMark(String watermark)
        {
            for (int i = 0; i < document.Pages.Count(); i++)
            {
                var watermarkBrush = new PdfBrush(new PdfRgbColor(175, 175, 175));
                var watermarkFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 66);

                document.Pages[i].Graphics.SaveGraphicsState();

                var watermarkAppearanceOptions = new PdfStringAppearanceOptions();
                watermarkAppearanceOptions.Brush = watermarkBrush;
                watermarkAppearanceOptions.Font = watermarkFont;

                var watermarkLayoutOptions = new PdfStringLayoutOptions();
                watermarkLayoutOptions.X = document.Pages[i].Width / 2;
                watermarkLayoutOptions.Y = document.Pages[i].Height / 2;
                watermarkLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                watermarkLayoutOptions.Rotation = 60;

                var graphicsState = new PdfExtendedGraphicState();
                graphicsState.FillAlpha = 0.4d;

                document.Pages[i].Graphics.SetExtendedGraphicState(graphicsState);

                document.Pages[i].Graphics.DrawString(watermark, watermarkAppearanceOptions, watermarkLayoutOptions);
                document.Pages[i].Graphics.RestoreGraphicsState();
            }
        }


        /// <summary>
        /// Same scheme as DrawTick, but uses the "8" glyph and red as the default colour.
        /// </summary>
        public void DrawCross(double x, double y, double width, double height, bool red = true, bool smallCrossBool = false)
        {
            var d4 = sao.Font;
            var d3 = sao.Brush;


            if (red)
                sao.Brush = redBrush;

            if (smallCrossBool)
            {
                sao.Font = smallCross;
            }
            else
            {
                slo.X = x + 2d;
                slo.Y = y + 2d;
                sao.Font = cross;
            }

            document.Pages[PageNo].Graphics.DrawString("8", sao, slo); // Draw a cross

            sao.Font = d4;
            sao.Brush = d3;

        }

        /// <summary>
        /// Chooses an embedded logo from the inspection contractor's governing body only, using an
        /// exact string match. Unmatched or null names draw nothing. BSI and ELECSA logos are
        /// decoded as PNG and the others as JPEG.
        /// </summary>
        public void DrawGoverningBodyImages(double xValue, double yValue, certificate certificate)
        {

            if (certificate.con_inspection != null)
            {

                if (certificate.con_inspection.governing_body != null)
                {

                    byte[] bytes;

                    switch (certificate.con_inspection.governing_body)
                    {
                        case "NICEIC Approved Contractor":
                            bytes =
                                 Convert.FromBase64String(
                                    BelsaBex.Helpers.PDFTemplates.NICApproved);
                            break;
                        case "NICEIC Domestic Installer":
                            bytes =
                                Convert.FromBase64String(
                                   BelsaBex.Helpers.PDFTemplates.NICDomestic);
                            break;
                        case "NAPIT":
                            bytes =
                                Convert.FromBase64String(
                                   BelsaBex.Helpers.PDFTemplates.Napit);
                            break;
                        case "ECA":
                            bytes =
                                Convert.FromBase64String(
                                   BelsaBex.Helpers.PDFTemplates.ECA);
                            break;
                        case "ELECSA":
                            bytes =
                                Convert.FromBase64String(
                                   BelsaBex.Helpers.PDFTemplates.Elecsa);
                            break;
                        case "Stroma":
                            bytes =
                                Convert.FromBase64String(
                                   BelsaBex.Helpers.PDFTemplates.Stroma);
                            break;
                        case "BSI":
                            bytes =
                                Convert.FromBase64String(
                                   BelsaBex.Helpers.PDFTemplates.BSI);
                            break;
                        default:
                            bytes = null;
                            break;
                    }


                    if (bytes != null)
                    {

                        var ms = new MemoryStream(bytes);

                        PdfImage img;

                        if (certificate.con_inspection.governing_body == "BSI" || certificate.con_inspection.governing_body == "ELECSA")
                        {
                            img = new PdfPngImage(ms);


                        }

                        else
                        {
                            img = new PdfJpegImage(ms);

                        }

                        // Scales the logo to 20 units high, keeping its aspect ratio, and
                        // right-aligns it on xValue. For example, a 400 x 100 image gives factor 5
                        // and width 80, so it is drawn from xValue - 80.
                        double height = 20;
                        double width = 200;

                        var heightFactor = img.Height / height;
                        width = img.Width / heightFactor;

                        document.Pages[PageNo].Graphics.DrawImage(img, xValue - width, yValue, width, height);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the logo, titles, footer and page numbers to every page present at call time.
        /// Portrait pages (width 700 or less) get the logo and titles. Wider pages get only a
        /// footer placed for landscape size.
        /// </summary>
        public void PageHeaders(String headerTitle, String subHeading, String certificateReference, certificate cert, PdfBrush customBrush, bool paging = true)
        {


            if (cert.logo_bytes != null)
            {
                if (cert.logo_bytes.Length > 0)
                {
                    // Tries PNG first and falls back to JPEG, rewinding the stream before each
                    // attempt. Any failure while decoding or drawing the logo is caught, so the
                    // text headers are still drawn.
                    try
                    {
                        var ms3 = new MemoryStream(cert.logo_bytes);

                        PdfImage img;
                        try
                        {
                            ms3.Position = 0;
                            img = new PdfPngImage(ms3);
                        }
                        catch
                        {
                            ms3.Position = 0;
                            img = new PdfJpegImage(ms3);
                        }



                        // Right align
                        for (int i = 0; i < document.Pages.Count(); i++)
                        {
                            // The logo is fitted to 50 high, then capped at 180 wide. For example,
                            // 1000 x 200 gives width 250, which is then reset to factor 5.56,
                            // height 36 and width 180. Its right edge sits at x 572.
                            double height = 50;
                            double width = 200;

                            var heightFactor = img.Height / height;
                            width = img.Width / heightFactor;

                            if (width > 180)
                            {
                                heightFactor = img.Width / 180d;
                                height = img.Height / heightFactor;
                                width = 180;
                            }

                            if (document.Pages[i].Width <= 700)
                            {
                                var xpos = 380 - width + 192;
                                document.Pages[i].Graphics.DrawImage(img, xpos, 10, width, height);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        var msg = ex.Message;

                    }
                }
            }

            // The footer needs helvetica at size 6; the original size is put back once every page
            // is done.
            var currentSize = helvetica.Size;
            helvetica.Size = 6;
            for (int i = 0; i < document.Pages.Count(); i++)
            {
                if (document.Pages[i].Width <= 700)
                {
                    document.Pages[i].Graphics.DrawString(headerTitle, titleHelveticaBold, customBrush, 25, 22);
                    document.Pages[i].Graphics.DrawString(subHeading, helveticaBold, brush, 25, 37);
                    document.Pages[i].Graphics.DrawString(certificateReference, helveticaBold, brush, 25, 50);
                }

                // "Page i of N" reads the page count now, so pages added after this call are
                // neither numbered nor counted.
                var pageNo = i + 1;
                if (document.Pages[i].Width > 700)
                {
                    document.Pages[i].Graphics.DrawString("© Copyright 2022-" + DateTime.Now.Year.ToString() + " Contoso Limited | Report produced using the 'Contoso Reports' " + DeviceInfo.Platform + " App V:" + DeviceInfo.AppVersion + " | www.contoso.example", helvetica, brush, 23, 580);
                    if (paging)
                        document.Pages[i].Graphics.DrawString("Page " + pageNo.ToString() + " of " + document.Pages.Count().ToString(), helveticaBold, brush, 765, 580);
                }
                else
                {
                    document.Pages[i].Graphics.DrawString("© Copyright 2022-" + DateTime.Now.Year.ToString() + " Contoso Limited | Report produced using the 'Contoso Reports' " + DeviceInfo.Platform + " App V:" + DeviceInfo.AppVersion + " | www.contoso.example", helvetica, brush, 21, 827);

                    if (paging)
                        document.Pages[i].Graphics.DrawString("Page " + pageNo.ToString() + " of " + document.Pages.Count().ToString(), helveticaBold, brush, 530, 825);
                }



            }


            helvetica.Size = currentSize;
        }

        /// <summary>
        /// Maps a schedule result to a fresh stream over its embedded image. A null result or the
        /// enum's default value gives the NA image. Because that check runs first, a listed member
        /// equal to the default also shows as NA. A value matching no branch returns null, which
        /// callers must handle.
        /// </summary>
        public MemoryStream ScheduleResultSolver(schedule_item schedule)
        {
            if (schedule.result == null)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.NA));
            }
            else if (schedule.result.result == default(ScheduleResult))
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.NA));
            }
            else if (schedule.result.result == BelsaBex.Models.ScheduleResult.C1)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.C1));
            }
            else if (schedule.result.result == BelsaBex.Models.ScheduleResult.C2)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.C2));
            }
            else if (schedule.result.result == BelsaBex.Models.ScheduleResult.C3)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.C3));
            }
            else if (schedule.result.result == BelsaBex.Models.ScheduleResult.Fail)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.Fail));
            }
            else if (schedule.result.result == BelsaBex.Models.ScheduleResult.FI)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.FI));
            }
            else if (schedule.result.result == BelsaBex.Models.ScheduleResult.LIM)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.LIM));
            }
            else if (schedule.result.result == BelsaBex.Models.ScheduleResult.NA)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.NA));
            }
            else if (schedule.result.result == BelsaBex.Models.ScheduleResult.NV)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.NV));
            }
            else if (schedule.result.result == BelsaBex.Models.ScheduleResult.Pass)
            {
                return new MemoryStream(Convert.FromBase64String(PDFTemplates.Pass));
            }

            return null;
        }


        /// <summary>
        /// Measures the text against slo's width and current font. If the text fits in max_height,
        /// it is drawn as is and the method returns -1.
        /// </summary>
        public int DrawStringWithPossibleContinuation(String text, String fieldName, double max_height, bool save_later = false)
        {

            if (String.IsNullOrEmpty(text))
            {
                text = "N/A";
            }

            var height = Mivoza.Pdf.Graphics.Text.PdfTextEngine.GetStringHeight(text, sao.Font, slo.Width, slo.ForceLongWordsWrap);

            if (height > max_height)
            {
                // Overflowing text is drawn into a box 8 short of max_height, and the notice is
                // placed just below it. For example, with Y 100 and max_height 60 the box is 52
                // high and the notice sits at Y 153. slo keeps the changed Y and Height.
                slo.Height = max_height - 8;

                document.Pages[PageNo].Graphics.DrawString(text, sao, slo);

                slo.Y = slo.Y + max_height - 7;
                document.Pages[PageNo].Graphics.DrawString("-- See Continuation Page for Full Details --", sao, slo);

                // With save_later, the full text is stored under fieldName for a later pass and -1
                // is returned. Otherwise the text is written to a continuation page now and that
                // page's index is returned.
                if (save_later)
                {
                    StoredAdditionalText.Add(fieldName, text);
                }
                else
                {
                    return AddStringToConinuationPage(text, fieldName);
                }

            }
            else
            {
                document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
            }

            return -1;
        }

        /// <summary>
        /// Appends text to the continuation area. Zero-based index totalPages is the first page
        /// after the main pages. The result is the index of the page that was written to.
        /// </summary>
        public int AddStringToConinuationPage(String text, String fieldName = "")
        {
            var page = totalPages;

            // A first continuation page is created when none exists yet or when addtionalslo has
            // never been given a width. Its layout starts at (25, 70) with 25-unit side margins.
            // This branch does not change totalPages.
            if (document.Pages.Count == totalPages || addtionalslo.Width == 0)
            {
                var page2 = document.Pages.Add();
                var cPage1 = document.Pages[0];
                if (cPage1.Width < 0)
                {
                    LogError("width issue line 6598");
                }

                page2.Width = cPage1.Width;
                page2.Height = cPage1.Height;
                addtionalslo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                addtionalslo.VerticalAlign = PdfStringVerticalAlign.Top;
                addtionalslo.X = 25;
                addtionalslo.Y = 70;
                if (page2.Width - 50 < 0)
                {
                    LogError("width issue line 6616 addstringtocontinuationpage");
                }
                else
                {
                    addtionalslo.Width = page2.Width - 50;
                }
                addtionalslo.ForceLongWordsWrap = true;

            }

            // Height is measured at the full continuation width, so the 800 limit below decides
            // whether the text still fits under the current write position.
            double height = Mivoza.Pdf.Graphics.Text.PdfTextEngine.GetStringHeight(text, sao.Font, addtionalslo.Width);


            // If the text would pass y 800, a fresh page is added and totalPages is advanced to
            // its index. For example, with 3 main pages the first continuation is index 3, and an
            // overflow adds index 4, setting totalPages to 4. The check ignores the 30 units a
            // field heading adds.
            if (height + addtionalslo.Y > 800)
            {
                var page2 = document.Pages.Add();
                var cPage1 = document.Pages[0];
                if (cPage1.Width < 0)
                {
                    LogError("width issue line 6635 addstringtocontinuationpage");
                }
                else
                {
                    page2.Width = cPage1.Width;
                }
                page2.Height = cPage1.Height;
                addtionalslo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                addtionalslo.VerticalAlign = PdfStringVerticalAlign.Top;
                addtionalslo.X = 25;
                addtionalslo.Y = 70;
                if (page2.Width - 50 < 0)
                {
                    LogError("width issue line: 6649 addstringtocontinuationpage");
                }
                else
                {
                    addtionalslo.Width = page2.Width - 50;
                }
                addtionalslo.ForceLongWordsWrap = true;
                totalPages++;
                page = totalPages;
            }

            // A non-empty fieldName adds a bold heading, 10 units below the previous entry. Bold
            // is switched back off on the shared font afterwards, and the body starts 20 units
            // lower.
            if (!String.IsNullOrEmpty(fieldName))
            {
                addtionalslo.Y += 10;
                sao.Font.Bold = true;

                document.Pages[page].Graphics.DrawString(fieldName + " Continuation", sao, addtionalslo);

                sao.Font.Bold = false;
                addtionalslo.Y += 20;

            }

            document.Pages[page].Graphics.DrawString(text, sao, addtionalslo);

            // Moving Y down by the measured height stacks the next entry directly beneath this one
            // on the same page.
            addtionalslo.Y += height;

            return page;
        }

    }
}
