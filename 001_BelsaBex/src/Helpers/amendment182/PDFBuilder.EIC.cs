/*
 * Builds the Electrical Installation Certificate PDF and returns it as a new MemoryStream. It
 * loads the main template and appends the coloured schedule template chosen by PDF_COLOR. It adds
 * the board and additional-supply pages, then fills sections A to O by writing fields at fixed
 * coordinates on pages 0 to 4. After that it adds associated images and the guidance page, then
 * headers, a watermark and continuation sheets. Most drawing goes through the shared size box and
 * the PageNo field, so each field's position must be set before its DrawString call. The graphics
 * of every page are closed before the document is saved.
 */
using Microsoft.Maui.Controls.Shapes;
using BelsaBex.Models;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using static System.Net.Mime.MediaTypeNames;
using AutoMapper;

namespace BelsaBex.Helpers.amendment182;

public partial class PDFBuilder
{
    public async Task<MemoryStream> CreateEIC(certificate certificate, PdfBrush customBrush)
    {
        Stream templateStream = await TemplateManager.GetFile("EIC_Main.pdf");
        // The shared document field is replaced on each call, so every helper called later draws
        // into this new document.
        document = new PdfFixedDocument(templateStream);
        templateStream.Dispose();

        // Any PDF_COLOR other than exactly "BLUE", "PURPLE" or "RED" falls to the green schedule,
        // including lower-case spellings and null.
        Stream eic_color_template;
        switch (PDF_COLOR)
        {
            case "BLUE":
                eic_color_template = await TemplateManager.GetFile("EIC_Schedule_Blue.pdf");
                break;
            case "PURPLE":
                eic_color_template = await TemplateManager.GetFile("EIC_Schedule_Purple.pdf");
                break;
            case "RED":
                eic_color_template = await TemplateManager.GetFile("EIC_Schedule_Red.pdf");
                break;
            default:
                eic_color_template = await TemplateManager.GetFile("EIC_Schedule_Green.pdf");
                break;
        }

        // Appending the schedule template places its pages after the main form, which is why the
        // schedule of inspections is later addressed as page 4.
        document.AppendFile(eic_color_template);
        eic_color_template.Dispose();

        // Sets the default brush, font and alignment that the DrawString helpers use; section
        // titles are drawn separately with customBrush.
        appearance.Brush = brush;
        appearance.Font = helvetica;
        size.HorizontalAlign = PdfStringHorizontalAlign.Left;
        size.VerticalAlign = PdfStringVerticalAlign.Baseline;

        // The board pages are drawn while PageNo points at page 4, the first schedule page, before
        // any of sections A to O are filled.
        PageNo = 4;

        #region Additional Supply Details
        size.Y = 293;
        // totalPages is captured before the board and supply pages are drawn and recounted
        // afterwards, so it reflects any pages those calls added.
        totalPages = document.Pages.Count();
        await DrawBoardsPage(size.Y, certificate, customBrush);

        // Additional supplies are numbered from 1 in list order, and that number is passed to each
        // supply page.
        int addcount = 1;
        foreach (supply addon in certificate.additional_supplies) {
            await DrawAdditionalSupplyPage(addon, addcount);
            addcount++;
        }
        #endregion

        //begin EIC FORM
        totalPages = document.Pages.Count();

        #region A & B DETAILS OF THE CLIENT AND INSTALLATION ADDRESS
        // Sections A to D go on the first page; from here on, PageNo picks the page that
        // DrawString writes to.
        PageNo = 0;
        document.Pages[PageNo].Graphics.DrawString("A. DETAILS OF THE CLIENT", titleHelvetica, customBrush, 35, 86);
        document.Pages[PageNo].Graphics.DrawString("B. INSTALLATION ADDRESS", titleHelvetica, customBrush, 315, 86);

        // The installation address box starts at X 315 and is 245 wide, and each address line sits
        // 10 points below the last, from Y 138 to Y 168.
        size.X = 315;
        size.Y = 138;
        size.Width = 245;
        size.Height = 10;

        // When the client is also the installation, only "As Client" is written and none of the
        // address lines are drawn.
        if (certificate.ClientIsInstallationBool) {
            DrawString("As Client");
        } else if (certificate.installation != null) {
            string address1 = certificate.installation.address1;

            DrawString(address1);
            size.Y = 148;

            string address23 = "";
            string town = "";
            string county = "";
            if (!string.IsNullOrEmpty(certificate.installation.address2)) {
                address23 = certificate.installation.address2;
            }

            // Joining with ", " and then trimming a leading ", " means an empty address2 gives
            // just address3; for example "" and "Mill Lane" give "Mill Lane".
            if (!string.IsNullOrEmpty(certificate.installation.address3)) {
                address23 = address23 + ", " + certificate.installation.address3;
                if (address23.StartsWith(", ")) {
                    address23 = address23.Substring(2);
                }
            }

            county = certificate.installation.county;
            town = certificate.installation.town;

            // The three checks move later lines up over empty ones. With no address2 or address3,
            // town "Leeds" and county "Yorks", the lines become "Leeds", "Yorks" and " ", so no
            // blank line is left between the address lines.
            if (string.IsNullOrEmpty(county)) {
                county = " ";
            }
            if (string.IsNullOrEmpty(town)) {
                town = county;
                county = " ";
            }
            if (string.IsNullOrEmpty(address23)) {
                address23 = town;
                town = county;
                county = " ";
            }

            DrawString(address23);
            size.Y = 158;
            DrawString(town);
            size.Y = 168;
            DrawString(county);
            // The postcode is drawn on the same line as the county but right-aligned in the
            // 245-wide box, so it sits at the right edge; alignment is then set back to left.
            size.HorizontalAlign = PdfStringHorizontalAlign.Right;
            DrawString(certificate.installation.postcode);
            size.HorizontalAlign = PdfStringHorizontalAlign.Left;
        } else {
            // When the client is not the installation and no installation record exists, the box
            // shows "N/A".
            DrawString("N/A");
        }

        if (certificate.client != null) {
            // The client block reuses the installation box height, moving only X and Width to the
            // left-hand column.
            size.X = 38;
            size.Y = 138;
            size.Width = 245;
            DrawString(certificate.client.name);
            size.Y = 148;
            DrawString(certificate.client.address1);
            size.Y = 158;
            string address23 = "";
            string town = "";
            string county = "";
            if (!string.IsNullOrEmpty(certificate.client.address2))
            {
                address23 = certificate.client.address2;
            }
            if (!string.IsNullOrEmpty(certificate.client.address3))
            {
                address23 = address23 + ", " + certificate.client.address3;
                if (address23.StartsWith(", "))
                {
                    address23 = address23.Substring(2);
                }
            }


            // The town is joined onto the address line, because the bottom line is rebuilt below.
            county = certificate.client.county;
            // With address2 "Flat 2" and town "York", this line becomes "Flat 2, York"; with no
            // address2 or address3 it is just "York".
            if (!string.IsNullOrEmpty(certificate.client.town))
            {
                address23 = address23 + ", " + certificate.client.town;
                if (address23.StartsWith(", "))
                {
                    address23 = address23.Substring(2);
                }
            }
            // town is set to a single space rather than an empty string, so of the shuffle below
            // only the empty-address23 case can change what is drawn, and town is rebuilt before
            // it is used.
            town = " ";

            if (string.IsNullOrEmpty(county))
            {
                county = " ";
            }
            if (string.IsNullOrEmpty(town))
            {
                town = county;
                county = " ";
            }
            if (string.IsNullOrEmpty(address23))
            {
                address23 = town;
                town = county;
                county = " ";
            }

            DrawString(address23);
            size.Y = 168;
            // The bottom line joins county and postcode, for example "N Yorks, YO1", or shows only
            // the postcode when there is no county.
            if (!string.IsNullOrEmpty(certificate.client.county))
            {
                town = certificate.client.county;
                town = town + ", " + certificate.client.postcode;
            }
            else
            {
                town = certificate.client.postcode;
            }
            DrawString(town);

        }
        #endregion



        #region C Details Extent Of The Installation
        document.Pages[PageNo].Graphics.DrawString("C. DESCRIPTION AND EXTENT OF THE INSTALLATION", titleHelvetica, customBrush, 35, 211);

        // Premises description is a single line; the next field uses a 40-high box because the
        // extent text may run to several lines.
        size.X = 92;
        size.Y = 255.5;
        size.Width = 465;
        DrawString(certificate.certificate_details.premises_description);

        size.X = 38;
        size.Y = 290;
        size.Width = 520;
        size.Height = 40;
        // Long text fields go through DrawStringWithPossibleContinuation with the box height and a
        // section heading instead of plain DrawString.
        DrawStringWithPossibleContinuation(certificate.certificate_details.installation_extent, "C. EXTENT OF THE INSTALLATION COVERED BY THE CERTIFICATE", size.Height);

        size.X = 102;
        size.Y = 350;
        // eic_type and labc_no share Y 350; only X, Width and Height change, and the height is put
        // back to 10 for the single-line field.
        DrawString(certificate.certificate_details.eic_type);

        size.X = 500;
        size.Width = 60;
        size.Height = 10;
        DrawString(certificate.certificate_details.labc_no);
        #endregion



        #region D Design Details Of Departures From Standards
        document.Pages[PageNo].Graphics.DrawString("D. FOR DESIGN", titleHelvetica, customBrush, 35, 392);
        size.X = 172;
        size.Y = 447;
        // The edition year and the amendment month/year are drawn small and centred in the same
        // 245-wide box; alignment is returned to left for the fields that follow.
        size.HorizontalAlign = PdfStringHorizontalAlign.Center;
        DrawSmallString("2018");
        size.X = 244;
        DrawSmallString(AbbrMonth(certificate.amended_to_month) + " " + certificate.amended_to_year);
        size.HorizontalAlign = PdfStringHorizontalAlign.Left;



        size.X = 38;
        size.Y = 484;
        size.Width = 520;
        size.Height = 40;
        DrawStringWithPossibleContinuation(certificate.design_departures, "D. Design Details of Departures", size.Height);

        size.Y = 548;
        size.Height = 40;
        DrawStringWithPossibleContinuation(certificate.design_exceptions, "D. Design Details of Permitted Exceptions", size.Height);

        //risk assessment (tick swap)
        if (certificate.certificate_details.risk_assessment == "Yes")
        {
            size.X = 135;
            size.Y = 595;
            size.Width = 215;
            size.Height = 15;

            DrawTick(size.X, size.Y, 15, 15);
        }
        else
        {
            size.X = 135;
            size.Y = 600;
            size.Width = 215;
            size.Height = 10;
            DrawString(certificate.certificate_details.risk_assessment);
        }

        //sig
        size.Height = 10;
        if (certificate.eng_design1 != null)
        {
            // Whether a signature is drawn depends on signature_url, but the image itself is read
            // from signature_bytes.
            if (!string.IsNullOrEmpty(certificate.eng_design1.signature_url))
            {
                MemoryStream imgstream = new MemoryStream(certificate.eng_design1.signature_bytes);
                try
                {
                    PdfPngImage pdfimg = new PdfPngImage(imgstream); //normally works with signature other sources have had this fail down the line
                    document.Pages[PageNo].Graphics.DrawImage(pdfimg, 38, 655, 238, 37);
                }
                catch
                {
                    // The stream is rewound because the failed PNG read may have moved its
                    // position; if the JPEG read also throws, nothing here catches it and the
                    // whole build fails.
                    imgstream.Position = 0;
                    PdfJpegImage pdfimg = new PdfJpegImage(imgstream); //if png fails try jpg
                    document.Pages[PageNo].Graphics.DrawImage(pdfimg, 38, 655, 238, 37);

                }
                // The stream is disposed only after DrawImage, because the image object was built
                // from it.
                imgstream.Dispose();

            }
            else
            {
                // A designer record without a signature, or no designer at all, gets "N/A" where
                // the signature image would go.
                size.X = 38;
                size.Y = 657;
                DrawString("N/A");
            }
        }
        else
        {
            size.X = 38;
            size.Y = 657;
            DrawString("N/A");
        }

        if (certificate.eng_design2 != null)
        {
            if (!string.IsNullOrEmpty(certificate.eng_design2.signature_url))
            {
                MemoryStream imgstream = new MemoryStream(certificate.eng_design2.signature_bytes);
                try
                {
                    PdfPngImage pdfimg = new PdfPngImage(imgstream); //normally works with signature other sources have had this fail down the line
                    document.Pages[PageNo].Graphics.DrawImage(pdfimg, 38, 719, 238, 37);
                }
                catch
                {
                    imgstream.Position = 0;
                    PdfJpegImage pdfimg = new PdfJpegImage(imgstream); //if png fails try jpg
                    document.Pages[PageNo].Graphics.DrawImage(pdfimg, 38, 719, 238, 37);

                }
                imgstream.Dispose();
            }
            else
            {
                size.X = 38;
                size.Y = 720;
                DrawString("N/A");
            }
        }
        else
        {
            size.X = 38;
            size.Y = 720;
            DrawString("N/A");
        }

        //name and dates
        if (certificate.eng_design1 != null && !string.IsNullOrEmpty(certificate.eng_design1.name))
        {
            size.X = 339;
            size.Y = 659.5;
            size.Width = 155;
            DrawString(certificate.eng_design1.name);
            size.Y = 683;
            size.Width = 55;
            // The slash in the custom format "dd/MM/yyyy" is the current culture's date separator,
            // so the separator can differ between machines.
            DrawString(certificate.design1_date.ToString("dd/MM/yyyy"));
        }
        else
        {
            // The empty-string branch still sets X 339 and Width 155, because the second designer
            // block below sets only Y and Width and relies on X being left at 339.
            size.X = 339;
            size.Y = 659.5;
            size.Width = 155;
            DrawString("");
            size.Y = 683;
            DrawString("");
        }

        if (certificate.eng_design2 != null && !string.IsNullOrEmpty(certificate.eng_design2.name))
        {
            // X is not set here; it carries over as 339 from the first designer block above.
            size.Y = 723;
            size.Width = 155;
            DrawString(certificate.eng_design2.name);
            size.Y = 746;
            size.Width = 55;
            DrawString(certificate.design2_date.ToString("dd/MM/yyyy"));

        }
        else
        {
            size.Y = 723;
            DrawString("");
            size.Y = 746;
            DrawString("");
        }
        #endregion



        #region E Construction Details Of Departures From Standards
        // Sections E, F and G are all drawn on the second page.
        PageNo = 1;
        document.Pages[PageNo].Graphics.DrawString("E. FOR CONSTRUCTION", titleHelvetica, customBrush, 35, 86);

        // The construction section centres the edition and amendment text at its own X positions
        // (100 and 173), which differ from those used in section D.
        size.X = 100;
        size.Y = 140;
        size.Width = 200;
        size.HorizontalAlign = PdfStringHorizontalAlign.Center;
        DrawSmallString("2018");
        size.X = 173;
        DrawSmallString(AbbrMonth(certificate.amended_to_month) + " " + certificate.amended_to_year);
        size.HorizontalAlign = PdfStringHorizontalAlign.Left;



        size.X = 38;
        size.Y = 178;
        size.Width = 520;
        size.Height = 40;
        DrawStringWithPossibleContinuation(certificate.construction_departures, "E. Construction Details of Departures Continuation", size.Height);

        //sig
        if (certificate.eng_construction != null)
        {
            size.X = 337;
            size.Y = 267;
            size.Width = 155;
            size.Height = 10;
            // The constructor's name and date are drawn before the signature image, and the image
            // goes in the left column at the same height.
            DrawString(certificate.eng_construction.name);
            size.Y = 290;
            size.Width = 58;
            DrawString(certificate.construction_date.ToString("dd/MM/yyyy"));
        }
        else
        {
            size.X = 337;
            size.Y = 267;
            DrawString("");
            size.Y = 290;
            DrawString("");
        }
        if (certificate.eng_construction != null)
        {
            if (!string.IsNullOrEmpty(certificate.eng_construction.signature_url))
            {
                MemoryStream imgstream = new MemoryStream(certificate.eng_construction.signature_bytes);
                try
                {
                    PdfPngImage pdfimg = new PdfPngImage(imgstream); //normally works with signature other sources have had this fail down the line
                    document.Pages[PageNo].Graphics.DrawImage(pdfimg, 38, 263, 238, 37);
                }
                catch
                {
                    imgstream.Position = 0;
                    PdfJpegImage pdfimg = new PdfJpegImage(imgstream); //if png fails try jpg
                    document.Pages[PageNo].Graphics.DrawImage(pdfimg, 38, 263, 238, 37);

                }
                imgstream.Dispose();
            }
            else
            {
                // For construction and inspection, a missing signature leaves the field empty
                // rather than writing "N/A" as the design section does.
                size.X = 38;
                size.Y = 263;
                DrawString("");
            }
        }
        else
        {
            size.X = 38;
            size.Y = 263;
            DrawString("");
        }
        #endregion



        #region F Inspection Details Of Departures From Standards
        document.Pages[PageNo].Graphics.DrawString("F. FOR INSPECTION AND TESTING", titleHelvetica, customBrush, 35, 337);
        // The inspection section repeats the construction layout 262 points lower, with its own
        // centring positions for the edition text.
        size.X = 119;
        size.Y = 391;
        size.Width = 200;
        size.HorizontalAlign = PdfStringHorizontalAlign.Center;
        DrawSmallString("2018");
        size.X = 191;
        DrawSmallString(AbbrMonth(certificate.amended_to_month) + " " + certificate.amended_to_year);
        size.HorizontalAlign = PdfStringHorizontalAlign.Left;

        size.X = 38;
        size.Y = 435;
        size.Width = 520;
        size.Height = 40;
        DrawStringWithPossibleContinuation(certificate.inspection_departures, "F. Inspection Details Of Departures Continuation", size.Height);

        if (certificate.eng_inspection1 != null)
        {
            size.X = 338;
            size.Y = 529;
            size.Width = 155;
            size.Height = 10;
            DrawString(certificate.eng_inspection1.name);
            size.Y = 552;
            size.Width = 58;
            DrawString(certificate.inspection1_date.ToString("dd/MM/yyyy"));
        }
        else
        {
            size.X = 337;
            size.Y = 529;
            // Height is reset in this branch too, because Height may still be 40 from the
            // departures box above.
            size.Height = 10;
            DrawString("");
            size.Y = 552;
            DrawString("");
        }
        if (certificate.eng_inspection1 != null)
        {
            if (!string.IsNullOrEmpty(certificate.eng_inspection1.signature_url))
            {
                MemoryStream imgstream = new MemoryStream(certificate.eng_inspection1.signature_bytes);
                try
                {
                    PdfPngImage pdfimg = new PdfPngImage(imgstream); //normally works with signature other sources have had this fail down the line
                    document.Pages[PageNo].Graphics.DrawImage(pdfimg, 38, 525, 238, 37);
                }
                catch
                {
                    imgstream.Position = 0;
                    PdfJpegImage pdfimg = new PdfJpegImage(imgstream); //if png fails try jpg
                    document.Pages[PageNo].Graphics.DrawImage(pdfimg, 38, 525, 238, 37);

                }
                imgstream.Dispose();
            }
            else
            {
                size.X = 38;
                size.Y = 525;
                DrawString("");
            }
        }
        else
        {
            size.X = 38;
            size.Y = 525;
            DrawString("");
        }
        #endregion



        #region G Next Inspection - There appears to be no 'if null' here
        document.Pages[PageNo].Graphics.DrawString("G. NEXT INSPECTION", titleHelvetica, customBrush, 35, 600.00);

        size.X = 37;
        size.Y = 655;
        size.Width = 518;
        // next_inspection is written as text straight from the certificate details.
        DrawString(certificate.certificate_details.next_inspection);
        #endregion


        #region H
        PageNo = 2;
        // titleHelvetica is a shared font object, so its size is cut to 12 only for this long
        // heading and set back to 14 before any other title is drawn.
        titleHelvetica.Size = 12;
        document.Pages[PageNo].Graphics.DrawString("H. PARTICULARS OF THE SIGNATORIES TO THE ELECTRICAL INSTALLATION CERTIFICATE", titleHelvetica, customBrush, 35, 87);
        titleHelvetica.Size = 14;
        size.X = 25;
        size.Y = 125;
        // ParticularsLayout receives the starting corner (25, 125) and lays out the signatory
        // details from there.
        ParticularsLayout(size.X, size.Y, certificate);
        #endregion

        #region I
        document.Pages[PageNo].Graphics.DrawString("I. SUPPLY CHARACTERISTICS AND EARTHING ARRANGEMENTS", titleHelvetica, customBrush, 35, 377);
        //row 1
        size.X = 37;//type
        size.Y = 437;
        size.Width = 57;
        DrawString(certificate.main_supply.system_type);
        size.X = 198;//nom vol volts
        size.Y = 429;
        size.Width = 35;
        DrawString(certificate.main_supply.nom_voltage_u);
        size.X = 331;//uo
        size.Y = 419;
        size.Width = 35;
        DrawString(certificate.main_supply.nom_voltage_uo);
        size.X = 467;//protective dev
        size.Width = 94;
        // A protective-device text longer than 20 characters is raised 4 points, to Y 425, so a
        // wrapped second line fits the 20-high box; a null value fails the lifted comparison and
        // stays at Y 429.
        if (certificate.main_supply.protective_device?.Length > 20)
        {
            size.Y = 425;
        }
        else
        {
            size.Y = 429;
        }
        // Height stays 20 from here on through the rest of section I, so later fields in this
        // section also have room for two lines.
        size.Height = 20;
        DrawString(certificate.main_supply.protective_device);

        //row 2
        size.X = 198;//freq
        size.Y = 451;
        size.Width = 35;
        DrawString(certificate.main_supply.nom_frequency);
        size.X = 331;//prospective fault
        size.Y = 441;
        DrawString(certificate.main_supply.prospective_fault);
        size.X = 467;//protective type
        size.Width = 94;
        size.Y = 451;
        DrawString(certificate.main_supply.protective_type);

        //row 3
        size.X = 198;//external earth fault
        size.Y = 473;
        size.Width = 35;
        DrawString(certificate.main_supply.earth_fault);
        size.X = 331;
        size.Y = 463;
        DrawString(certificate.main_supply.number_of_sources);
        size.X = 466;//protective rating
        size.Y = 473;
        size.Width = 86;
        DrawString(certificate.main_supply.protective_rating);

        //row 4
        size.X = 36;//other conductor
        // A null other_conductor counts as length 0; texts of 15 or more characters are raised 2
        // points, to Y 500, to leave room for wrapping.
        if ((certificate.main_supply.other_conductor?.Length ?? 0) < 15)
        {
            size.Y = 502;
        }
        else
        {
            size.Y = 500;
        }
        size.Width = 60;

        size.Height = 20;
        DrawString(certificate.main_supply.other_conductor);

        size.X = 198; //polarity
        size.Y = 494;
        // The tri-state fields map "Yes" to a tick, "No" to a cross and "LIM" to the text LIM; any
        // other value draws an empty string at the same position.
        if (certificate.main_supply.polarity == "Yes")
        {
            DrawTick(size.X + 1, size.Y - 3, 15, 15);
        }
        else if (certificate.main_supply.polarity == "No")
        {
            DrawCross(size.X + 1, size.Y - 3, 15, 15);
        }
        else if (certificate.main_supply.polarity == "LIM")
        {
            DrawString("LIM");
        }
        else
        {
            DrawString("");
        }

        size.X = 329; //rotation
        size.Y = 484;
        if (certificate.main_supply.phase_rotation == "Yes")
        {
            DrawTick(size.X, size.Y - 3, 15, 15);
        }
        else if (certificate.main_supply.phase_rotation == "No")
        {
            DrawCross(size.X, size.Y - 3, 15, 15);
        }
        else if (certificate.main_supply.phase_rotation == "LIM")
        {
            DrawString("LIM");
        }
        else
        {
            DrawString("");
        }
        size.X = 354;//adt supply
        size.Y = 506;
        if (certificate.main_supply.other_supply == "Yes")
        {
            // Only "Yes" gives a tick for an additional supply; any other value, including empty,
            // writes "N/A".
            DrawTick(size.X + 3, size.Y - 5, 15, 15);
        }
        else
        {
            DrawString("N/A");
        }
        size.X = 466;//sc
        size.Y = 495;
        size.Width = 80;
        DrawString(certificate.main_supply.short_circuit);
        #endregion

        #region J
        document.Pages[PageNo].Graphics.DrawString("J. PARTICULARS OF INSTALLATION REFERRED TO IN THE CERTIFICATE", titleHelvetica, customBrush, 35, 543);
        //dets
        size.X = 236;//demand
        size.Y = 587;
        size.Width = 54;
        // Maximum demand and its unit share Y 587 and Width 54; only X moves for the unit.
        DrawString(certificate.main_supply.maximum_demand);
        size.X = 298;//unit
        DrawString(certificate.main_supply.maximum_demand_unit);
        size.X = 442;
        size.Width = 115;
        DrawString(certificate.main_supply.protective_measures);


        //row 1
        size.Height = 20;

        // The facility value must match exactly; both a straight and a typographic apostrophe are
        // accepted for the distributor's facility. The tick and the empty field use Y values about
        // 2 to 4 points apart.
        if (certificate.main_supply.distributors_facility == "Installation earth electrode")
        {
            size.X = 36;//distributors
            size.Y = 617;
            size.Width = 70;
            DrawString("");
            size.X = 36;//installation
            size.Y = 660;
            size.Width = 70;
            DrawTick(size.X, size.Y, 15, 15);
        }
        else if (certificate.main_supply.distributors_facility == "Distributor's Facility" || certificate.main_supply.distributors_facility == "Distributor’s Facility")
        {
            size.X = 36;//distributors
            size.Y = 615;
            size.Width = 70;
            DrawTick(size.X, size.Y, 15, 15);
            size.X = 36;//installation
            size.Y = 664;
            size.Width = 70;
            DrawString("");
        }
        else
        {
            size.X = 36;//distributors
            size.Y = 617;
            size.Width = 70;
            DrawString("");
            size.X = 36;//installation
            size.Y = 664;
            size.Width = 70;
            DrawString("");
        }
        size.X = 231;//electrode type
        size.Y = 644;
        size.Width = 130;
        size.Height = 10;
        DrawString(certificate.main_supply.electrode_type);

        // The height is saved because a long electrode location temporarily takes a 30-high box;
        // for example a 35-character text is drawn at Y 640 rather than 644, and the height then
        // goes back to 10.
        double tempheight = size.Height;
        size.X = 400;//electrode location
        if (certificate.main_supply.electrode_location?.Length >= 30)
        {
            size.Y = size.Y - 4;
            size.Height = 30;
        }
        DrawString(certificate.main_supply.electrode_location);
        size.Height = tempheight;

        size.X = 232;
        size.Y = 668;
        size.Width = 160;
        DrawString(certificate.main_supply.electrode_measurement);
        size.X = 505;
        size.Width = 37;
        DrawString(certificate.main_supply.electrode_resistance);
        #endregion

        #region K
        // Sections K to N go on the fourth page.
        PageNo = 3;
        document.Pages[PageNo].Graphics.DrawString("K. MAIN PROTECTIVE EARTHING AND BONDING CONDUCTORS", titleHelvetica, customBrush, 35, 86);

        //row 1
        size.X = 200; // material
        size.Y = 130;
        size.Width = 60;
        DrawString(certificate.main_supply.earthing_material);
        size.X = 305; //csa
        DrawString(certificate.main_supply.earthing_csa);

        size.Height = 20;
        if (certificate.main_supply.earthing_connection_verified == "Yes")
        {
            // The tick is placed 174 points right of the CSA field, at X 479. LIM is drawn
            // directly in bold at X 478, and the empty case sets X 478 itself; size.X is reset at
            // the resistance field whichever branch runs.
            DrawTick(size.X + 174, size.Y - 4, 15, 15);
        }
        else if (certificate.main_supply.earthing_connection_verified == "No")
        {
            DrawCross(size.X + 174, size.Y - 5, 15, 15);
        }
        else if (certificate.main_supply.earthing_connection_verified == "LIM")
        {
            document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, (size.X + 173), size.Y);
        }
        else
        {
            size.X = 478;
            size.Y = 130;
            DrawString("");
        }

