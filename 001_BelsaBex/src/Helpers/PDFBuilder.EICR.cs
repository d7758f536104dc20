/*
 * Builds an electrical installation condition report as a PDF. It decodes a base64 main template
 * chosen by PDF_COLOR, appends a domestic or non-domestic schedule template, and writes
 * certificate data at fixed coordinates on the resulting pages. Most fields are placed by setting
 * the shared slo layout fields and PageNo, then calling DrawString, DrawTick or DrawCross, so
 * every draw depends on the layout and page left by the steps before it. Board, observation and
 * additional supply pages are drawn first, then pages 0 to 2 and the schedule pages are filled,
 * queued continuation text is flushed, and the guidance template is appended last. Headers, QR
 * code, an optional watermark and per-page compression follow, and the document is saved into a
 * new MemoryStream that is returned.
 */
using System;
using System.IO;
using System.Linq;
using BelsaBex.Models;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Reassigns the instance fields document, PageNo and totalPages and mutates slo
        /// throughout. IsDomestic selects a schedule template that the code treats as three pages
        /// (indexes 3 to 5) instead of four (3 to 6), which also moves the board page index, the
        /// schedule row map and the index used before queued continuation text is written.
        /// customBrush colours the section titles.
        /// </summary>
        public MemoryStream CreateEICR(string path, certificate certificate, PdfBrush customBrush, bool IsDomestic)
        {
            // Fills the comment column of one schedule row at X 460, left aligned. The caller
            // resets X and alignment at the start of each loop pass, so the changes made here do
            // not leak into the next row's result mark.
            void DrawScheduleComments(schedule_item schedule)
            {
                // A row with no result object gets no comment at all, leaving the column blank.
                if (schedule.result == null)
                    return;
                slo.X = 460;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // For these result codes a comment longer than 32 characters is replaced by "See
                // Observation" and is not copied anywhere. For example, a 40 character comment on
                // a C2 row shows only that phrase.
                if (schedule.result.result == ScheduleResult.Fail ||
                    schedule.result.result == ScheduleResult.C1 ||
                    schedule.result.result == ScheduleResult.C2 ||
                    schedule.result.result == ScheduleResult.C3 ||
                    schedule.result.result == ScheduleResult.FI)
                {
                    if (schedule.result.comment.Length > 32)
                    {
                        DrawString("See Observation");
                        return;
                    }
                }
                // Any other result with a comment over 32 characters is queued for a continuation
                // page under the label "Schedule Item: " plus the item number, and a pointer
                // phrase is drawn in the row instead.
                if (schedule.result.comment.Length > 32)
                {
                    DrawString("See Continuation Page");
                    AddStringToConinuationPage(schedule.result.comment, "Schedule Item: " + schedule.ItemNo);
                    return;
                }
                // Comments of 32 characters or fewer are drawn in the row itself.
                DrawString(schedule.result.comment);
            }

            // Starts from the default main template. The switch matches PDF_COLOR exactly and
            // case-sensitively, so any value other than BLUE, RED or PURPLE keeps the default.
            String Template = PDFTemplates.EICRMain;
            switch (PDF_COLOR)
            {
                case "BLUE":
                    Template = PDFTemplates.EICRMainBlue;
                    break;
                case "RED":
                    Template = PDFTemplates.EICRMainRed;
                    break;
                case "PURPLE":
                    Template = PDFTemplates.EICRMainPurple;
                    break;
            }

                        //Create new pdf document from a stream (template)
            MemoryStream Orign = new MemoryStream(Convert.FromBase64String(Template));
            // Replaces the document field with one built from the decoded template bytes, so every
            // page index used later in this method refers to pages of this new document.
            document = new PdfFixedDocument(Orign);

            // The shared sao options take the builder's brush and helvetica font before any
            // drawing starts.
            sao.Brush = brush;
            sao.Font = helvetica;

            //add schedules templates as pages
            if (IsDomestic)
            {
                // Picks the domestic schedule template in the same colour as the main template,
                // using the same exact-match rule.
                String ScheduleTemplate = PDFTemplates.EICRDomesticSchedule;
                switch (PDF_COLOR)
                {
                    case "BLUE":
                        ScheduleTemplate = PDFTemplates.EICRDomesticScheduleBlue;
                        break;
                    case "RED":
                        ScheduleTemplate = PDFTemplates.EICRDomesticScheduleRed;
                        break;
                    case "PURPLE":
                        ScheduleTemplate = PDFTemplates.EICRDomesticSchedulePurple;
                        break;
                }
                MemoryStream Schedulestream = new MemoryStream(Convert.FromBase64String(ScheduleTemplate));
                // The schedule pages are appended after the main template pages, and the loops
                // below start writing schedule rows at page index 3.
                document.AppendFile(Schedulestream);
            }
            else
            {
                // Picks the non-domestic schedule template in the matching colour; the
                // non-domestic schedule loop later uses four pages, up to index 6.
                String ScheduleTemplate = PDFTemplates.EICRSchedule;
                switch (PDF_COLOR)
                {
                    case "BLUE":
                        ScheduleTemplate = PDFTemplates.EICRScheduleBlue;
                        break;
                    case "RED":
                        ScheduleTemplate = PDFTemplates.EICRScheduleRed;
                        break;
                    case "PURPLE":
                        ScheduleTemplate = PDFTemplates.EICRSchedulePurple;
                        break;
                }
                MemoryStream Schedulestream = new MemoryStream(Convert.FromBase64String(ScheduleTemplate));
                document.AppendFile(Schedulestream);
            }

            // Left and top alignment are the defaults that the following DrawString calls inherit
            // until a block changes them.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;

            //main part of the next inspections and the signatures to the PDF report
            if (IsDomestic)
                PageNo = 5;
            else
                PageNo = 6;

            // PageNo was just set to 5 for domestic reports or 6 otherwise, the index right after
            // the last schedule page, and the board drawing receives a starting Y of 293.
            slo.Y = 293;
            DrawBoardsPage(slo.Y, certificate, customBrush);

            // The observation drawing runs with PageNo 3 and a starting Y of 427 before any field
            // of pages 0 to 2 is written.
            PageNo = 3;
            slo.Y = 427;
            DrawObservationPage(slo.Y, customBrush, certificate);

            //Additional Supply Pages
            int supply_iter = 1;
            // Additional supplies are passed with a 1-based counter, so the first supply in the
            // list is drawn as number 1.
            foreach (supply sup in certificate.additional_supplies)
            {
                DrawAdditionalSupplyPage(sup, supply_iter);
                supply_iter++;
            }
            // totalPages is taken here, after the board, observation and supply calls, so it
            // counts whatever pages exist at this point; it is recounted after the guidance page
            // is appended.
            totalPages = document.Pages.Count();

            //Page 1
            PageNo = 0;
            //application details
            this.document.Pages[PageNo].Graphics.DrawString("Details of the Client/Person Ordering Report", titleHelveticaSmaller, customBrush,
                                 35, 87);
            // These X, Y and Width values stay in slo when there is no client, and the
            // report-details block below sets its own X and Y anyway.
            slo.X = 35;
            slo.Y = 162;
            slo.Width = 245;
            if (certificate.client != null)
            {
                // The client name goes in a 210 by 10 box at 65,130; Height 10 is the single-line
                // height used by most fields below.
                slo.X = 65;
                slo.Y = 130;
                slo.Width = 210;
                slo.Height = 10;
                DrawString(certificate.client.name);

                slo.X = 40;
                slo.Y = 161;
                DrawString(certificate.client.address1);

                // The client address is compacted into up to three lines below address1: address2
                // and address3 joined, town, then county and postcode.
                String addr2 = "";
                String addr3 = "";
                String addr4 = "";
                if (!string.IsNullOrEmpty(certificate.client.address2))
                    addr2 = certificate.client.address2;
                if (!string.IsNullOrEmpty(certificate.client.address3))
                {
                    addr2 = addr2 + ", " + certificate.client.address3;
                    // When address2 is empty the join leaves a leading comma, which is cut off.
                    // For example, an empty address2 and an address3 of "B" give ", B", which
                    // becomes "B".
                    if (addr2.StartsWith(", "))
                        addr2 = addr2.Substring(2);
                }
                // With no county, the last line is the postcode alone; otherwise it reads county,
                // comma, postcode.
                if (string.IsNullOrEmpty(certificate.client.county))
                    addr4 = certificate.client.postcode;
                else
                    addr4 = certificate.client.county + ", " + certificate.client.postcode;
                addr3 = certificate.client.town;
                

                // Blank lines are filled from below. An empty last line becomes a single space, an
                // empty town line pulls the postcode line up, and an empty street line pulls both
                // lower lines up.
                if (String.IsNullOrEmpty(addr4))
                    addr4 = " ";
                if (String.IsNullOrEmpty(addr3))
                {
                    addr3 = addr4;
                    addr4 = " ";
                }
                // Example: address2 and address3 empty, town "T", county empty, postcode "P".
                // addr2 is "", addr3 is "T" and addr4 is "P", so after the shift the lines read
                // "T", "P" and " ".
                if (String.IsNullOrEmpty(addr2))
                {
                    addr2 = addr3;
                    addr3 = addr4;
                    addr4 = " ";
                }

                // The three compacted lines are drawn 10 units apart at Y 171, 181 and 191.
                slo.Y = 171;
                DrawString(addr2);

                slo.Y = 181;
                DrawString(addr3);

                slo.Y = 191;
                DrawString(addr4);
            }


            //report details
            this.document.Pages[PageNo].Graphics.DrawString("Reason for Producing this Report", titleHelveticaSmaller, customBrush,
                                 310, 87);
            // The report reasons go in a 40 high box. Text that does not fit is handled by the
            // continuation helper under the title "Purpose of This Report".
            slo.X = 320;
            slo.Y = 138;
            slo.Height = 40;
            DrawStringWithPossibleContinuation(certificate.certificate_details.report_reasons, "Purpose of This Report", slo.Height, false);

            slo.X = 510;
            slo.Y = 188;
            slo.Width = 45;
            slo.Height = 10;
            // In a custom .NET format string the "/" is the current culture's date separator, so
            // the separator follows the culture the code runs under.
            DrawString(certificate.certificate_details.inspection_date.ToString("dd/MM/yyyy"));

            //inspection details
            this.document.Pages[PageNo].Graphics.DrawString("Details of the Installation which is the Subject of this Report", titleHelvetica, customBrush,
                                 35, 234);
            //page 1
            slo.X = 352;
            // X is 352 for the premises description, then moves to 80 for the occupier on the same
            // row at Y 279.
            slo.Y = 279;
            slo.Width = 205;
            DrawString(certificate.certificate_details.premises_description);//premises description
            slo.X = 80;
            // The occupier cell shows "As Client" when the client is also the installation.
            // Otherwise it shows the installation's occupiers, or is left blank when there is no
            // installation record.
            if (certificate.ClientIsInstallationBool)
                DrawString("As Client");
            else if (certificate.installation != null)
                DrawString(certificate.installation.occupiers);
            else
                DrawString("");//installation occupier
            slo.X = 80;
            slo.Y = 298;
            if (certificate.ClientIsInstallationBool)
                DrawString("As Client");
            else if (certificate.installation != null)
            {
                // Width 200 is set only in this branch; in the other two branches the 205 width
                // from the premises description is still in effect.
                slo.Width = 200;
                DrawString(certificate.installation.address1);//installation address
                slo.Y = 308;

                String addr2 = "";
                String addr3 = "";
                String addr4 = "";
                if (!string.IsNullOrEmpty(certificate.installation.address2))
                    addr2 =certificate.installation.address2;
                if (!string.IsNullOrEmpty(certificate.installation.address3))
                {
                    addr2 = addr2 + ", " + certificate.installation.address3;
                    if (addr2.StartsWith(", "))
                        addr2 = addr2.Substring(2);
                }
                if (string.IsNullOrEmpty(certificate.installation.county))
                    addr4 = certificate.installation.postcode;
                else
                    addr4 = certificate.installation.county + ", " + certificate.installation.postcode;
                addr3 = certificate.installation.town;


                if (String.IsNullOrEmpty(addr4))
                    addr4 = " ";
                if (String.IsNullOrEmpty(addr3))
                {
                    addr3 = addr4;
                    addr4 = " ";
                }
                if (String.IsNullOrEmpty(addr2))
                {
                    addr2 = addr3;
                    addr3 = addr4;
                    addr4 = " ";
                }


                DrawString(addr2);//installation address

                slo.Y = 318;
                DrawString(addr3);//installation address

                slo.Y = 328;
                DrawString(addr4);//installation address
            }
            else
            {
                slo.X = 80;
                slo.Y = 298;
                DrawString("");//installation address
            }
           
            // The estimated age sits in a narrow 20 wide box at 522,300.
            slo.X = 522;
            slo.Y = 300;
            slo.Width = 20;
            DrawString(certificate.certificate_details.estimated_age);//estimated age

            // The alterations answer gets a 20 high box, then Height goes back to 10 for the age
            // cell beside it.
            slo.Height = 20;
            slo.X = 425;
            slo.Y = 322.5;
            DrawString(certificate.certificate_details.alterations_made);//alterations made
            slo.Height = 10;
            slo.X = 522;
            slo.Y = 322.5;
            // The alterations age is drawn only for an exact, case-sensitive "Yes"; any other
            // answer leaves the cell blank.
            if(certificate.certificate_details.alterations_made == "Yes")
                DrawString(certificate.certificate_details.alterations_age);//alteration age
            else
                DrawString("");//alteration age

            slo.X = 151;
            slo.Y = 345;
            slo.Width = 125;
            DrawString(certificate.certificate_details.records_available);//last inspection available
            slo.X = 399;
            slo.Width = 160;
            // The previous inspection date is printed only when previous_date_known is exactly
            // "Yes"; in every other case the cell reads "UNKNOWN".
            if (certificate.certificate_details.previous_date_known =="Yes")
                DrawString(certificate.certificate_details.previous_date);//date of previous inspection
            else
                DrawString("UNKNOWN");//date of previous inspection

            slo.X = 97;
            slo.Y = 366;
            slo.Width = 180;
            // Records-held-by and the previous report number share the row at Y 366, in the left
            // and right columns.
            DrawString(certificate.certificate_details.records_held_by);//records held by
            slo.X = 399;
            slo.Width = 160;
            DrawString(certificate.certificate_details.previous_report_no);//previous report number


            // This section title is drawn directly on the page at 35,412 in titleHelvetica and
            // customBrush.
            this.document.Pages[PageNo].Graphics.DrawString("Extent and Limitations", titleHelvetica, customBrush,
                                 35, 412);
            slo.X = 35;
            slo.Y = 462;
            slo.Width = 252;
            slo.Height = 40;
            // Extent and agreed limitations sit side by side at Y 462, each in a 40 high box. Each
            // has its own continuation title for overflow.
            DrawStringWithPossibleContinuation(certificate.certificate_details.report_extent, "Extent of the Electrical Installation Covered by this Report", slo.Height, false);//extent covered

            slo.X = 308;
            slo.Y = 462;
            slo.Height = 40;
            DrawStringWithPossibleContinuation(certificate.certificate_details.agreed_limitations, "Agreed Limitations", slo.Height, false);//agreed limitations

            slo.X = 35;
            slo.Y = 528;
            slo.Width = 250;
            slo.Height = 41;
            // The helper's return value is kept for the operational limitations field so it can be
            // printed next to the field.
            int operationspage = DrawStringWithPossibleContinuation(certificate.certificate_details.operation_limits, "Operational Limitations", slo.Height, false);//operational limitations

            slo.X = 230;
            slo.Y = 515;
            slo.Width = 20;
            slo.Height = 10;
            // Only a positive return value prints anything, and the printed number is one higher.
            // For example, a return of 2 prints "3" at 230,515; a return of 0 prints nothing.
            if (operationspage > 0)
            {
                int x = operationspage + 1;
                DrawString(x.ToString());
            }
            slo.X = 308;
            slo.Y = 530;
            slo.Height = 10;
            slo.Width = 250;
            // The agreed-with name sits on the right at Y 530 with a single-line height.
            DrawString(certificate.certificate_details.agreed_with);//agreed with by

            //draw the amendment date for this report
            if (!string.IsNullOrEmpty(certificate.amended_to_month) && !string.IsNullOrEmpty(certificate.amended_to_year)) {
                // The amendment date is printed only when both month and year are non-empty. It is
                // centred in a 73 wide box, as AbbrMonth's result followed by the year, and
                // alignment goes back to left afterwards.
                slo.X = 76;
                slo.Y = 589;
                slo.Width = 73;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                DrawString(AbbrMonth(certificate.amended_to_month) + " " + certificate.amended_to_year);
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            }

            this.document.Pages[PageNo].Graphics.DrawString("Summary of the Condition of the Installation", titleHelvetica, customBrush,
                                 35, 645);
            //page 1
            slo.X = 35;
            slo.Y = 698;
            slo.Width = 523;
            slo.Height = 40;
            // The general condition text spans almost the full page width, 523, with a 40 high box
            // and continuation on overflow.
            DrawStringWithPossibleContinuation(certificate.certificate_details.general_condition, "General Conditions of the Installation", slo.Height, false);//general conditions

            slo.X = 170;
            slo.Y = 751;
            slo.Width = 108;
            slo.Height = 10;
            // The overall condition goes in a single-line cell at 170,751.
            DrawString(certificate.certificate_details.overall_condition);//overall condition


            // From here on, fields go on the second page of the main template, index 1.
            PageNo = 1;
            this.document.Pages[PageNo].Graphics.DrawString("Next Inspection", titleHelvetica, customBrush,
                                 35, 87);
            slo.X = 522;
            slo.Y = 142;
            slo.Width = 30;
            slo.Height = 10;
            // The next due date is drawn with DrawSmallString in a 30 wide cell, not with the
            // normal DrawString.
            DrawSmallString(certificate.NextDueDate);//next due date


            this.document.Pages[PageNo].Graphics.DrawString("Declaration", titleHelvetica, customBrush,
                                35, 177);
            // The inspecting contractor's name, address1 and address lines start at Y 251, 10
            // units apart.
            if(certificate.con_inspection != null)
            {
                slo.X = 83;
                slo.Y = 251;
                slo.Width = 245;
                DrawString(certificate.con_inspection.name);//company name
                slo.Y = 261;
                DrawString(certificate.con_inspection.address1);//company address
                slo.Y = 271;

                // address2 and address3 are joined in the same way as the client address, with a
                // leading comma removed. The line is drawn only when the result is non-empty, and
                // Y moves down only in that case.
                string addr = "";
                if (!string.IsNullOrEmpty(certificate.con_inspection.address2))
                    addr = certificate.con_inspection.address2;
                if (!string.IsNullOrEmpty(certificate.con_inspection.address3))
                {
                    addr = addr + ", " + certificate.con_inspection.address3;
                    if (addr.StartsWith(", "))
                        addr = addr.Substring(2);
                }
                if(!string.IsNullOrEmpty(addr)) {
                    DrawString(addr);//company address2
                    slo.Y += 10;
                }
                // The town line is town, an optional county, then postcode, joined by commas. For
                // example, town "T", no county and postcode "P" gives "T, P", drawn at Y 281 or at
                // Y 271 when the combined address line was empty.
                string addr2 = certificate.con_inspection.town;
                if (!string.IsNullOrEmpty(certificate.con_inspection.county))
                    addr2 = addr2 + ", " + certificate.con_inspection.county;
                addr2 = addr2 + ", " + certificate.con_inspection.postcode;
                DrawString(addr2);//company address town
            }
            else
            {
                slo.X = 82;
                slo.Y = 251;
                DrawString("");//company name
            }
            // Enrolment number, contact name and governing body each repeat the null check on
            // con_inspection, so a missing contractor leaves all three cells blank.
            slo.X = 341;
            slo.Y = 255;
            slo.Width = 75;
            if(certificate.con_inspection != null)
                DrawString(certificate.con_inspection.enrolment_no);//enrolment no
            else
                DrawString("");
            slo.X = 485;
            if (certificate.con_inspection != null)
                DrawString(certificate.con_inspection.contact_name);//contact name
            else
                DrawString("");

            slo.X = 341;
            slo.Y = 276;
            slo.Width = 220;
            if(certificate.con_inspection != null)
                DrawString(certificate.con_inspection.governing_body);//governing body
            else
                DrawString("");

            // First inspector's name cell: 96 wide at 60,311.
            slo.X = 60;
            slo.Y = 311;
            slo.Width = 96;
            if (certificate.eng_inspection1 != null)
            {
                // A name longer than 20 characters gets a 20 high box moved 4 units up, so it can
                // wrap onto two lines in the same row.
                if (certificate.eng_inspection1.name.Length > 20)
                {
                    slo.Height = 20;
                    slo.Y = 307;
                }
                DrawString(certificate.eng_inspection1.name);//first eng name
            }
            else
                DrawString("");//first eng name

            // Height and Y are reset after the name because the long-name branch may have changed
            // them.
            slo.Height = 10;
            slo.Y = 311;
            slo.X = 208;
            slo.Width = 85;
            if (certificate.eng_inspection1 != null)
            {
                // The position is checked for null before its length is read, and gets the same
                // two-line treatment as a long name.
                if (certificate.eng_inspection1.position != null && certificate.eng_inspection1.position.Length > 20)
                {
                    slo.Height = 20;
                    slo.Y = 307;
                }
                DrawString(certificate.eng_inspection1.position);//first eng position
            }
            else
                DrawString("");//first eng position

            slo.Y = 311;
            slo.Height = 10;
            slo.X = 334;
            slo.Width = 40;
            // The first inspection date is drawn whether or not an inspector record exists.
            DrawString(certificate.inspection1_date.ToString("dd/MM/yyyy"));//first eng date

            slo.Y = 310;
            slo.X = 440;
            // X 440 and Y 310 place the "N/A" text in the signature cell. The image itself is
            // drawn at fixed coordinates 438,307, size 121 by 25.
            if (certificate.eng_inspection1 != null)
            {
                if (!string.IsNullOrEmpty(certificate.eng_inspection1.signature_url))
                {
                    // The presence check is on signature_url, but the image is built from
                    // signature_bytes.
                    MemoryStream sig = new MemoryStream(certificate.eng_inspection1.signature_bytes);

                    try
                    {
                        // PNG decoding is tried first. A failure drops into the catch block, which
                        // retries the same bytes as JPEG.
                        PdfPngImage image = new PdfPngImage(sig);
                        this.document.Pages[PageNo].Graphics.DrawImage(image, 438, 307, 121, 25);//signature 1
                    }
                    catch
                    {
                        // The JPEG attempt rereads the same stream from its start. If JPEG
                        // decoding also fails, the exception is not caught here and ends the
                        // whole report.
                        sig.Position = 0;
                        PdfJpegImage image = new PdfJpegImage(sig);
                        this.document.Pages[PageNo].Graphics.DrawImage(image, 438, 307, 121, 25);//signature 1
                    }
                }
                else
                    DrawString("N/A");//first eng signature
            }
            else
                DrawString("N/A");//first eng signature

            // The second inspector row repeats the first row's layout 45 units lower: Y 356
            // instead of 311, and Y 352 instead of 307 for two-line text.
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
                DrawString(certificate.eng_inspection2.name);//second eng name
            }
            else
                DrawString("");

            slo.Height = 10;
            slo.Y = 356;
            slo.X = 208;
            slo.Width = 85;
            if (certificate.eng_inspection2 != null)
            {
                if (certificate.eng_inspection2.position != null && certificate.eng_inspection2.position.Length > 20)
                {
                    slo.Height = 20;
                    slo.Y = 352;
                }
                DrawString(certificate.eng_inspection2.position);//second eng position
            }
            else
                DrawString("");//second eng position
            slo.Y = 356;
            slo.Height = 10;
            slo.X = 334;
            slo.Width = 40;
            DrawString(certificate.inspection2_date.ToString("dd/MM/yyyy"));//second eng date

            slo.Y = 354;
            slo.X = 440;
            if (certificate.eng_inspection2 != null)
            {
                if (!string.IsNullOrEmpty(certificate.eng_inspection2.signature_url))
                {
                    // The same PNG-then-JPEG fallback as the first signature; the image goes at
                    // 438,351.
                    MemoryStream sig = new MemoryStream(certificate.eng_inspection2.signature_bytes);

                    try
                    {
                        PdfPngImage image = new PdfPngImage(sig);
                        this.document.Pages[PageNo].Graphics.DrawImage(image, 438, 351, 121, 25);//signature 2
                    }
                    catch
                    {
                        // The position is set back to 0 so the JPEG decoder reads the bytes from
                        // the start, not from wherever the PNG attempt stopped.
                        sig.Position = 0;
                        PdfJpegImage image = new PdfJpegImage(sig);
                        this.document.Pages[PageNo].Graphics.DrawImage(image, 438, 351, 121, 25);//signature 2
                    }
                    
                }
                else
                    DrawString("N/A");//second eng signature
            }
            else
                DrawString("N/A");//second eng signature

            this.document.Pages[PageNo].Graphics.DrawString("Attachments", titleHelvetica, customBrush,
                                35, 411);
            slo.X = 402;
            slo.Y = 448;
            slo.Width = 51;
            // The board count is printed in two cells, at 402,448 and at 36,460. The same value is
            // recomputed for the second cell.
            int barCount = certificate.boards.Count();
            DrawString(barCount.ToString());//number of boards report includes

            slo.X = 36;
            slo.Y = 460;
            barCount = certificate.boards.Count();
            DrawString(barCount.ToString());//number of boards report includes

            this.document.Pages[PageNo].Graphics.DrawString("Supply Characteristics and Earthing Arrangements", titleHelvetica, customBrush,
                                35, 496);
            //page 2
            //main supply
            slo.X = 36;
            // Supply characteristics on page 1: the system type and the other-conductor note,
            // which has a 20 high box, go in the left column.
            slo.Y = 555;
            slo.Width = 65;
            DrawString(certificate.main_supply.system_type);//system type

            slo.Y = 618;
            slo.Height = 20;
            DrawString(certificate.main_supply.other_conductor);//other conductor

            slo.X = 196;
            slo.Y = 547;
            slo.Width = 40;
            // The second column at X 196 holds nominal U, frequency and earth fault loop impedance
            // at Y 547, 568 and 590.
            DrawString(certificate.main_supply.nom_voltage_u);//Nominal U
            slo.Y = 568;
            DrawString(certificate.main_supply.nom_frequency);//frequence

            slo.Y = 590;
            DrawString(certificate.main_supply.earth_fault);//earth fault loop impendence

            // Polarity: "Yes" draws a tick, "No" draws a cross, "LIM" prints the text, and
            // anything else prints nothing. The mark uses the current slo size, 40 by 20 here, and
            // sits 3 units above the row Y.
            slo.Y = 625;
            if (certificate.main_supply.polarity == "Yes")
                DrawTick(slo.X, slo.Y - 3, slo.Width, slo.Height); //polarity confirmed
            else if (certificate.main_supply.polarity == "No")
                DrawCross(slo.X, slo.Y - 3, slo.Width, slo.Height); //polarity confirmed
            else if (certificate.main_supply.polarity == "LIM")
                DrawString("LIM");//polarity confirmed
            else
                DrawString(""); //polarity confirmed

            // The third column at X 329 holds Uo, prospective fault current and number of sources.
            // It then takes phase rotation with the same four-way rule as polarity, but with a
            // fixed 15 by 15 mark.
            slo.X = 329;
            slo.Y = 547;
            DrawString(certificate.main_supply.nom_voltage_uo);//Nominal Uo
            slo.Y = 568;
            DrawString(certificate.main_supply.prospective_fault);
            slo.Y = 590;
            DrawString(certificate.main_supply.number_of_sources);//number of soruces
            slo.Y = 625;
            slo.Height = 20;
            if (certificate.main_supply.phase_rotation == "Yes")
                DrawTick(slo.X, slo.Y - 3, 15, 15);//phase rotation checked
            else if (certificate.main_supply.phase_rotation == "No")
                DrawCross(slo.X, slo.Y - 3, 15, 15); //phase rotation checked
            else if (certificate.main_supply.phase_rotation == "LIM")
                DrawString("LIM");//phase rotation checked
            else
                DrawString("");//phase rotation checked

            // The fourth column at X 466 lists the supply protective device, type, rating and
            // short-circuit capacity down the page at single-line height.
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

            this.document.Pages[PageNo].Graphics.DrawString("Particulars of Installation Referred to in the Certificate", titleHelvetica, customBrush,
                               35, 664);
            slo.X = 36;
            slo.Width = 70;
            slo.Height = 20;
            // The earthing arrangement is shown as a tick in one of two rows. The earth electrode
            // row at Y 780 is ticked for "Installation earth electrode". Any value not matched by
            // either test leaves both rows blank.
            if (certificate.main_supply.distributors_facility == "Installation earth electrode")
            {
                slo.Y = 737;
                slo.X = 39;
                DrawString("");//is supply via dist facility

                //earth electrode
                slo.Y = 780;
                DrawTick(slo.X - 2, slo.Y - 3 , 15, 15);
            }
            else if (certificate.main_supply.distributors_facility == "Distributor's Facility" || certificate.main_supply.distributors_facility == "Distributor’s Facility")
            {
                // Both the straight and the curly apostrophe spellings of the distributor's
                // facility value are accepted, and either one ticks the row at Y 737.
                slo.Y = 737;
                DrawTick(37, slo.Y - 3, 15, 15);//is supply via dist facility

                //earth electrode
                slo.Y = 780;
                DrawString("");
            }
            else
            {
                slo.Y = 737;
                DrawString("");//is supply via dist facility

                //earth electrode
                slo.Y = 780;
                DrawString("");
            }

            slo.Height = 10;
            slo.X = 237;
            slo.Y = 705;
            slo.Width = 65;
            DrawString(certificate.main_supply.maximum_demand);//maximum demand
            slo.X = 298;
            // An empty unit is drawn as a single space, not as an empty string.
            if (String.IsNullOrEmpty(certificate.main_supply.maximum_demand_unit))
                DrawString(" ");//maximum demand
            else
                DrawString(certificate.main_supply.maximum_demand_unit);//maximum demand
            slo.X = 440;
            slo.Width = 120;
            DrawString(certificate.main_supply.protective_measures);//protective measures

            //electrode details
            slo.X = 224;
            slo.Y = 757;
            slo.Width = 133;
            DrawString(certificate.main_supply.electrode_type);//electrode type
            // The box height is saved here so it can be restored after a long electrode location
            // widens it.
            var originalElectrodeHeight = slo.Height;
            slo.X = 423;
            // A location of 30 or more characters gets a 30 high box raised by 4 units. Height is
            // restored afterwards, and Y is reset by the next block.
            if (certificate.main_supply.electrode_location != null && certificate.main_supply.electrode_location.Length >= 30)
            {
                slo.Y = slo.Y - 4;
                slo.Height = 30;
            }
            DrawString(certificate.main_supply.electrode_location);//electrode location
            slo.Height = originalElectrodeHeight;
            slo.X = 231;
            slo.Y = 781;
            slo.Width = 160;
            DrawString(certificate.main_supply.electrode_measurement);//electrode measurement
            slo.X = 504;
            slo.Width = 40;
            DrawString(certificate.main_supply.electrode_resistance);//electrode resistance

            // From here on, fields go on the third main-template page, index 2, starting with
            // earthing and bonding conductors.
            PageNo = 2;
            this.document.Pages[PageNo].Graphics.DrawString("Main Protective Earthing and Bonding Conductors", titleHelvetica, customBrush,
                                35, 86);
            slo.X = 200;
            slo.Y = 130;
            slo.Width = 60;
            DrawString(certificate.main_supply.earthing_material);//earthing conductor material
            slo.X = 306;
            DrawString(certificate.main_supply.earthing_csa);//eartinh conductor csa

            slo.Height = 20;
            // Earthing verified: tick or cross at fixed coordinates. "LIM" is drawn directly with
            // helveticaBold and the builder's brush instead of customBrush. Any other value draws
            // an empty string at 480,130.
            if (certificate.main_supply.earthing_connection_verified == "Yes")
                DrawTick(480, 126, 15, 15); //checked
            else if (certificate.main_supply.earthing_connection_verified == "No")
                DrawCross(480, 125, 15, 15);//unchecked
            else if (certificate.main_supply.earthing_connection_verified == "LIM")
                this.document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush,
                               479, 130);//LIM
            else
            {
                slo.X = 480;
                slo.Y = 130;
                DrawString(""); //unchecked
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
            // Bonding verified follows the same rule as earthing, one row lower at Y 148 to 153.
            if (certificate.main_supply.bonding_connection_verified == "Yes")
                DrawTick(480, 148, 15, 15); //checked
            else if (certificate.main_supply.bonding_connection_verified == "No")
                DrawCross(480, 148, 15, 15);//unchecked
            else if (certificate.main_supply.bonding_connection_verified == "LIM")
                this.document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush,
                               479, 153);//LIM
            else
            {
                slo.X = 480;
                slo.Y = 153;
                DrawString(""); //unchecked
            }

            slo.Height = 10;
            slo.Width = 38;
            slo.X = 101;
            slo.Y = 210;
            slo.Height = 20;
            // Water, gas, steel, lightning and oil bonding each use the same four-way
            // Yes/No/LIM/blank rule with a fixed 15 by 15 mark. The resistance is drawn in a 17
            // wide cell about 25 units to the right.
            if (certificate.main_supply.water == "Yes")
                DrawTick(102, 207, 15, 15); //water pipe checked
            else if (certificate.main_supply.water == "No")
                DrawCross(102, 207, 15, 15);//water pipe unchecked
            else if (certificate.main_supply.water == "LIM")
                DrawString("LIM");//water pipe LIM
            else
                DrawString(""); //water pipe empty

            slo.X = 126;
            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 211;
            DrawString(certificate.main_supply.water_resistance);

            slo.Height = 20;
            slo.X = 248;
            slo.Width = 38;
            if (certificate.main_supply.gas == "Yes")
                DrawTick(249, 207, 15, 15); //checked
            else if (certificate.main_supply.gas == "No")
                DrawCross(249, 207, 15, 15);//unchecked
            else if (certificate.main_supply.gas == "LIM")
                DrawString("LIM");//LIM
            else
            {
                DrawString(""); //unchecked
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
                DrawTick(398, 207, 15, 15); //checked
            else if (certificate.main_supply.steel == "No")
                DrawCross(398, 207, 15, 15);//unchecked
            else if (certificate.main_supply.steel == "LIM")
                DrawString("LIM");//LIM
            else
            {
                DrawString(""); //unchecked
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
                DrawTick(102, 228, 15, 15); //checked
            else if (certificate.main_supply.lightning == "No")
                DrawCross(102, 228, 15, 15);//unchecked
            else if (certificate.main_supply.lightning == "LIM")
                DrawString("LIM");//LIM
            else
            {
                DrawString(""); //unchecked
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
                DrawTick( 249, 228, 15, 15); //checked
            else if (certificate.main_supply.oil == "No")
                DrawCross(249, 228, 15, 15);//unchecked
            else if (certificate.main_supply.oil == "LIM")
                DrawString("LIM");//LIM
            else
            {
                DrawString(""); //unchecked
            }

            slo.X = 273;
            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 233;
            DrawString(certificate.main_supply.oil_resistance);

            slo.X = 397;
            slo.Width = 90;
            slo.Y = 233;
            // The "other" service has no tick cell; its description and resistance are printed as
            // text at Y 233.
            DrawString(certificate.main_supply.other_specify);
            slo.X = 500;
            slo.Width = 20;
            slo.Y = 233;
            DrawString(certificate.main_supply.other_resistance);

            // The main switch section fills a grid: columns at X 103, 249, 384 and 509, rows at Y
            // 320 to 382.
            this.document.Pages[PageNo].Graphics.DrawString("Main Switch/Switch-Fuse/Circuit-Breaker/RCD", titleHelvetica, customBrush,
                               35, 275);
            slo.X = 103;
            slo.Y = 320;
            slo.Width = 190;
            DrawString(certificate.main_supply.switch_location);
            slo.X = 384;
            slo.Y = 319;
            slo.Width = 40;
            DrawString(certificate.main_supply.device_rating);
            slo.X = 509;
            slo.Y = 340;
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
            slo.Y = 361;
            DrawString(certificate.main_supply.rcd_delay);
            slo.X = 103;
            slo.Y = 361;
            slo.Width = 47;
            DrawString(certificate.main_supply.supply_material);
            slo.X = 249;
            DrawString(certificate.main_supply.voltage_rating);
            slo.X = 384;
            slo.Y = 382;
            // For the test button, "Yes" and "No" draw a tick or cross at 395, 5 units above the
            // row, with Height set to 15 and then back to 10.
            if (certificate.main_supply.test_button == "Yes")
            {
                slo.Height = 15;
                DrawTick(395, slo.Y - 5, 15, 15); //checked
                slo.Height = 10;
            }
            else if (certificate.main_supply.test_button == "No")
            {
                slo.Height = 15;
                DrawCross(395, slo.Y - 5, 15, 15);//unchecked
                slo.Height = 10;
            }
            else
            {
                // Any other test button value, including "LIM" or an empty string, is printed as
                // given.
                slo.Y = 382;
                slo.X = 384;
                DrawString(certificate.main_supply.test_button);
            }
 
            slo.X = 103;
            slo.Y = 380;
            DrawString(certificate.main_supply.supply_csa);
            slo.X = 384;
            slo.Y = 362;
            slo.Width = 42;
            DrawString(certificate.main_supply.current_rating);
            slo.X = 509;
            slo.Y = 381;
            DrawString(certificate.main_supply.rcd_operating_time);
            slo.X = 249;
            slo.Y = 382;
            slo.Width = 40;
            DrawString(certificate.main_supply.capacity);

            //schedule results
            //page 3, 4 and 5
            PageNo = 3;

            // Schedule rows start just above Y 170.3. Every row's Y is set by adding a step before
            // it is drawn, so the first drawn row lands lower than this value.
            slo.Y = 170.3;
            slo.Width = 110;
            if (IsDomestic)
            {
                // The counter is the 1-based position of each item in certificate.schedules. Page
                // breaks, heading rows and spacing are all tied to these positions, so the list
                // order has to match the template's row order.
                int scheduleCounter = 0;
                slo.Width = 110;
                foreach (schedule_item sch in certificate.schedules)
                {
                    scheduleCounter++;
                    slo.X = 419;
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                    // Item 84 has its result drawn at a fixed Y of 350 and Y then moves to 7 below
                    // where it was. Because 84 is also greater than 82, the heading branch below
                    // then adds 14.2 and skips the normal draw.
                    if (scheduleCounter == 84)
                    {
                        double originalY = slo.Y;
                        slo.X = 419;
                        slo.Y = 350;

                        DrawScheduleResult(slo.X, slo.Y, sch);
                        slo.Y = originalY + 7;
                    }
                    // Item 85 is treated as free text. Its comment goes into a 350 by 140
                    // left-aligned box at 60,350, and the loop then ends, so any later items are
                    // ignored.
                    if (scheduleCounter > 84)
                    {
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        slo.Y = 350;
                        slo.X = 60;
                        slo.Width = 350;
                        slo.Height = 140;
                        DrawString(sch.result.comment);
                    }
                    if (scheduleCounter > 84)
                    {
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        break;
                    }


                    // Reaching item 42 moves to page 4 and item 74 to page 5, and Y restarts at
                    // 170.
                    if (scheduleCounter == 42 || scheduleCounter == 74)
                    {
                        PageNo += 1;
                        slo.Y = 170;
                    }
                    // These positions are heading rows, which get a 14.2 step and no drawing.
                    // Items 83 and above are included, so item 83 is never drawn.
                    if (scheduleCounter == 1 ||
                        scheduleCounter == 9 ||
                        scheduleCounter == 74 ||
                        scheduleCounter == 18 ||
                        scheduleCounter == 42 ||
                        scheduleCounter == 55 ||
                        scheduleCounter == 65 ||
                        scheduleCounter > 82)//blue
                    {
                        slo.Y = slo.Y + 14.2;
                        continue;
                    }
                    else if (
                        scheduleCounter == 29 ||
                        scheduleCounter == 32 ||
                        scheduleCounter == 34 ||
                        scheduleCounter == 35 ||
                        scheduleCounter == 54 ||
                        scheduleCounter == 39)//green - blue - space to red
                    {
                        // These items get a 19 step before the row instead of the usual 14.2, and
                        // 3 more afterwards. For example, if item 28 sits at y, item 29 draws at y
                        // plus 19 and item 30 draws at y plus 36.2.
                        slo.Y = slo.Y + 19;
                    }
                    else
                        slo.Y = slo.Y + 14.2;
                    // The result mark is centred at X 419 on the current PageNo and Y.
                    DrawScheduleResult(slo.X, slo.Y, sch);

                    // The comment is drawn on the same row; DrawScheduleComments switches X and
                    // alignment, and the next pass restores them.
                    DrawScheduleComments(sch);

                    if (scheduleCounter == 29 ||
                        scheduleCounter == 32 ||
                        scheduleCounter == 34 ||
                        scheduleCounter == 35 || //caused title to appear on next page
                        scheduleCounter == 54 ||
                        scheduleCounter == 39)//green - blue - space to red
                        slo.Y = slo.Y + 3;
                }
                // All three domestic schedule pages get the same title after the loop.
                this.document.Pages[3].Graphics.DrawString("Condition Report Inspection Schedule for Domestic and Similar Premises with up to 100A Supply", titleHelveticaSmaller, customBrush,
                    35, 86);
                this.document.Pages[4].Graphics.DrawString("Condition Report Inspection Schedule for Domestic and Similar Premises with up to 100A Supply", titleHelveticaSmaller, customBrush,
                    35, 86);
                this.document.Pages[5].Graphics.DrawString("Condition Report Inspection Schedule for Domestic and Similar Premises with up to 100A Supply", titleHelveticaSmaller, customBrush,
                    35, 86);

                // The schedule inspector's name, date and signature go at Y 536, with a two-line
                // box for names over 20 characters, as on the declaration page.
                slo.X = 66;
                slo.Y = 536;
                slo.Width = 90;
                slo.Height = 10;
                if (certificate.certificate_details.schedule_eng != null)
                {
                    if (certificate.certificate_details.schedule_eng.name.Length > 20)
                    {
                        slo.Height = 20;
                        slo.Y = 532;
                    }
                    DrawString(certificate.certificate_details.schedule_eng.name);
                }
                else
                    DrawString("");
                slo.Y = 536;
                slo.Height = 10;
                slo.X = 214;
                slo.Width = 46;
                DrawString(certificate.certificate_details.schedule_date.ToString("dd/MM/yyyy"));
                // X 440 is used only for the "N/A" text; the image position is fixed.
                slo.X = 440;
                if (certificate.certificate_details.schedule_eng != null)
                {
                    if (!string.IsNullOrEmpty(certificate.certificate_details.schedule_eng.signature_url))
                    {
                        // The signature image goes on PageNo as the loop left it. That is page 5
                        // only when the list reached item 74; a shorter list leaves PageNo at 3 or
                        // 4.
                        MemoryStream sig = new MemoryStream(certificate.certificate_details.schedule_eng.signature_bytes);


                        try
                        {
                            PdfPngImage image = new PdfPngImage(sig);
                            this.document.Pages[PageNo].Graphics.DrawImage(image, 335, 510, 225, 35);//signature
                        }
                        catch
                        {
                            sig.Position = 0;
                            PdfJpegImage image = new PdfJpegImage(sig);
                            this.document.Pages[PageNo].Graphics.DrawImage(image, 335, 510, 225, 35);//signature
                        }
                    }
                    else
                        DrawString("N/A");
                }
                else
                    DrawString("N/A");
            }
            else
            {
                // The non-domestic loop uses the same step mechanics as the domestic one with a
                // 157 row map. PageNo and Y are reset here, although the outer code already set
                // the same values.
                int scheduleCounter = 0;
                PageNo = 3;
                slo.Width = 110;
                slo.Y = 170.3;
                foreach (schedule_item sch in certificate.schedules)
                {
                    scheduleCounter++;
                    slo.X = 419;
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                    // Item 157 has its result drawn at a fixed Y of 689; the heading branch, which
                    // covers items above 155, then skips its normal draw.
                    if (scheduleCounter == 157)
                    {
                        double originalY = slo.Y;
                        slo.X = 419;
                        slo.Y = 689;

                        DrawScheduleResult(slo.X, slo.Y, sch);
                        slo.Y = originalY + 7;
                    }
                    // Item 158 is free text. Its comment is written with overflow to a
                    // continuation page under the given title, and the loop ends there. The
                    // null-conditional access passes null when the item or its result is missing.
                    if (scheduleCounter > 157)
                    {
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        slo.X = 60;
                        slo.Width = 350;
                        slo.Height = 40;
                        DrawStringWithPossibleContinuation(sch?.result?.comment, "OTHER PART 7 SPECIAL INSTALLATIONS OR LOCATIONS Continuation", 40, false);
                        break;
                    }

                    // Reaching items 43, 83 and 123 moves to pages 4, 5 and 6, and Y restarts at
                    // 170.
                    if (scheduleCounter == 43 || scheduleCounter == 83 || scheduleCounter == 123)
                    {
                        PageNo += 1;
                        slo.Y = 170;
                    }

                    // Heading rows get a 14.2 step and no draw. Items above 155 are included, so
                    // item 156 is never drawn.
                    if (scheduleCounter == 1 ||
                        scheduleCounter == 127 ||
                        scheduleCounter == 132 ||
                        scheduleCounter == 135 ||
                        scheduleCounter == 142 ||
                        scheduleCounter == 105 ||
                        scheduleCounter == 114 ||
                        scheduleCounter == 113 ||
                        scheduleCounter == 121 ||
                        scheduleCounter == 95 ||
                        scheduleCounter == 8 ||
                        scheduleCounter == 11 ||
                        scheduleCounter == 28 ||
                        scheduleCounter == 53 ||
                        scheduleCounter == 81 ||
                        scheduleCounter == 12 ||
                        scheduleCounter == 147 ||
                        scheduleCounter > 155)//blue
                    {
                        slo.Y = slo.Y + 14.2;
                        continue;
                    }
                    else if (scheduleCounter == 22 ||
                        scheduleCounter == 68||
                        scheduleCounter == 92 ||
                        scheduleCounter == 101)//green - blue - space to red
                    {
                        // These positions are taller heading rows: Y moves by 22 and nothing is
                        // drawn.
                        slo.Y = slo.Y + 22;
                        continue;
                    }
                    if (scheduleCounter == 95 ||
                        scheduleCounter == 63 ||
                        scheduleCounter == 96)
                    {
                        // Items 63 and 96 are nudged down by 1.4 in addition to their normal step.
                        slo.Y = slo.Y + 1.4;
                    }
                    if (scheduleCounter == 13 ||
                        scheduleCounter == 144 ||
                        scheduleCounter == 141 ||
                        scheduleCounter == 120 ||
                        scheduleCounter == 94 ||
                        scheduleCounter == 49 ||
                        scheduleCounter == 60 ||
                        scheduleCounter == 62 ||
                        scheduleCounter == 66 ||
                        scheduleCounter == 70 ||
                        scheduleCounter == 77 ||
                        scheduleCounter == 87)//green - blue - space to red
                    {
                        // These items get a 19 step before the row instead of 14.2.
                        slo.Y = slo.Y + 19;
                    }
                    else
                        slo.Y = slo.Y + 14.2;
                    DrawScheduleResult(slo.X, slo.Y, sch);

                    DrawScheduleComments(sch);

                    // The items that stepped by 19 get 3 more after drawing, which gives the
                    // taller spacing on both sides of those rows.
                    if (scheduleCounter == 22 ||
                        scheduleCounter == 13 ||
                        scheduleCounter == 144 ||
                        scheduleCounter == 141 ||
                        scheduleCounter == 120 ||
                        scheduleCounter == 94 ||
                        scheduleCounter == 49 ||
                        scheduleCounter == 60 ||
                        scheduleCounter == 62 ||
                        scheduleCounter == 66 ||
                        scheduleCounter == 70 ||
                        scheduleCounter == 77 ||
                        scheduleCounter == 87)//green - blue - space to red
                        slo.Y = slo.Y + 3;
                }
                // The non-domestic schedule signer block sits lower, at Y 775. It uses the same
                // two-line rule for names over 20 characters.
                slo.X = 66;
                slo.Y = 775;
                slo.Width = 90;
                slo.Height = 10;
                if (certificate.certificate_details.schedule_eng != null)
                {
                    if (certificate.certificate_details.schedule_eng.name.Length > 20)
                    {
                        slo.Height = 20;
                        slo.Y = 771;
                    }
                    DrawString(certificate.certificate_details.schedule_eng.name);
                }
                else
                    DrawString("");
                slo.Height = 10;
                slo.Y = 775;
                slo.X = 214;
                slo.Width = 46;
                DrawString(certificate.certificate_details.schedule_date.ToString("dd/MM/yyyy"));
                // X 336 is used only for the "N/A" text. The image goes at 335,748.5 on whatever
                // PageNo the loop ended on, which is 6 when the list reached item 123.
                slo.X = 336;
                if (certificate.certificate_details.schedule_eng != null)
                {
                    if (!string.IsNullOrEmpty(certificate.certificate_details.schedule_eng.signature_url))
                    {
                        MemoryStream sig = new MemoryStream(certificate.certificate_details.schedule_eng.signature_bytes);


                        try
                        {
                            PdfPngImage image = new PdfPngImage(sig);
                            this.document.Pages[PageNo].Graphics.DrawImage(image, 335, 748.5, 225, 38);//signature
                        }
                        catch
                        {
                            sig.Position = 0;
                            PdfJpegImage image = new PdfJpegImage(sig);
                            this.document.Pages[PageNo].Graphics.DrawImage(image, 335, 748.5, 225, 38);//signature
                        }
                    }
                    else
                        DrawString("N/A");
                }
                else
                    DrawString("N/A");
                // All four non-domestic schedule pages get the same title.
                this.document.Pages[3].Graphics.DrawString("Condition Report Inspection Schedule for Commercial and Similar Premises with over 100A Supply", titleHelveticaSmaller, customBrush,
                    35, 86);
                this.document.Pages[4].Graphics.DrawString("Condition Report Inspection Schedule for Commercial and Similar Premises with over 100A Supply", titleHelveticaSmaller, customBrush,
                    35, 86);
                this.document.Pages[5].Graphics.DrawString("Condition Report Inspection Schedule for Commercial and Similar Premises with over 100A Supply", titleHelveticaSmaller, customBrush,
                    35, 86);
                this.document.Pages[6].Graphics.DrawString("Condition Report Inspection Schedule for Commercial and Similar Premises with over 100A Supply", titleHelveticaSmaller, customBrush,
                    35, 86);
            }
            

            // PageNo is set to 6 for domestic reports or 7 otherwise before the queued text is
            // written, so the continuation calls start from that index.
            if (IsDomestic)
                PageNo = 6;
            else
                PageNo = 7;


            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            // Text queued by earlier calls is written out here under its stored title, as key,
            // with alignment forced back to left after the right-aligned and centred blocks above.
            foreach (string img in StoredAdditionalText.Keys)
            {
                AddStringToConinuationPage(StoredAdditionalText[img], img);
            }


            //append paper with guidance or images
            MemoryStream images = new MemoryStream(Convert.FromBase64String(PDFTemplates.EICRGuidance));
                // The guidance template is appended after every other page, so it is always the
                // final page.
                document.AppendFile(images);

            //guidance page
            PageNo = document.Pages.Count() -1;
            // PageNo points at the last page, the guidance page just appended, and totalPages is
            // refreshed to include it.
            totalPages = document.Pages.Count();

            //last page
            this.document.Pages[PageNo].Graphics.DrawString("Guidance for Recipient", titleHelvetica, customBrush,
                                 35, 88);
            slo.Y = 556;
            slo.X = 346;
            slo.Width = 200;
            // The guidance page repeats the inspection date at 346,556 in a 200 wide box.
            DrawString(certificate.certificate_details.inspection_date.ToString("dd/MM/yyyy"));//inspection date

            // A NextDate set to anything other than DateTime.MinValue is printed as a date.
            // Otherwise the free-text next_inspection value is used.
            if(certificate.certificate_details.NextDate != DateTime.MinValue)
            {
                slo.Y = 578;
                DrawString(certificate.certificate_details.NextDate.ToString("dd/MM/yyyy"));//recommeded next inspection
            }
            else
            {
                slo.Y = 578;
                //resize and move it to touch two lines

                if (certificate.certificate_details.next_inspection.Length > 20)
                {
                    // Text longer than 20 characters gets a 90 by 30 box raised by 4 units so it
                    // can wrap over two lines. Height and Width are restored afterwards.
                    slo.Y = 574;
                    double originalHeight = slo.Height;
                    double originalWidth = slo.Width;
                    slo.Height = 30;
                    slo.Width = 90;
                    DrawString(certificate.certificate_details.next_inspection);//recommeded next inspection
                    slo.Height = originalHeight;
                    slo.Width = originalWidth;
                }
                else
                    DrawString(certificate.certificate_details.next_inspection);//recommeded next inspection
            }

            slo.Y = 598;
            // The certificate reference is printed only when job_no is non-empty.
            if(!string.IsNullOrEmpty(certificate.job_no))
                DrawString(certificate.job_no.ToString());//certificate reference
            slo.X = 164;
            slo.Y = 610;
            slo.Width = 266;



            // The contractor's details are printed only when a contractor exists. The left column
            // holds name and address from Y 620, using the same address joining as the declaration
            // page.
            if (certificate.con_inspection != null)
            {
                slo.X = 164;
                slo.Y = 620;
                slo.Width = 266;
                DrawString(certificate.con_inspection.name);//company name
                slo.Y = 630;
                DrawString(certificate.con_inspection.address1);//company address
                slo.Y = 640;

                string addr = "";
                if (!string.IsNullOrEmpty(certificate.con_inspection.address2))
                    addr = certificate.con_inspection.address2;
                if (!string.IsNullOrEmpty(certificate.con_inspection.address3))
                {
                    addr = addr + ", " + certificate.con_inspection.address3;
                    if (addr.StartsWith(", "))
                        addr = addr.Substring(2);
                }
                if (!string.IsNullOrEmpty(addr))
                {
                    DrawString(addr);//company address2
                    slo.Y += 10;
                }
                string addr2 = certificate.con_inspection.town;
                if (!string.IsNullOrEmpty(certificate.con_inspection.county))
                    addr2 = addr2 + ", " + certificate.con_inspection.county;
                addr2 = addr2 + ", " + certificate.con_inspection.postcode;
                DrawString(addr2);//company address town


                // The right column reuses the same 266 wide box with right alignment, so its lines
                // sit against the right edge while the left column's lines are already drawn in
                // the same space.
                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;
                slo.X = 164;
                slo.Y = 620;
                slo.Width = 266;
                DrawString(certificate.con_inspection.governing_body);//governing body
                slo.Y = 630;
                // The branch number line is drawn only when present, and pushes the enrolment
                // number down 10. For example, with a branch the enrolment number lands at Y 640,
                // and without one at 630.
                if (!string.IsNullOrEmpty(certificate.con_inspection.branch_no))
                {
                    DrawString("Branch No: " + certificate.con_inspection.branch_no.ToString());//branch no
                    slo.Y += 10;
                }

                if (!string.IsNullOrEmpty(certificate.con_inspection.enrolment_no))
                    DrawString("Enrolment No: " + certificate.con_inspection.enrolment_no);//enrolment no

                // The governing body images are drawn at 429,651, and only when a contractor
                // exists.
                DrawGoverningBodyImages(429, 651, certificate);
            }

            // The QR code is drawn whether or not a contractor exists.
            DrawQRCode();

            //headers
            PageHeaders("Electrical Installation Condition Report", "Issued in accordance with British Standard BS 7671 - Requirements for Electrical Installations", "Certificate Reference: " + certificate.job_no, certificate, customBrush, true);

            // The watermark test is case-insensitive through ToLower: any casing of "no watermark"
            // skips DrawWaterMark, and any other value is passed to it as the text.
            if (Watermark.ToLower() != "no watermark")
            {
                DrawWaterMark(Watermark);
            }

            // Every page's graphics are compressed and closed once, after all drawing and headers
            // are done.
            for(int i = 0; i < document.Pages.Count(); i++)
            {
                document.Pages[i].Graphics.CompressAndClose();
            }

            // The finished document is saved into a new MemoryStream, separate from the template
            // stream it was built from.
            MemoryStream FinalStream = new MemoryStream();
            this.document.Save(FinalStream, true);


            // The caller receives the stream holding the saved document.
            return FinalStream;
        }
    }
}
