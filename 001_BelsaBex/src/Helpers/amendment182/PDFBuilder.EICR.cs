/*
 * Builds an electrical installation condition report as a PDF in memory from a certificate record.
 * It loads a colour-matched main template and appends the matching schedule template. It then
 * draws the board, observation, image and additional-supply pages, fills sections A to L on pages
 * 0 to 2, and fills the inspection schedule from page 3 onward. Nearly all text placement goes
 * through shared builder state: the slo layout box, the sao appearance, the document and the
 * PageNo index. Because DrawString takes no coordinates, each call depends on the X, Y, Width,
 * Height and alignment assigned just before it. After stored continuation text and the guidance
 * template are added, it applies headers, an optional watermark and per-page compression, then
 * returns the saved stream.
 */
using CommunityToolkit.Maui.Views;
using Maui.PDFView;
using BelsaBex.Models;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// The caller receives a new MemoryStream holding the saved PDF and owns it. customBrush
        /// colours the section titles and is passed to the page helpers, while plain text uses the
        /// brush set on sao. The method reassigns document, PageNo, totalPages and the slo and sao
        /// fields, so two builds on the same PDFBuilder instance must not overlap.
        /// </summary>
        public async Task<MemoryStream> CreateEICR(certificate certificate, PdfBrush customBrush)
        {
            // mainTemplate is assigned in every branch of the switch below, default included, so
            // it is always set before the document is built from it.
            Stream mainTemplate;
            string PDF_COLOR_TEMP = PDF_COLOR;
            // Matching is exact and case-sensitive: only "BLUE", "PURPLE" and "RED" pick their own
            // template. Any other value, including null or "blue", falls to the green one.
            switch (PDF_COLOR_TEMP)
            {
                case "BLUE":
                    mainTemplate = await TemplateManager.GetFile("EICR_Main_Blue.pdf");
                    break;
                case "PURPLE":
                    mainTemplate = await TemplateManager.GetFile("EICR_Main_Purple.pdf");
                    break;
                case "RED":
                    mainTemplate = await TemplateManager.GetFile("EICR_Main_Red.pdf");
                    break;
                default:
                    mainTemplate = await TemplateManager.GetFile("EICR_Main_Green.pdf");
                    break;
            }
            // The document is built from the template stream, which is disposed straight after.
            // Every later step draws onto this document instance.
            document = new PdfFixedDocument(mainTemplate);
            mainTemplate.Dispose();

            // These appearance settings are made before any helper draws, so plain text uses the
            // helvetica font and the builder's own brush rather than customBrush.
            sao.Brush = brush;
            sao.Font = helvetica;
            Stream scheduleTemplate;
            PDF_COLOR_TEMP = PDF_COLOR;
            // The same colour rule as the main template applies, so the schedule pages match the
            // main pages in colour.
            switch (PDF_COLOR_TEMP)
            {
                case "BLUE":
                    scheduleTemplate = await TemplateManager.GetFile("EICR_Schedule_Blue.pdf");
                    break;
                case "PURPLE":
                    scheduleTemplate = await TemplateManager.GetFile("EICR_Schedule_Purple.pdf");
                    break;
                case "RED":
                    scheduleTemplate = await TemplateManager.GetFile("EICR_Schedule_Red.pdf");
                    break;
                default:
                    scheduleTemplate = await TemplateManager.GetFile("EICR_Schedule_Green.pdf");
                    break;
            }
            // The schedule template's pages are appended after the main pages, and the stream is
            // disposed once appended. Later code treats indices 3, 4 and 5 as the schedule pages.
            document.AppendFile(scheduleTemplate);
            scheduleTemplate.Dispose();

            // Left and top alignment is the baseline for everything that follows. Places that
            // switch to centre alignment switch back to Left afterwards.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;

            // The board and observation pages are drawn before the fixed sections. PageNo and the
            // starting Y are preset for each helper, and the Y value is also passed in explicitly.
            PageNo = 5;
            slo.Y = 293;
            await DrawBoardsPage(slo.Y, certificate, customBrush);

            PageNo = 3;
            slo.Y = 427;
            // Observations and associated images both start from the same Y of 427 and the PageNo
            // of 3 set above.
            await DrawObservationPage(slo.Y, customBrush, certificate);
            await DrawAssociatedImagesPage(slo.Y, customBrush, certificate);

            // addcount gives each additional supply a 1-based position: the first supply in the
            // list is passed 1, the second 2, and so on.
            int addcount = 1;
            foreach (supply currSupply in certificate.additional_supplies)
            {
                await DrawAdditionalSupplyPage(currSupply, addcount);
                addcount++;
            }

            // The page count is taken only after the helpers above have run, so it includes any
            // pages they added. PageNo is then reset to the first page for Section A.
            totalPages = document.Pages.Count();
            PageNo = 0;

            //Section A
            document.Pages[PageNo].Graphics.DrawString("A. DETAILS OF THE CLIENT", titleHelveticaSmaller, customBrush, 35, 87);
            // These defaults are assigned even when there is no client, so the width later steps
            // inherit is known.
            slo.X = 35;
            slo.Y = 162;
            slo.Width = 245;
            // With no client record, Section A's name and address fields are left empty.
            if (certificate.client != null)
            {
                slo.X = 65;
                slo.Y = 130;
                slo.Width = 210;
                slo.Height = 10;
                DrawString(certificate.client.name);

                slo.X = 40;
                slo.Y = 161;
                DrawString(certificate.client.address1);

                // The three address lines are packed upward so no blank line appears between
                // filled ones. Example: address2 empty, address3 "X", town empty, county "C",
                // postcode "P". This gives add1 "X" once the leading ", " is stripped and add3 "C,
                // P". The empty town then pulls add3 up into add2, so the rows print "X", "C, P"
                // and a single space.
                string add1 = "";
                string add2 = "";
                string add3 = "";

                if (!string.IsNullOrEmpty(certificate.client.address2))
                {
                    add1 = certificate.client.address2;
                }
                if (!string.IsNullOrEmpty(certificate.client.address3))
                {
                    add1 = add1 + ", " + certificate.client.address3;
                    // When address2 is empty the concatenation starts with ", ", which
                    // Substring(2) removes, leaving only address3.
                    if (add1.StartsWith(", "))
                    {
                        add1 = add1.Substring(2);
                    }
                }
                // An empty county yields the postcode alone. A null postcode after a present
                // county leaves a trailing ", ".
                if (string.IsNullOrEmpty(certificate.client.county))
                {
                    add3 = certificate.client.postcode;
                }
                else
                {
                    add3 = certificate.client.county + ", " + certificate.client.postcode;
                }
                add2 = certificate.client.town;
                // A single space stands in for a row with nothing to print. Each check below moves
                // the lower rows up one slot. Example: with only a postcode "P", add2 becomes "P",
                // then add1 becomes "P", and the two rows below hold a space.
                if (string.IsNullOrEmpty(add3))
                {
                    add3 = " ";
                }
                if (string.IsNullOrEmpty(add2))
                {
                    add2 = add3;
                    add3 = " ";
                }
                if (string.IsNullOrEmpty(add1))
                {
                    add1 = add2;
                    add2 = add3;
                    add3 = " ";
                }
                slo.Y = 171;
                DrawString(add1);
                slo.Y = 181;
                DrawString(add2);
                slo.Y = 191;
                DrawString(add3);
            }

            //Section B
            document.Pages[PageNo].Graphics.DrawString("B. REASON FOR PRODUCING THIS REPORT", titleHelveticaSmaller, customBrush, 310, 87);
            // Width is not set here, so Section B inherits whatever Section A left: 210 when a
            // client exists, 245 when it does not.
            slo.X = 320;
            slo.Y = 138;
            slo.Height = 40;

            // Report reasons get a 40-high box at (320,138). The call is given a heading string
            // alongside the text and the box height.
            DrawStringWithPossibleContinuation(certificate.certificate_details.report_reasons, "B. PURPOSE OF THIS REPORT", slo.Height, false);

            slo.X = 510;
            slo.Y = 188;
            slo.Width = 45;
            slo.Height = 10;

            // The custom "dd/MM/yyyy" pattern gives day, month, year order, and .NET replaces each
            // "/" with the current culture's date separator.
            DrawString(certificate.certificate_details.inspection_date.ToString("dd/MM/yyyy"));

            //Section C
            document.Pages[PageNo].Graphics.DrawString("C. DETAILS OF THE INSTALLATION WHICH IS THE SUBJECT OF THIS REPORT", titleHelvetica, customBrush, 35, 234);
            // premises_description is drawn at (352,279). The occupier line below reuses this Y
            // and this 205 width, changing only X.
            slo.X = 352;
            slo.Y = 279;
            slo.Width = 205;
            DrawString(certificate.certificate_details.premises_description);

            slo.X = 80;
            // When the client is also the installation, the occupier and address fields read "As
            // Client" instead of repeating the details.
            if (certificate.ClientIsInstallationBool)
            {
                DrawString("As Client");
            }
            else if (certificate.installation != null)
            {
                DrawString(certificate.installation.occupiers);
            }
            else
            {
                DrawString("");
            }

            slo.X = 80;
            slo.Y = 298;
            if (certificate.ClientIsInstallationBool)
            {
                DrawString("As Client");
            }
            else if (certificate.installation != null)
            {
                // The installation address uses the same packing rule as the client address in
                // Section A, on rows 308, 318 and 328.
                slo.Width = 200;
                DrawString(certificate.installation.address1);
                slo.Y = 308;

                string add1 = "";
                string add2 = "";
                string add3 = "";

                if (!string.IsNullOrEmpty(certificate.installation.address2))
                {
                    add1 = certificate.installation.address2;
                }
                if (!string.IsNullOrEmpty(certificate.installation.address3))
                {
                    add1 = add1 + ", " + certificate.installation.address3;
                    if (add1.StartsWith(", "))
                    {
                        add1 = add1.Substring(2);
                    }
                }
                if (string.IsNullOrEmpty(certificate.installation.county))
                {
                    add3 = certificate.installation.postcode;
                }
                else
                {
                    add3 = certificate.installation.county + ", " + certificate.installation.postcode;
                }
                add2 = certificate.installation.town;
                if (string.IsNullOrEmpty(add3))
                {
                    add3 = " ";
                }
                if (string.IsNullOrEmpty(add2))
                {
                    add2 = add3;
                    add3 = " ";
                }
                if (string.IsNullOrEmpty(add1))
                {
                    add1 = add2;
                    add2 = add3;
                    add3 = " ";
                }
                DrawString(add1);
                slo.Y = 318;
                DrawString(add2);
                slo.Y = 328;
                DrawString(add3);
            }
            else
            {
                slo.X = 80;
                slo.Y = 298;
                DrawString("");
            }

            slo.X = 522;
            slo.Y = 300;
            slo.Width = 20;
            DrawString(certificate.certificate_details.estimated_age);

            // The taller 20-high box is used only for the alterations value. Height goes back to
            // 10 for the age box beside it.
            slo.Height = 20;

            slo.X = 425;
            slo.Y = 322.5;
            // "Not Apparent" is shortened to "NP" to fit the narrow box, and other values print as
            // they are.
            DrawString(certificate.certificate_details.alterations_made.Replace("Not Apparent", "NP"));

            slo.Height = 10;
            slo.X = 522;
            slo.Y = 322.5;
            // Only the exact value "Yes" prints the alterations age. Any other value, including
            // "yes", leaves the box blank.
            if (certificate.certificate_details.alterations_made == "Yes")
            {
                DrawString(certificate.certificate_details.alterations_age);
            }
            else
            {
                DrawString("");
            }

            slo.X = 151;
            slo.Y = 345;
            slo.Width = 125;
            DrawString(certificate.certificate_details.records_available);

            slo.X = 399;
            slo.Width = 160;
            // Unless the previous-date flag is exactly "Yes", the field reads UNKNOWN rather than
            // any stored date.
            if (certificate.certificate_details.previous_date_known == "Yes")
            {
                DrawString(certificate.certificate_details.previous_date);
            }
            else
            {
                DrawString("UNKNOWN");
            }

            slo.X = 97;
            slo.Y = 366;
            slo.Width = 180;
            DrawString(certificate.certificate_details.records_held_by);

            slo.X = 399;
            slo.Width = 160;
            DrawString(certificate.certificate_details.previous_report_no);

            //Section D
            document.Pages[PageNo].Graphics.DrawString("D. EXTENT AND LIMITATIONS", titleHelvetica, customBrush, 35, 412);

            slo.X = 35;
            slo.Y = 462;
            slo.Width = 252;
            slo.Height = 40;
            // Extent and agreed limitations sit side by side at the same Y, each in a 40-high box,
            // and both go through the continuation-capable call.
            DrawStringWithPossibleContinuation(certificate.certificate_details.report_extent, "D. EXTENT OF THE ELECTRICAL INSTALLATION COVERED BY THIS REPORT", slo.Height, false);

            slo.X = 308;
            slo.Y = 462;
            slo.Height = 40;
            DrawStringWithPossibleContinuation(certificate.certificate_details.agreed_limitations, "D. AGREED LIMITATIONS", slo.Height, false);

            slo.X = 35;
            slo.Y = 528;
            slo.Width = 250;
            slo.Height = 41;
            // The operational-limitations call returns an int, which is kept for the small box
            // drawn next.
            int olp = DrawStringWithPossibleContinuation(certificate.certificate_details.operation_limits, "D. OPERATIONAL LIMITATIONS", slo.Height, false);

            slo.X = 230;
            slo.Y = 515;
            slo.Width = 20;
            slo.Height = 10;
            // A zero or negative return draws nothing. A positive value is shown one higher, so a
            // return of 2 prints "3" in the 20-wide box at (230,515).
            if (olp > 0)
            {
                olp = olp + 1;
                DrawString(olp.ToString());
            }

            slo.X = 308;
            slo.Y = 530;
            slo.Height = 10;
            slo.Width = 250;
            DrawString(certificate.certificate_details.agreed_with);

            slo.X = 480;
            slo.Y = 580;
            slo.Width = 73;
            // Centre alignment applies only to the amended-to month and year, which are joined by
            // one space, and is reset to Left straight after.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
            DrawString(certificate.amended_to_month + " " + certificate.amended_to_year);
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

            //Section E
            document.Pages[PageNo].Graphics.DrawString("E. SUMMARY OF THE CONDITION OF THE INSTALLATION", titleHelvetica, customBrush, 35, 645);

            // General condition spans nearly the full page width (523) in a 40-high box, and the
            // overall condition follows at (170,751).
            slo.X = 35;
            slo.Y = 698;
            slo.Width = 523;
            slo.Height = 40;
            DrawStringWithPossibleContinuation(certificate.certificate_details.general_condition, "E. GENERAL CONDITIONS OF THE INSTALLATION", slo.Height, false);

            slo.X = 170;
            slo.Y = 751;
            slo.Width = 108;
            slo.Height = 10;
            DrawString(certificate.certificate_details.overall_condition);

            //Section F
            PageNo = 1;
            // Sections F to J are on the second page. PageNo changes before this title because the
            // title and the image calls below draw on document.Pages[PageNo].
            document.Pages[PageNo].Graphics.DrawString("F. NEXT INSPECTION", titleHelvetica, customBrush, 35, 87);

            slo.X = 450;
            slo.Y = 140;
            slo.Width = 110;
            slo.Height = 10;
            // The font size is raised by 2 only for the next-inspection date and restored from
            // tmpSize afterwards. Without the restore, every later string would draw two points
            // larger.
            double tmpSize = sao.Font.Size;
            sao.Font.Size += 2;
            slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
            // DateTime.MinValue marks an unset date, which leaves the box empty.
            if (certificate.certificate_details.NextDate != DateTime.MinValue)
            {
                DrawString(certificate.certificate_details.NextDate.ToString("dd/MM/yyyy"));
            }
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            sao.Font.Size = tmpSize;

            //Section G
            document.Pages[PageNo].Graphics.DrawString("G. DECLARATION", titleHelvetica, customBrush, 35, 177);

            // Contractor details print on up to four rows, spaced 10 points apart, starting at Y
            // 251.
            if (certificate.con_inspection != null)
            {
                slo.X = 83;
                slo.Y = 251;
                slo.Width = 245;
                DrawString(certificate.con_inspection.name);

                slo.Y = 261;
                DrawString(certificate.con_inspection.address1);

                slo.Y = 271;
                // The middle address line is built like the client's, but it is printed, and Y
                // advanced, only when it is non-empty. So when address2 and address3 are both
                // empty, the town line moves up to 271.
                string tmp = "";
                if (!string.IsNullOrEmpty(certificate.con_inspection.address2))
                {
                    tmp = certificate.con_inspection.address2;
                }
                if (!string.IsNullOrEmpty(certificate.con_inspection.address3))
                {
                    tmp = tmp + ", " + certificate.con_inspection.address3;
                    if (tmp.StartsWith(", "))
                    {
                        tmp = tmp.Substring(2);
                    }
                }

                if (!string.IsNullOrEmpty(tmp))
                {
                    DrawString(tmp);
                    slo.Y = slo.Y + 10;
                }

                // Town, county and postcode share one line. With county empty, town "T" and
                // postcode "P" give "T, P".
                string add1 = certificate.con_inspection.town;
                if (!string.IsNullOrEmpty(certificate.con_inspection.county))
                {
                    add1 = add1 + ", " + certificate.con_inspection.county;
                }
                add1 = add1 + ", " + certificate.con_inspection.postcode;
                DrawString(add1);
            }
            else
            {
                slo.X = 82;
                slo.Y = 251;
                DrawString("");
            }

            // Governing body, branch number and enrolment number each repeat the null check on
            // con_inspection, drawing an empty string when it is missing.
            slo.X = 341;
            slo.Y = 255;
            slo.Width = 75;
            if (certificate.con_inspection != null)
            {
                DrawString(certificate.con_inspection.governing_body);
            }
            else
            {
                DrawString("");
            }

            slo.X = 485;
            if (certificate.con_inspection != null)
            {
                DrawString(certificate.con_inspection.branch_no);
            }
            else
            {
                DrawString("");
            }

            slo.X = 341;
            slo.Y = 276;
            slo.Width = 220;
            if (certificate.con_inspection != null)
            {
                DrawString(certificate.con_inspection.enrolment_no);
            }
            else
            {
                DrawString("");
            }

            slo.X = 60;
            slo.Y = 311;
            slo.Width = 96;
            if (certificate.eng_inspection1 != null)
            {
                // Names over 20 characters get a 20-high box starting 4 points higher, which gives
                // room for a second line around the same row. Height and Y are reset afterwards.
                if (certificate.eng_inspection1.name.Length > 20)
                {
                    slo.Height = 20;
                    slo.Y = 307;
                }
                DrawString(certificate.eng_inspection1.name);
            }
            else
            {
                DrawString("");
            }

            slo.Height = 10;
            slo.Y = 311;
            slo.X = 208;
            slo.Width = 85;
            if (certificate.eng_inspection1 != null)
            {
                // The ?. operator makes a null position compare as false, so it keeps the
                // single-line box instead of failing.
                if (certificate.eng_inspection1.position?.Length > 20)
                {
                    slo.Height = 20;
                    slo.Y = 307;
                }
                DrawString(certificate.eng_inspection1.position);
            }
            else
            {
                DrawString("");
            }

            slo.Y = 311;
            slo.Height = 10;
            slo.X = 334;
            slo.Width = 40;
            // The date comes from inspection1_date on the certificate, not from the engineer
            // record, so it prints even when eng_inspection1 is null.
            DrawString(certificate.inspection1_date.ToString("dd/MM/yyyy"));

            slo.Y = 310;
            slo.X = 440;
            if (certificate.eng_inspection1 != null)
            {
                // A non-empty signature_url decides whether signature_bytes is decoded. Without
                // it, "N/A" is printed at (440,310).
                if (!string.IsNullOrEmpty(certificate.eng_inspection1.signature_url))
                {
                    MemoryStream imgStream = new MemoryStream(certificate.eng_inspection1.signature_bytes);
                    try
                    {
                        // Decoding tries PNG first, and any exception from that attempt falls
                        // through to JPEG. The stream is rewound to 0 first because the PNG
                        // attempt may have read from it. Either image is stretched into a fixed
                        // 121 by 25 box.
                        PdfPngImage image = new PdfPngImage(imgStream);
                        document.Pages[PageNo].Graphics.DrawImage(image, 438, 307, 121, 25);
                    }
                    catch
                    {
                        imgStream.Position = 0;
                        PdfJpegImage image = new PdfJpegImage(imgStream);
                        document.Pages[PageNo].Graphics.DrawImage(image, 438, 307, 121, 25);
                    }
                    imgStream.Dispose();
                }
                else
                {
                    DrawString("N/A");
                }
            }
            else
            {
                DrawString("N/A");
            }



            // The second inspector block has the same layout as the first, 45 points lower: text
            // at Y 356, the tall box at 352 and the signature at 351.
            slo.X = 60;
            slo.Y = 356;
            slo.Width = 95;
            if (certificate.eng_inspection2 != null)
            {
                if (certificate.eng_inspection2.name.Length > 20)
                {
                    slo.Height = 20;
                    slo.Y = 352;
                }
                DrawString(certificate.eng_inspection2.name);
            }
            else
            {
                DrawString("");
            }

            slo.Height = 10;
            slo.Y = 356;
            slo.X = 208;
            slo.Width = 85;
            if (certificate.eng_inspection2 != null)
            {
                if (certificate.eng_inspection2.position?.Length > 20)
                {
                    slo.Height = 20;
                    slo.Y = 352;
                }
                DrawString(certificate.eng_inspection2.position);
            }
            else
            {
                DrawString("");
            }

            slo.Y = 356;
            slo.Height = 10;
            slo.X = 334;
            slo.Width = 40;
            DrawString(certificate.inspection2_date.ToString("dd/MM/yyyy"));

            slo.Y = 354;
            slo.X = 440;
            if (certificate.eng_inspection2 != null)
            {
                if (!string.IsNullOrEmpty(certificate.eng_inspection2.signature_url))
                {
                    MemoryStream imgStream = new MemoryStream(certificate.eng_inspection2.signature_bytes);
                    try
                    {
                        PdfPngImage image = new PdfPngImage(imgStream);
                        document.Pages[PageNo].Graphics.DrawImage(image, 438, 351, 121, 25);
                    }
                    catch
                    {
                        imgStream.Position = 0;
                        PdfJpegImage image = new PdfJpegImage(imgStream);
                        document.Pages[PageNo].Graphics.DrawImage(image, 438, 351, 121, 25);
                    }
                    imgStream.Dispose();
                }
                else
                {
                    DrawString("N/A");
                }
            }
            else
            {
                DrawString("N/A");
            }

            //Section H
            document.Pages[PageNo].Graphics.DrawString("H. ATTACHMENTS", titleHelvetica, customBrush, 35, 411);

            slo.X = 385;
            slo.Y = 454;
            slo.Width = 51;
            // The board count is drawn into two fields, at X 385 and X 170 on the same row.
            int btn = certificate.boards.Count();
            DrawString(btn.ToString());

            slo.X = 170;
            slo.Y = 454;
            btn = certificate.boards.Count();
            DrawString(btn.ToString());

            //Section I
            document.Pages[PageNo].Graphics.DrawString("I. SUPPLY CHARACTERISTICS AND EARTHING ARRANGEMENTS", titleHelvetica, customBrush, 35, 496);

            // Earthing system type and the other-conductor text both sit in the 65-wide first
            // column, and the latter gets a 20-high box.
            slo.X = 36;
            slo.Y = 555;
            slo.Width = 65;
            DrawString(certificate.main_supply.system_type);
            slo.Y = 618;
            slo.Height = 20;
            DrawString(certificate.main_supply.other_conductor);

            slo.X = 196;
            slo.Y = 547;
            slo.Width = 40;
            DrawString(certificate.main_supply.nom_voltage_u);
            slo.Y = 568;
            DrawString(certificate.main_supply.nom_frequency);
            slo.Y = 590;
            DrawString(certificate.main_supply.earth_fault);
            slo.Y = 615;
            // Polarity maps "Yes" to a tick, "No" to a cross, "LIM" to the literal text and
            // anything else to an empty string. Tick and cross sit 5 points above the text Y and
            // are sized to the current box.
            if (certificate.main_supply.polarity == "Yes")
            {
                DrawTick(slo.X, slo.Y - 5, slo.Width, slo.Height, true);
            }
            else if (certificate.main_supply.polarity == "No")
            {
                DrawCross(slo.X, slo.Y - 5, slo.Width, slo.Height, true);
            }
            else if (certificate.main_supply.polarity == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.X = 331;
            slo.Y = 538;
            DrawString(certificate.main_supply.nom_voltage_uo);
            slo.Y = 559;
            DrawString(certificate.main_supply.prospective_fault);
            slo.Y = 581;
            DrawString(certificate.main_supply.number_of_sources);
            slo.Y = 604;
            slo.Height = 20;
            // Phase rotation uses the same mapping, but with a fixed 15 by 15 mark placed 4 points
            // above Y.
            if (certificate.main_supply.phase_rotation == "Yes")
            {
                DrawTick(slo.X, slo.Y - 4, 15, 15, true);
            }
            else if (certificate.main_supply.phase_rotation == "No")
            {
                DrawCross(slo.X, slo.Y - 4, 15, 15, true);
            }
            else if (certificate.main_supply.phase_rotation == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.Y = 626;
            slo.X = 356;
            // Other supply uses the same mapping at X 356, with the mark 3 points above Y 626.
            if (certificate.main_supply.other_supply == "Yes")
            {
                DrawTick(slo.X, slo.Y - 3, 15, 15, true);
            }
            else if (certificate.main_supply.other_supply == "No")
            {
                DrawCross(slo.X, slo.Y - 3, 15, 15, true);
            }
            else if (certificate.main_supply.other_supply == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.Height = 10;
            slo.X = 466;
            slo.Y = 547;
            slo.Width = 90;
            DrawString(certificate.main_supply.protective_device);
            slo.Y = 568;
            DrawString(certificate.main_supply.protective_type);
            slo.Y = 590;
            DrawString(certificate.main_supply.protective_rating);
            slo.Y = 612;
            DrawString(certificate.main_supply.short_circuit);

            //Section J
            document.Pages[PageNo].Graphics.DrawString("J. PARTICULARS OF INSTALLATION REFERRED TO IN THE CERTIFICATE", titleHelvetica, customBrush, 35, 664);

            slo.X = 36;
            slo.Width = 70;
            slo.Height = 20;
            // The earthing arrangement is compared as exact text, and both the straight and curly
            // apostrophe spellings of the distributor option are accepted. The tick lands at Y 735
            // for the distributor and at Y 780 for an installation electrode. Any other value
            // ticks neither.
            if (certificate.main_supply.distributors_facility == "Installation earth electrode")
            {
                slo.Y = 739;
                slo.X = 39;
                DrawString("");
                slo.Y = 783;
                DrawTick(38, 780, 15, 15, true);
            }
            else if (certificate.main_supply.distributors_facility == "Distributor's Facility" || certificate.main_supply.distributors_facility == "Distributor’s Facility")
            {
                slo.Y = 738;
                DrawTick(38, 735, 15, 15, true);
                slo.Y = 783;
                slo.X = 39;
                DrawString("");
            }
            else
            {
                slo.Y = 738;
                DrawString("");
                slo.Y = 783;
                DrawString("");
            }

            slo.Height = 10;
            slo.X = 237;
            slo.Y = 705;
            slo.Width = 65;
            DrawString(certificate.main_supply.maximum_demand);

            slo.X = 298;
            // An empty unit is replaced with a single space before drawing.
            if (string.IsNullOrEmpty(certificate.main_supply.maximum_demand_unit))
            {
                DrawString(" ");
            }
            else
            {
                DrawString(certificate.main_supply.maximum_demand_unit);
            }

            slo.X = 440;
            slo.Width = 120;
            DrawString(certificate.main_supply.protective_measures);

            slo.X = 224;
            slo.Y = 763;
            slo.Width = 133;
            DrawString(certificate.main_supply.electrode_type);

            // Locations of 30 or more characters get a 30-high box 4 points higher to hold extra
            // lines. The saved height is put back afterwards, and Y is reset by the next field.
            double tmpy1 = slo.Height;
            slo.X = 403;
            if (certificate.main_supply.electrode_location.Length >= 30)
            {
                slo.Y = slo.Y - 4;
                slo.Height = 30;
            }
            DrawString(certificate.main_supply.electrode_location);
            slo.Height = tmpy1;

            slo.X = 231;
            slo.Y = 787;
            slo.Width = 160;
            DrawString(certificate.main_supply.electrode_measurement);

            slo.X = 504;
            slo.Width = 40;
            DrawString(certificate.main_supply.electrode_resistance);

            //Section K
            PageNo = 2;
            // Sections K and L are on the third page, index 2.
            document.Pages[PageNo].Graphics.DrawString("K. MAIN PROTECTIVE EARTHING AND BONDING CONDUCTORS", titleHelvetica, customBrush, 35, 86);

            slo.X = 200;
            slo.Y = 130;
            slo.Width = 60;
            DrawString(certificate.main_supply.earthing_material);
            slo.X = 306;
            DrawString(certificate.main_supply.earthing_csa);

            slo.Height = 20;
            // Earthing-conductor verification uses ticks and crosses at fixed coordinates. "LIM"
            // is drawn directly in the bold font with the default brush at (479,130), bypassing
            // slo.
            if (certificate.main_supply.earthing_connection_verified == "Yes")
            {
                DrawTick(480, 126, 15, 15, true);
            }
            else if (certificate.main_supply.earthing_connection_verified == "No")
            {
                DrawCross(480, 125, 15, 15, true);
            }
            else if (certificate.main_supply.earthing_connection_verified == "LIM")
            {
                document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, 479, 130);
            }
            else
            {
                slo.X = 480;
                slo.Y = 130;
                DrawString("");
            }

            slo.Height = 10;
            slo.X = 503;
            slo.Y = 130;
            slo.Width = 30;
            DrawString(certificate.main_supply.earthing_resistance);

            slo.X = 200;
            slo.Y = 152;
            slo.Width = 60;
            DrawString(certificate.main_supply.bonding_material);
            slo.X = 306;
            DrawString(certificate.main_supply.bonding_csa);

            slo.Height = 20;
            if (certificate.main_supply.bonding_connection_verified == "Yes")
            {
                DrawTick(480, 148, 15, 15, true);
            }
            else if (certificate.main_supply.bonding_connection_verified == "No")
            {
                DrawCross(480, 148, 15, 15, true);
            }
            else if (certificate.main_supply.bonding_connection_verified == "LIM")
            {
                document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, 479, 153);
            }
            else
            {
                slo.X = 480;
                slo.Y = 153;
                DrawString("");
            }

            // Bonding to services is laid out as a grid. Water, gas and steel share one row and
            // lightning and oil the next, with columns at X 101, 248 and 397. Each service has a
            // status mark and, 25 points to its right, a 17-wide resistance value.
            slo.Height = 10;
            slo.Width = 38;
            slo.X = 101;
            slo.Y = 210;
            slo.Height = 20;

            // Only "LIM" and the fallback use slo's position. Tick and cross take explicit
            // coordinates just right of and above it.
            if (certificate.main_supply.water == "Yes")
            {
                DrawTick(102, 207, 15, 15, true);
            }
            else if (certificate.main_supply.water == "No")
            {
                DrawCross(102, 207, 15, 15, true);
            }
            else if (certificate.main_supply.water == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }
            slo.X = 126;
            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 211;
            DrawString(certificate.main_supply.water_resistance);

            slo.Height = 20;
            slo.X = 248;
            slo.Width = 38;

            if (certificate.main_supply.gas == "Yes")
            {
                DrawTick(249, 207, 15, 15, true);
            }
            else if (certificate.main_supply.gas == "No")
            {
                DrawCross(249, 207, 15, 15, true);
            }
            else if (certificate.main_supply.gas == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }
            slo.X = 273;
            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 211;
            DrawString(certificate.main_supply.gas_resistance);

            slo.Height = 20;
            slo.X = 397;
            slo.Width = 38;
            if (certificate.main_supply.steel == "Yes")
            {
                DrawTick(398, 207, 15, 15, true);
            }
            else if (certificate.main_supply.steel == "No")
            {
                DrawCross(398, 207, 15, 15, true);
            }
            else if (certificate.main_supply.steel == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }
            slo.X = 422;
            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 211;
            DrawString(certificate.main_supply.steel_resistance);

            slo.Height = 20;
            slo.X = 101;
            slo.Y = 233;
            slo.Width = 40;
            if (certificate.main_supply.lightning == "Yes")
            {
                DrawTick(102, 228, 15, 15, true);
            }
            else if (certificate.main_supply.lightning == "No")
            {
                DrawCross(102, 228, 15, 15, true);
            }
            else if (certificate.main_supply.lightning == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }
            slo.X = 126;
            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 233;
            DrawString(certificate.main_supply.lightning_resistance);

            slo.Height = 20;
            slo.X = 248;
            slo.Width = 38;
            if (certificate.main_supply.oil == "Yes")
            {
                DrawTick(249, 228, 15, 15, true);
            }
            else if (certificate.main_supply.oil == "No")
            {
                DrawCross(249, 228, 15, 15, true);
            }
            else if (certificate.main_supply.oil == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }
            slo.X = 273;
            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 233;
            DrawString(certificate.main_supply.oil_resistance);

            // "Other" has a free-text description instead of a status mark, with its resistance at
            // X 500.
            slo.X = 397;
            slo.Width = 90;
            slo.Y = 233;
            DrawString(certificate.main_supply.other_specify);

            slo.X = 500;
            slo.Width = 20;
            slo.Y = 233;
            DrawString(certificate.main_supply.other_resistance);

            //Section L
            document.Pages[PageNo].Graphics.DrawString("L. MAIN SWITCH/SWITCH-FUSE/CIRCUIT-BREAKER/RCD", titleHelvetica, customBrush, 35, 275);

            // Main switch fields form four columns at X 103, 249, 384 and 509, on rows from 316 to
            // 389.
            slo.X = 103;
            slo.Y = 320;
            slo.Width = 190;
            DrawString(certificate.main_supply.switch_location);

            slo.X = 384;
            slo.Y = 316;
            slo.Width = 40;
            DrawString(certificate.main_supply.device_rating);

            slo.X = 509;
            slo.Y = 325;
            slo.Width = 20;
            DrawString(certificate.main_supply.rcd_current);

            slo.X = 103;
            slo.Y = 341;
            slo.Width = 80;
            DrawString(certificate.main_supply.switch_device);

            slo.X = 249;
            slo.Width = 42;
            DrawString(certificate.main_supply.no_poles);

            slo.X = 509;
            slo.Y = 346;
            DrawString(certificate.main_supply.rcd_delay);

            slo.X = 103;
            slo.Y = 361;
            slo.Width = 47;
            DrawString(certificate.main_supply.supply_material);

            slo.X = 249;
            DrawString(certificate.main_supply.voltage_rating);

            slo.X = 509;
            slo.Y = 388;
            DrawString(certificate.main_supply.rcd_type);

            slo.X = 384;
            slo.Y = 388;
            // A test button of "Yes" or "No" draws a 15 by 15 mark at X 395, with height set to 15
            // and then restored to 10. Any other value, including "LIM" or empty, prints as text
            // at (384,389).
            if (certificate.main_supply.test_button == "Yes")
            {
                slo.Height = 15;
                DrawTick(395, slo.Y - 2, 15, 15, true);
                slo.Height = 10;
            }
            else if (certificate.main_supply.test_button == "No")
            {
                slo.Height = 15;
                DrawCross(395, slo.Y - 2, 15, 15, true);
                slo.Height = 10;
            }
            else
            {
                slo.Y = 389;
                slo.X = 384;
                DrawString(certificate.main_supply.test_button);
            }
            // These fields are not drawn in row order. Each sets its own X and Y, so their order
            // matters only for the width and height left behind for the next call.
            slo.X = 103;
            slo.Y = 380;
            DrawString(certificate.main_supply.supply_csa);

            slo.X = 384;
            slo.Y = 368;
            slo.Width = 42;
            DrawString(certificate.main_supply.current_rating_2);

            slo.X = 384;
            slo.Y = 335;
            slo.Width = 42;
            DrawString(certificate.main_supply.current_rating);

            slo.X = 509;
            slo.Y = 368;
            DrawString(certificate.main_supply.rcd_operating_time);

            slo.X = 249;
            slo.Y = 382;
            slo.Width = 40;
            DrawString(certificate.main_supply.capacity);

            //Section N
            PageNo = 3;
            // Schedule rows start from Y 170.3, and the loop adds 14.2 before each item, so the
            // first row is drawn at 184.5.
            slo.Y = 170.3;
            slo.Width = 110;
            slo.Width = 110;
            // The schedule title is stamped directly on pages 3, 4 and 5, regardless of PageNo.
            document.Pages[3].Graphics.DrawString("N. CONDITION REPORT INSPECTION SCHEDULE", titleHelveticaSmaller, customBrush, 35, 87);
            document.Pages[4].Graphics.DrawString("N. CONDITION REPORT INSPECTION SCHEDULE", titleHelveticaSmaller, customBrush, 35, 87);
            document.Pages[5].Graphics.DrawString("N. CONDITION REPORT INSPECTION SCHEDULE", titleHelveticaSmaller, customBrush, 35, 87);

            // Every item, header or not, advances Y by 14.2 before any check, so headers and
            // passed-over items still take up a row. Results are centred on the column at X 419.
            foreach (schedule_item scheduleItem in certificate.schedules)
            {
                slo.X = 419;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                slo.Y = slo.Y + 14.2;
                if (!scheduleItem.IsHeader)
                {
                    // Bullets "1" and "2" of item 1.0 take a row and a half (14.2 plus 7.1) but
                    // draw nothing.
                    if (scheduleItem.item_section == 1 && scheduleItem.item_no == 0)
                    {
                        if (scheduleItem.bullet_no == "1" || scheduleItem.bullet_no == "2")
                        {
                            slo.Y = slo.Y + 7.1;
                            continue;
                        }
                    }
                    // Items 5.12 and 5.17 without a bullet, and any section above 6, keep their
                    // row but are not drawn. Sections 7 and 8 are read separately after the loop.
                    if (scheduleItem.item_section == 5 && scheduleItem.item_no == 12 && string.IsNullOrEmpty(scheduleItem.bullet_no))
                    {
                        continue;
                    }
                    if (scheduleItem.item_section == 5 && scheduleItem.item_no == 17 && string.IsNullOrEmpty(scheduleItem.bullet_no))
                    {
                        continue;
                    }
                    if (scheduleItem.item_section > 6)
                    {
                        continue;
                    }
                    // Item 1.6 bullet 3 prints its comment instead of a result, 39 points left of
                    // the result column. "NA" becomes "N/A" and a blank comment is allowed.
                    if (scheduleItem.item_section == 1 && scheduleItem.item_no == 6 && scheduleItem.bullet_no == "3")
                    {
                        slo.X = 380;
                        DrawStringAllowBlank(scheduleItem.result.comment == "NA" ? "N/A" : scheduleItem.result.comment);
                        continue;
                    }
                    // Some items need extra space, added before drawing and again after. Example:
                    // 4.15 adds 4.5 before and 9 after, so with the 14.2 step it occupies 27.7
                    // points. Item 4.13 occupies 14.2 + 3.5 + 3 = 20.7. Items 4.20 and 5.11 pad
                    // equally on both sides, and 4.16 pads only after.
                    if (scheduleItem.item_section == 4 && scheduleItem.item_no == 13)
                    {
                        slo.Y += 3.5;
                    }
                    else if(scheduleItem.item_section == 4 && scheduleItem.item_no == 15)
                    {
                        slo.Y += 4.5;
                    }
                    else if(scheduleItem.item_section == 4 && scheduleItem.item_no == 20)
                    {
                        slo.Y += 5;
                    }
                    else if (scheduleItem.item_section == 5 && scheduleItem.item_no == 11)
                    {
                        slo.Y += 4;
                    }

                    // DrawScheduleResult is given X and Y explicitly, while DrawScheduleItemNotes
                    // receives only the item.
                    DrawScheduleResult(slo.X, slo.Y, scheduleItem);

                    DrawScheduleItemNotes(scheduleItem);
                    if (scheduleItem.item_section == 4 && scheduleItem.item_no == 13)
                    {
                        slo.Y = slo.Y + 3;
                    }
                    else if (scheduleItem.item_section == 4 && scheduleItem.item_no == 15)
                    {
                        slo.Y += 9;
                    }
                    else if (scheduleItem.item_section == 4 && scheduleItem.item_no == 16)
                    {
                        slo.Y = slo.Y + 3;
                    }
                    else if (scheduleItem.item_section == 4 && scheduleItem.item_no == 20)
                    {
                        slo.Y = slo.Y + 5;
                    }
                    else if (scheduleItem.item_section == 5 && scheduleItem.item_no == 11)
                    {
                        slo.Y = slo.Y + 4;
                    }

                    // Item 4.17 ends the first schedule page and 5.21 ends the second. Each moves
                    // PageNo forward and resets Y to 170.3, so the next item starts at 184.5 on
                    // the new page.
                    if ((scheduleItem.item_section == 4 && scheduleItem.item_no == 17) || (scheduleItem.item_section == 5 && scheduleItem.item_no == 21))
                    {
                        PageNo++;
                        slo.Y = 170.3;
                    }
                }
            }
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

            // The item 2 comments of sections 7 and 8 go into 350 by 140 boxes at Y 350 and 600.
            // FirstOrDefault uses only the first match, and a missing item leaves its box empty.
            schedule_item conSum = certificate.schedules.FirstOrDefault(x => x.item_section == 7 && x.item_no == 2);
            if (conSum != null)
            {
                slo.Y = 350;
                slo.X = 60;
                slo.Width = 350;
                slo.Height = 140;
                DrawString(conSum.result.comment);
            }

            schedule_item insComm = certificate.schedules.FirstOrDefault(x => x.item_section == 8 && x.item_no == 2);
            if (insComm != null)
            {
                slo.Y = 600;
                slo.X = 60;
                slo.Width = 350;
                slo.Height = 140;
                DrawString(insComm.result.comment);
            }
            // The schedule engineer uses the same long-name rule as the inspectors: a name over 20
            // characters gets a 20-high box 4 points higher.
            slo.X = 66;
            slo.Y = 792;
            slo.Width = 90;
            slo.Height = 10;
            if (certificate.certificate_details.schedule_eng != null)
            {
                if (certificate.certificate_details.schedule_eng.name.Length > 20)
                {
                    slo.Height = 20;
                    slo.Y = 788;
                }
                DrawString(certificate.certificate_details.schedule_eng.name);
            }
            else
            {
                DrawString("N/A");
            }

            slo.Y = 792;
            slo.Height = 10;
            slo.X = 213;
            slo.Width = 46;
            // schedule_date prints whether or not a schedule engineer is set.
            DrawString(certificate.certificate_details.schedule_date.ToString("dd/MM/yyyy"));

            slo.X = 440;
            if (certificate.certificate_details.schedule_eng != null)
            {
                // As for the inspectors, PNG is tried before JPEG. A PNG fills a 225 by 35 box on
                // the current PageNo, which after the loop is the last schedule page it reached.
                if (!string.IsNullOrEmpty(certificate.certificate_details.schedule_eng.signature_url))
                {
                    MemoryStream imgStream = new MemoryStream(certificate.certificate_details.schedule_eng.signature_bytes);
                    try
                    {
                        PdfPngImage image = new PdfPngImage(imgStream);
                        document.Pages[PageNo].Graphics.DrawImage(image, 335, 765, 225, 35);
                    }
                    catch
                    {
                        // JPEGs keep their aspect ratio: height is fixed at 35 and width is 35
                        // times width over height. Example: a 640 by 480 image gives a ratio of
                        // 1.333..., so width is 46.67, which Convert.ToInt32 rounds to 47.
                        imgStream.Position = 0;
                        PdfJpegImage image = new PdfJpegImage(imgStream);
                        decimal width = Convert.ToDecimal(image.Width);
                        decimal height = Convert.ToDecimal(image.Height);
                        decimal ratio = width / height;
                        int imageHeight = 35;
                        decimal imageWidth = imageHeight * ratio;
                        document.Pages[PageNo].Graphics.DrawImage(image, 335, 765, 
                            Convert.ToInt32(imageWidth), Convert.ToInt32(imageHeight));
                    }
                    imgStream.Dispose();
                }
            }
            else
            {
                DrawString("N/A");
            }

            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

            // Text collected in StoredAdditionalText is written out only now, after every section
            // is filled, with each value passed together with its key. Doing this before the
            // guidance file is appended keeps the guidance pages at the end.
            foreach (string sct in StoredAdditionalText.Keys)
            {
                AddStringToConinuationPage(StoredAdditionalText[sct], sct);
            }

            Stream guidanceTemplate = await TemplateManager.GetFile("EICR_Guidance.pdf");
            document.AppendFile(guidanceTemplate);
            guidanceTemplate.Dispose();

            // The guidance template is the last file appended, so the final index is its last
            // page, where Section O is written. totalPages is refreshed to include the new pages.
            PageNo = document.Pages.Count() - 1;
            totalPages = document.Pages.Count();

            //Section O
            document.Pages[PageNo].Graphics.DrawString("O. GUIDANCE FOR RECIPIENT", titleHelvetica, customBrush, 35, 88);
            slo.X = 331;
            slo.Width = 200;
            // Inspection date, next date and job number go in one 200-wide column at X 331. Unset
            // dates and an empty job number leave their rows blank.
            if (certificate.certificate_details.inspection_date != DateTime.MinValue)
            {
                slo.Y = 751;
                DrawString(certificate.certificate_details.inspection_date.ToString("dd/MM/yyyy"));
            }
            if (certificate.certificate_details.NextDate != DateTime.MinValue)
            {
                slo.Y = 773;
                DrawString(certificate.certificate_details.NextDate.ToString("dd/MM/yyyy"));
            }
            slo.Y = 795.5;
            if (!string.IsNullOrEmpty(certificate.job_no))
            {
                DrawString(certificate.job_no.ToString());
            }

            // Headers are added only after all pages exist, so they work from the final count held
            // in totalPages.
            PageHeaders("ELECTRICAL INSTALLATION CONDITION REPORT", "", certificate.job_no,
                certificate, customBrush, true, true, true);

            // The comparison lower-cases Watermark, so "No Watermark" in any casing turns the
            // watermark off. Any other value is drawn.
            if (Watermark.ToLower() != "no watermark")
            {
                DrawWaterMark(Watermark);
            }

            // Each page's graphics is compressed and closed only after all drawing is finished,
            // including headers and watermark.
            for (int p = 0; p < document.Pages.Count(); p++)
            {
                document.Pages[p].Graphics.CompressAndClose();
            }

            // The document is saved into a fresh MemoryStream, which is returned without being
            // disposed.
            MemoryStream memStream = new MemoryStream();
            document.Save(memStream, true);
            return memStream;
        }
    }
}