        // The resistance field resets X, Y, Width and Height because the verified-connection
        // branches above leave them differently.
        size.X = 503; //resis
        size.Y = 130;
        size.Width = 30;
        size.Height = 10;
        DrawString(certificate.main_supply.earthing_resistance);

        size.X = 200; // material
        size.Y = 152;
        size.Width = 60;
        DrawString(certificate.main_supply.bonding_material);
        size.X = 305; //csa
        DrawString(certificate.main_supply.bonding_csa);

        size.Height = 20;
        if (certificate.main_supply.bonding_connection_verified == "Yes")
        {
            DrawTick(size.X + 174, size.Y - 4, 15, 15);
        }
        else if (certificate.main_supply.bonding_connection_verified == "No")
        {
            DrawCross(size.X + 174, size.Y - 4, 15, 15);
        }
        else if (certificate.main_supply.bonding_connection_verified == "LIM")
        {
            // The bonding LIM is drawn 1 point lower than the earthing LIM, matching its row at Y
            // 152/153.
            document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, (size.X + 173), size.Y + 1);
        }
        else
        {
            size.X = 478;
            size.Y = 153;
            DrawString("");
        }

        //row 3
        size.X = 102;
        size.Y = 209;//ystart
        size.Height = 20;
        // Each bonding check is a tick or cross followed by its resistance text at Y 211 with
        // height 10. Height goes back to 20 before the next check, and each tick takes Y from the
        // previous resistance field.
        if (certificate.main_supply.water == "Yes")
        {
            DrawTick(size.X, size.Y - 3, 15, 15);
        }
        else if (certificate.main_supply.water == "No")
        {
            DrawCross(size.X, size.Y - 3, 15, 15);
        }
        else if (certificate.main_supply.water == "LIM")
        {
            DrawString("LIM");
        }
        else
        {
            DrawString("");
        }
        size.X = 128;
        size.Width = 33;
        size.Height = 10;
        size.Y = 211;
        DrawString(certificate.main_supply.water_resistance);


        size.Height = 20;
        size.X = 246;//xstart
        // Y is still 211 from the water resistance line, so the gas tick lands at Y 206.
        if (certificate.main_supply.gas == "Yes")
        {
            DrawTick(size.X + 1, size.Y - 5, 15, 15);
        }
        else if (certificate.main_supply.gas == "No")
        {
            DrawCross(size.X + 1, size.Y - 5, 15, 15);
        }
        else if (certificate.main_supply.gas == "LIM")
        {
            DrawString("LIM");
        }
        else
        {
            DrawString("");
        }
        size.X = 272;
        size.Height = 10;
        size.Y = 211;
        DrawString(certificate.main_supply.gas_resistance);
        size.Height = 20;

        size.X = 397;
        if (certificate.main_supply.steel == "Yes")
        {
            DrawTick(size.X + 1, size.Y - 5, 15, 15);
        }
        else if (certificate.main_supply.steel == "No")
        {
            DrawCross(size.X + 1, size.Y - 5, 15, 15);
        }
        else if (certificate.main_supply.steel == "LIM")
        {
            DrawString("LIM");
        }
        else
        {
            DrawString("");
        }
        size.X = 419;
        size.Height = 10;
        size.Y = 211;
        DrawString(certificate.main_supply.steel_resistance);
        size.Height = 20;

        // The second row of checks starts at Y 232; the oil tick then takes Y 233 from the
        // lightning resistance and lands at Y 228.
        size.X = 102;
        size.Y = 232;
        if (certificate.main_supply.lightning == "Yes")
        {
            DrawTick(size.X, size.Y - 4, 15, 15);
        }
        else if (certificate.main_supply.lightning == "No")
        {
            DrawCross(size.X, size.Y - 4, 15, 15);
        }
        else if (certificate.main_supply.lightning == "LIM")
        {
            DrawString("LIM");
        }
        else
        {
            DrawString("");
        }
        size.X = 128;
        size.Height = 10;
        size.Y = 233;
        DrawString(certificate.main_supply.lightning_resistance);
        size.Height = 20;

        size.X = 246;
        if (certificate.main_supply.oil == "Yes")
        {
            DrawTick(size.X + 1, size.Y - 5, 15, 15);
        }
        else if (certificate.main_supply.oil == "No")
        {
            DrawCross(size.X + 1, size.Y - 5, 15, 15);
        }
        else if (certificate.main_supply.oil == "LIM")
        {
            DrawString("LIM");
        }
        else
        {
            DrawString("");
        }
        size.X = 272;
        size.Height = 10;
        size.Y = 233;
        DrawString(certificate.main_supply.oil_resistance);

        //row 5
        size.X = 397;
        // The other-service row has no tick; only the free-text name and its resistance are drawn,
        // at X 397 and 501.
        size.Y = 233;
        size.Width = 90;
        DrawString(certificate.main_supply.other_specify);
        size.X = 501;
        size.Width = 20;
        DrawString(certificate.main_supply.other_resistance);
        #endregion

        #region L
        document.Pages[PageNo].Graphics.DrawString("L. MAIN SWITCH/SWITCH-FUSE/CIRCUIT-BREAKER/RCD", titleHelvetica, customBrush, 35, 275);

        size.X = 103;
        size.Y = 320;
        size.Width = 190;
        DrawString(certificate.main_supply.switch_location);
        size.X = 384;
        size.Y = 315; //shift up
        size.Width = 40;
        // The Y values in section L are not in a single order down the page; each value is placed
        // at its own template cell (for example the device rating at 315 and the current rating at
        // 337).
        DrawString(certificate.main_supply.device_rating);
        size.X = 509;
        size.Y = 326;
        size.Width = 20;
        DrawString(certificate.main_supply.rcd_current);
        size.X = 103;
        size.Y = 341;
        size.Width = 80;
        DrawString(certificate.main_supply.switch_device);
        size.X = 249;
        size.Width = 42;
        DrawString(certificate.main_supply.no_poles);
        size.X = 384;
        size.Y = 390;
        // For "Yes" or "No" the height is raised to 15 only while the mark is drawn, at (395,
        // 385). Any other value is written as text at Y 388.
        if (certificate.main_supply.test_button == "Yes")
        {
            size.Height = 15;
            DrawTick(size.X + 11, size.Y - 5, 15, 15);
            size.Height = 10;
        }
        else if (certificate.main_supply.test_button == "No")
        {
            size.Height = 15;
            DrawCross(size.X + 11, size.Y - 5, 15, 15);
            size.Height = 10;
        }
        else
        {
            size.Y = 388;
            size.X = 384;
            DrawString(certificate.main_supply.test_button);
        }

        size.X = 509;
        size.Y = 347;
        DrawString(certificate.main_supply.rcd_delay);
        size.X = 103;
        size.Y = 362;
        size.Width = 47;
        DrawString(certificate.main_supply.supply_material);
        size.X = 384;
        size.Y = 337;
        size.Width = 40;
        DrawString(certificate.main_supply.current_rating);
        size.Y = 383;
        size.X = 103;
        DrawString(certificate.main_supply.supply_csa);
        size.X = 249;
        size.Y = 362;
        size.Width = 42;
        DrawString(certificate.main_supply.voltage_rating);
        size.X = 509;
        size.Y = 367;
        DrawString(certificate.main_supply.rcd_operating_time);
        size.X = 509;
        size.Y = 389;
        DrawString(certificate.main_supply.rcd_type);
        size.X = 384;
        size.Y = 367;
        DrawString(certificate.main_supply.current_rating_2);
        size.X = 249;
        size.Y = 382; //shift up
        size.Width = 40;
        DrawString(certificate.main_supply.capacity);
        #endregion

        #region M
        document.Pages[PageNo].Graphics.DrawString("M. COMMENTS ON EXISTING INSTALLATION", titleHelvetica, customBrush, 35, 430);

        size.X = 36;
        size.Y = 480;
        size.Width = 522;
        // The comments box is 198 high, far larger than the other multi-line fields, before any
        // continuation is used.
        size.Height = 198;
        DrawStringWithPossibleContinuation(certificate.certificate_details.comments, "M. COMMENTS ON EXISTING INSTALLATION", size.Height);
        #endregion

        #region N
        document.Pages[PageNo].Graphics.DrawString("N. SCHEDULES", titleHelvetica, customBrush, 35, 712);
        size.X = 165;
        size.Y = 754;
        size.Width = 42; //row 1
        size.Height = 10;
        // The board count is written in both schedule cells at Y 754; an empty boards list writes
        // "0".
        DrawString($"{certificate.boards.Count}");
        size.X = 380;// row 2
        size.Y = 754;
        DrawString($"{certificate.boards.Count}");//no of boards
        #endregion



        #region O
        // Section O goes on page 4, the first page of the appended schedule template, where the
        // board pages were also started.
        PageNo = 4; // begin O
        document.Pages[PageNo].Graphics.DrawString("O. SCHEDULE OF INSPECTIONS", titleHelvetica, customBrush, 35, 88);
        size.HorizontalAlign = PdfStringHorizontalAlign.Center;
        size.X = 527;
        size.Y = 170;
        foreach (schedule_item item in certificate.schedules)
        {
            // Y is increased before each row is drawn, so with a 14.2-point pitch the first item
            // sits at 184.2 and the second at 198.4; the rows follow the order of the schedules
            // list.
            size.Y += 14.2;
            DrawScheduleResult(size.X, size.Y, item);
        }
        // Alignment is still centred from the schedule rows, so "PASS" and "NA" are centred at X
        // 100 and 180. It also stays centred for the guidance-page fields below.
        size.X = 100;
        size.Y = 137;
        DrawString("PASS");
        size.X = 180;
        DrawString("NA");
        #endregion



        #region AI

        // PageNo is set to 7 before the associated-images page is drawn, and size.Y still holds
        // the last schedule or PASS position when it is passed in.
        PageNo = 7; // begin AI

        await DrawAssociatedImagesPage(size.Y, customBrush, certificate);

        Stream eic_guidance = await TemplateManager.GetFile("EIC_Guidance.pdf");
        document.AppendFile(eic_guidance);
        eic_guidance.Dispose();

        // The guidance template is appended after the images, so its page is found as the last
        // page rather than by a fixed index.
        PageNo = document.Pages.Count() - 1;
        document.Pages[PageNo].Graphics.DrawString("P. GUIDANCE FOR RECIPIENT", titleHelvetica, customBrush, 35, 88);
        size.X = 280;
        size.Width = 200;

        // DateTime.MinValue marks an unset date, and an unset inspection or next date leaves its
        // guidance field empty.
        if (certificate.certificate_details.inspection_date != DateTime.MinValue)
        {
            size.Y = 750;
            DrawString($"{certificate.certificate_details.inspection_date:dd/MM/yyyy}");
        }
        if (certificate.certificate_details.NextDate != DateTime.MinValue)
        {
            size.Y = 773;
            DrawString($"{certificate.certificate_details.NextDate:dd/MM/yyyy}");
        }
        size.Y = 795.5;
        // The job number is written only when it is not empty; the Y position is set either way.
        if (!string.IsNullOrEmpty(certificate.job_no))
        {
            DrawString(certificate.job_no.ToString());
        }
        #endregion



        // HEADERS
        PageHeaders("ELECTRICAL INSTALLATION CERTIFICATE", "", certificate.job_no, certificate, customBrush);

        #region WATERMARK
        // The comparison ignores case, so any casing of "no watermark" turns the watermark off.
        if (Watermark.ToLower() != "no watermark")
        {
            DrawWaterMark(Watermark);
        }
        #endregion
        //  End of EIC form
        // begin continuation sheets
        foreach (string section in StoredAdditionalText.Keys)
        {
            // Continuation sheets are added after the headers and watermark, one call per stored
            // section heading with that section's text.
            AddStringToConinuationPage(StoredAdditionalText[section], section);
        }

        //close the graphics on all pages to avoid error on second generate
        for (int i = 0; i < document.Pages.Count(); i++) { document.Pages[i].Graphics.CompressAndClose(); }

        // The saved document is returned in a new MemoryStream, and the caller owns that stream.
        MemoryStream final = new MemoryStream();
        document.Save(final, true);

        return final;
    }
}
