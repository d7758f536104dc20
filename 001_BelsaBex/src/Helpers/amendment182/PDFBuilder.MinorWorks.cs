/*
 * Fills a minor works certificate PDF from a certificate model and returns it as a stream. It
 * loads a template, writes Parts 1 and 2 on page 0 and Parts 3 and 4 on page 1, appends a guidance
 * page, and then adds an images page, page headers and an optional watermark before saving. All
 * placement goes through builder state shared with the rest of the partial class: sao holds the
 * font and brush, and slo holds the text box. Each field is written by setting slo's X, Y, Width
 * and Height and then calling a drawing helper, so any slo value stays in effect until it is
 * changed. Because of that, the order of assignments decides where each value lands.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using BelsaBex.Models;
using BelsaBex.Helpers;


namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Builds the whole certificate in one pass: template pages first, then guidance, then
        /// images, headers and watermark, and finally compresses and saves. The template must have
        /// at least two pages, because pages 0 and 1 are indexed directly.
        /// </summary>
        public async Task<MemoryStream> CreateMinorWorks(BelsaBex.Models.certificate certificate, PdfBrush customBrush)
        {
            // The template stream is used only to build the document and is disposed straight
            // after.
            var str = await TemplateManager.GetFile("MW_Main.pdf");

            document = new PdfFixedDocument(str);
            str.Dispose();
            // Records the template's page count before the guidance file is appended, so it does
            // not include the pages added later.
            totalPages = document.Pages.Count;

            // Field text uses the shared default brush and font, while section titles are drawn
            // with customBrush and titleHelvetica instead.
            sao.Brush = brush;
            sao.Font = helvetica;

            document.Pages[0].Graphics.DrawString("PART 1 - DESCRIPTION OF MINOR WORKS", titleHelvetica, customBrush, 35, 88);

            // The alignment and long-word wrapping set here remain in force for every later
            // DrawString call unless they are overridden. With ForceLongWordsWrap, an unbroken
            // string wider than the box still wraps inside Width.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;

            slo.X = 39;
            slo.Y = 136;
            slo.Width = 245;
            slo.Height = 10;
            slo.ForceLongWordsWrap = true;

            //client/installation
            if (certificate.ClientIsInstallationBool)
            {
                // When the client is also the installation, the left address box shows only this
                // label and the address lines stay blank.
                DrawString("As Client");
            }
            else if (certificate.installation != null)
            {
                // Rows are 10 points apart, at Y 136, 146, 156 and 166. Blank rows are closed up
                // by shifting the later values upward.
                string address1 = certificate.installation.address1;

                DrawString(address1);

                slo.Y = 146;

                string address2 = "";
                string postcode = "";
                string townCity = "";
                if (!String.IsNullOrEmpty(certificate.installation.address2))
                {
                    address2 = certificate.installation.address2;
                }

                if (!String.IsNullOrEmpty(certificate.installation.address3))
                {
                    // When address2 is empty, this produces ", Flat 2", and the check below trims
                    // it to "Flat 2". Concatenating a null county or address part yields the same
                    // leading separator, which is stripped in the same way.
                    address2 = address2 + ", " + certificate.installation.address3;

                    if (address2.StartsWith(", "))
                    {
                        address2 = address2.Substring(2);
                    }
                }

                // County and postcode share one row. With an empty county and postcode "AB1 2CD",
                // the result is ", AB1 2CD", which is trimmed to "AB1 2CD". If both are empty, it
                // trims to "", which the next check turns into a single space.
                postcode = certificate.installation.county + ", " + certificate.installation.postcode;

                if (postcode.StartsWith(", "))
                {
                    postcode = postcode.Substring(2);
                }

                townCity = certificate.installation.town;

                if (String.IsNullOrEmpty(postcode))
                {
                    postcode = " ";
                }

                // A missing town pulls the postcode row up one line. For example, with town null
                // and postcode "AB1 2CD", the row at 156 shows "AB1 2CD" and the row at 166 gets a
                // blank space.
                if (String.IsNullOrEmpty(townCity))
                {
                    townCity = postcode;
                    postcode = " ";
                }

                // A second shift for an empty address2. For example, with address2 "", town "Town"
                // and postcode "P1", the rows become "Town" at 146, "P1" at 156 and a blank at
                // 166.
                if (String.IsNullOrEmpty(address2))
                {
                    address2 = townCity;
                    townCity = postcode;
                    postcode = " ";
                }

                DrawString(address2);

                slo.Y = 156;

                DrawString(townCity);

                slo.Y = 166;

                DrawString(postcode);

            }
            else
            {
                DrawString("N/A");
            }

            // The client box in the right column has only four rows: name, address1, address2 and
            // one combined town, county and postcode line.
            if (certificate.client != null)
            {
                slo.X = 312;
                slo.Y = 136;
                slo.Width = 245;

                DrawString(certificate.client.name);

                slo.Y = 146;

                DrawString(certificate.client.address1);

                slo.Y = 156;

                string address2 = "";
                string postcode = "";

                if (!String.IsNullOrEmpty(certificate.client.address2))
                {
                    address2 = certificate.client.address2;
                }

                if (!String.IsNullOrEmpty(certificate.client.address3))
                {
                    address2 = address2 + ", " + certificate.client.address3;

                    if (address2.StartsWith(", "))
                    {
                        address2 = address2.Substring(2);
                    }
                }

                // Town, county and postcode are joined on one row. For example, town "T", empty
                // county and postcode "P" give "T, P".
                postcode = certificate.client.town;

                if (!String.IsNullOrEmpty(certificate.client.county))
                {
                    postcode = postcode + ", " + certificate.client.county;
                }

                postcode = postcode + ", " + certificate.client.postcode;

                if (String.IsNullOrEmpty(postcode))
                {
                    postcode = " ";
                }

                // If there is no second address line, the combined town and postcode row moves up
                // to Y 156, and Y 166 gets a blank space.
                if (String.IsNullOrEmpty(address2))
                {
                    address2 = postcode;
                    postcode = " ";
                }

                DrawString(address2);

                slo.Y = 166;

                DrawString(postcode);
            }

            // The description box spans the full form width, 522 points wide and 40 high. The same
            // Height is passed to the continuation helper along with the field's label.
            slo.X = 37;
            slo.Y = 199;
            slo.Width = 522;
            slo.Height = 40;

            DrawStringWithPossibleContinuation(certificate.minor_works.description, "Description", slo.Height, false);

            slo.Y = 243;

            // This is combined with centre alignment and the unchanged 522 Width, so the text is
            // centred about X 257 (-4 + 522 / 2). That places the amendment month and year under
            // the form's heading.
            slo.X = -4;
            // sao.Font is shared by every later call, so its size is saved here and restored after
            // the small bold line. Otherwise the following fields would inherit 6.3 bold text.
            double temp = sao.Font.Size;
            sao.Font.Size = 6.3;
            sao.Font.Bold = true;
            slo.HorizontalAlign = PdfStringHorizontalAlign.Center;

           
            DrawString(AbbrMonth(certificate.amended_to_month) + " " + certificate.amended_to_year);
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

           
            // Size goes back to the saved value, but Bold is simply reset to false rather than to
            // its earlier state.
            sao.Font.Size = temp;
            sao.Font.Bold = false;

            slo.X = 37;
            slo.Y = 263;
            slo.Height = 40;

            // Departures and existing-installation comments reuse the 522 width and 40 height, at
            // Y 263 and Y 327.
            DrawStringWithPossibleContinuation(certificate.minor_works.details_departures, "Details of Departures", slo.Height, false);

            slo.Y = 327;
            slo.Height = 40;

            DrawStringWithPossibleContinuation(certificate.minor_works.details_exceptions, "Comments on Existing Installation", slo.Height, false);

            //image.data[ X, Y, Width, Height]
            slo.X = 539;
            slo.Y = 385;
            slo.Width = 215;
            slo.Height = 20;

            // Tick and cross marks are drawn at a fixed 15 x 15 rectangle that is independent of
            // slo. The slo box set above is used only when the value is neither "Yes" nor "No" and
            // the raw text is printed. The comparisons are exact and case-sensitive.
            if (certificate.minor_works.risk_assessment == "Yes") //Tick
            {
                DrawTick(539, 381, 15, 15, true, false);
            }
            else if (certificate.minor_works.risk_assessment == "No") //Cross
            {
                DrawCross(539, 381, 15, 15, true, false);
            }
            else
                DrawString(certificate.minor_works.risk_assessment);

            // Y is still 385 from the risk assessment row, so the completion date and circuit
            // reference share that row.
            slo.X = 343;
            slo.Height = 10;
            slo.Width = 50;

            // The completion date is printed as dd/MM/yyyy, the same format the guidance page
            // uses.
            DrawString(certificate.minor_works.completed.ToString("dd/MM/yyyy"));

            slo.X = 106;
            slo.Width = 160;
            DrawString(certificate.minor_works.circuit_ref);

            slo.Y = 417;
            slo.X = 37;
            DrawString(certificate.minor_works.db_reference);

            slo.X = 143;
            slo.Width = 200;
            slo.Height = 20;

            // Long text moves up four points, from 417 to 413, inside the 20-high box, so a second
            // wrapped line still fits in the cell. For example, a 60-character description starts
            // at 413, while a 40-character one stays at 417.
            if (!string.IsNullOrEmpty(certificate.minor_works.circuit_description) && certificate.minor_works.circuit_description.Length > 55)
                slo.Y = 413;

            DrawString(certificate.minor_works.circuit_description);

            // Y is reset because the circuit description may have moved it to 413. Without this,
            // the location would inherit that offset.
            slo.Y = 417;
            slo.X = 357;

            if (!string.IsNullOrEmpty(certificate.minor_works.db_location) && certificate.minor_works.db_location.Length > 55)
                slo.Y = 413;

            DrawString(certificate.minor_works.db_location);


            slo.Height = 10;

            document.Pages[0].Graphics.DrawString("PART 2 - INSTALLATION DETAILS", titleHelvetica, customBrush, 35, 453);
            // The system type row ticks exactly one of TN-C-S, TN-S and TT and writes "N/A" in the
            // other two boxes. Ze is printed at X 490 only for those three values. Any other
            // value, including a differently cased one, writes "N/A" in all four boxes.
            slo.Height = 15;
            if (certificate.minor_works.system_type == "TN-C-S")
            {
                DrawTick(241, 491, 15, 15, true, false);
                slo.X = 308;
                slo.Y = 495;
                // This is drawn directly on page 0 with the current sao and slo, bypassing the
                // helper.
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.Y = 495;
                slo.X = 366;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 490;
                DrawString(certificate.minor_works.system_type_ze);

            }

            else if (certificate.minor_works.system_type == "TN-S")
            {
                slo.X = 242;
                slo.Y = 495;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                DrawTick(309, 491, 15, 15, true, false);

                slo.Y = 495;
                slo.X = 366;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 490;
                DrawString(certificate.minor_works.system_type_ze);
            }

            else if (certificate.minor_works.system_type == "TT")
            {
                slo.X = 242;
                slo.Y = 495;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 308;
                slo.Y = 495;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);

                DrawTick(366, 491, 15, 15, true, false);
                slo.X = 490;
                slo.Y = 495;
                DrawString(certificate.minor_works.system_type_ze);
            }
            else
            {
                slo.X = 242;
                slo.Y = 495;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 308;
                slo.Y = 495;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 366;
                slo.Y = 495;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 490;
                slo.Y = 495;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
            }

            // Each bonding and earthing field has four outcomes: a tick for "Yes", a cross for
            // "No", the text "LIM", or "N/A" for anything else. The text is placed a few points
            // right of and below the mark's corner, so it sits within the same box.
            if (certificate.minor_works.earthing_conductor == "Yes")
                DrawTick(242, 528, 15, 15, true, false);
            else if (certificate.minor_works.earthing_conductor == "No")
            {
                DrawCross(242, 528, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.earthing_conductor == "LIM")
            {
                slo.X = 240;
                slo.Y = 531;
                DrawString("LIM");
            }
            else
            {
                slo.X = 240;
                slo.Y = 531;
                DrawString("N/A");
            }

            if (certificate.minor_works.water == "Yes")
                DrawTick(242, 552, 15, 15, true, false);
            else if (certificate.minor_works.water == "No")
            {
                DrawCross(242, 552, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.water == "LIM")
            {
                slo.X = 240;
                slo.Y = 555;
                DrawString("LIM");
            }
            else
            {
                slo.X = 240;
                slo.Y = 555;
                DrawString("N/A");
            }

            if (certificate.minor_works.gas == "Yes")
                DrawTick(291, 552, 15, 15, true, false);
            else if (certificate.minor_works.gas == "No")
            {
                DrawCross(291, 552, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.gas == "LIM")
            {
                slo.X = 293;
                slo.Y = 555;
                DrawString("LIM");
            }
            else
            {
                slo.X = 293;
                slo.Y = 555;
                DrawString("N/A");
            }

            if (certificate.minor_works.oil == "Yes")
                DrawTick(342, 552, 15, 15, true, false);
            else if (certificate.minor_works.oil == "No")
            {
                DrawCross(342, 552, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.oil == "LIM")
            {
                slo.X = 343;
                slo.Y = 555;
                DrawString("LIM");
            }
            else
            {
                slo.X = 343;
                slo.Y = 555;
                DrawString("N/A");
            }

            // The free-text description of the other service is written separately below, at X
            // 400, regardless of which of the four outcomes was drawn.
            if (certificate.minor_works.other_specify == "Yes")
                DrawTick(542, 552, 15, 15, true, false);
            else if (certificate.minor_works.other_specify == "No")
            {
                DrawCross(542, 552, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.other_specify == "LIM")
            {
                slo.X = 542;
                slo.Y = 555;
                DrawString("LIM");
            }
            else
            {
                slo.X = 542;
                slo.Y = 555;
                DrawString("N/A");
            }

            slo.X = 400;
            slo.Y = 555;
            DrawString(certificate.minor_works.other);

            // From here to the maximum Zs field, each value gets its own box width so that text
            // wraps within its printed cell. Widths range from 27 points for type and rating cells
            // to 318 for the fault protection line.
            slo.X = 242;
            slo.Y = 598;
            slo.Width = 318;
            slo.Height = 10;
            DrawString(certificate.minor_works.fault_protection);

            slo.Y = 621;
            slo.Width = 123;
            DrawString(certificate.minor_works.ProtectiveDevice);

            slo.X = 410;
            slo.Width = 27;
            DrawString(certificate.minor_works.ProtectiveType);

            slo.X = 492;
            slo.Width = 27;
            DrawString(certificate.minor_works.ProtectiveRating);

            slo.X = 165;
            slo.Y = 643;
            slo.Width = 44;
            DrawString(certificate.minor_works.rated_operating_current);

            slo.X = 242;
            slo.Y = 643;
            slo.Width = 123;
            DrawString(certificate.minor_works.residual_device);

            slo.X = 412;
            slo.Width = 27;
            DrawString(certificate.minor_works.residual_type);

            slo.X = 491;
            slo.Width = 27;
            DrawString(certificate.minor_works.residual_rating);

            slo.X = 242;
            slo.Y = 666;
            slo.Width = 200;
            DrawString(certificate.minor_works.spd_device);

            slo.X = 412;
            slo.Width = 43;
            DrawString(certificate.minor_works.spd_type);

            slo.X = 242;
            slo.Y = 688;
            slo.Width = 43;
            DrawString(certificate.minor_works.afdd_device);

            slo.X = 412;
            slo.Width = 42;
            DrawString(certificate.minor_works.afdd_rating);

            slo.X = 242;
            slo.Y = 730;
            slo.Width = 200;
            DrawString(certificate.minor_works.wiring_type);

            slo.X = 490;
            slo.Y = 730;
            slo.Width = 42;
            DrawString(certificate.minor_works.ref_method);

            slo.X = 242;
            slo.Y = 752;
            DrawString(certificate.minor_works.live_csa);

            slo.X = 350;
            slo.Y = 752;
            DrawString(certificate.minor_works.cpc_csa);

            slo.X = 242;
            slo.Y = 776;
            slo.Width = 72;
            DrawString(certificate.minor_works.MaxDisconnection);

            slo.X = 488;
            slo.Width = 71;
            DrawString(certificate.minor_works.MaxZs);

            // From this point, helper calls and explicit page draws target the second template
            // page. Parts 3 and 4 are both laid out on it.
            PageNo = 1;
            //Part 3 Page
            document.Pages[PageNo].Graphics.DrawString("PART 3 - ESSENTIAL TESTS", titleHelvetica, customBrush, 35, 88);

            slo.Y = 129.5;
            slo.X = 157;
            slo.Width = 60;
            slo.Height = 20;
            // Unlike the Part 2 fields, values here other than "Yes", "No" or "LIM" print an empty
            // string rather than "N/A". The LIM text is nudged from Y 129.5 to 129.
            if (certificate.minor_works.spd_confirmed == "Yes")
                DrawTick(157, 125, 15, 15, true, false);
            else if (certificate.minor_works.spd_confirmed == "No")
            {
                DrawCross(157, 125, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.spd_confirmed == "LIM")

            {
                slo.X = 157;
                slo.Y = 129;
                DrawString("LIM");
            }
            else
                DrawString("");

            // X is set before the branch, so the LIM and empty-text outcomes print in the AFDD
            // column at the current Y.
            slo.X = 343;
            if (certificate.minor_works.afdd_satisfactory == "Yes")
                DrawTick(343, 125, 15, 15, true, false);
            else if (certificate.minor_works.afdd_satisfactory == "No")
            {
                DrawCross(343, 125, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.afdd_satisfactory == "LIM")
            {
                slo.Y = 129;
                DrawString("LIM");
            }
            else
                DrawString("");

            slo.X = 510;
            if (certificate.minor_works.polarity_satisfactory == "Yes")
                DrawTick(510, 125, 15, 15, true, false);
            else if (certificate.minor_works.polarity_satisfactory == "No")
            {
                DrawCross(510, 125, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.polarity_satisfactory == "LIM")
            {
                slo.Y = 129;
                DrawString("LIM");
            }
            else
                DrawString("");

            slo.Y = 152;
            slo.X = 192;
            slo.Width = 50;
            slo.Height = 10;
            DrawString(certificate.minor_works.live_live);

            slo.X = 337;
            DrawString(certificate.minor_works.live_earth);

            slo.X = 495;
            DrawString(certificate.minor_works.test_voltage);

            slo.Y = 174;
            slo.X = 155;
            slo.Width = 60;
            DrawString(certificate.minor_works.earth_fault);

            slo.X = 362;
            slo.Width = 20;
            DrawString(certificate.minor_works.ResistanceR1R2);

            slo.X = 433;
            DrawString(certificate.minor_works.ResistanceR2);

            slo.Y = 219;
            slo.X = 326;
            DrawString(certificate.minor_works.disc_time);

            slo.X = 500;
            DrawString(certificate.minor_works.disc_time5);

            // The test button row uses a 20-high box. LIM and other text print at X 102, Y 242,
            // beside the mark's 101, 237 corner.
            slo.Y = 242;
            slo.X = 102;
            slo.Height = 20;
            //image.data[ X, Y, Width, Height]
            if (certificate.minor_works.test_button == "Yes")
                DrawTick(101, 237, 15, 15, true, false);
            else if (certificate.minor_works.test_button == "No")
            {
                DrawCross(101, 237, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.test_button == "LIM")
                DrawString("LIM");
            else
                DrawString("");


            // Height returns to 10 after the 20-high test button box, so the three ring continuity
            // values print as single-height cells on the same row.
            slo.Y = 242;
            slo.X = 326;
            slo.Width = 44;
            slo.Height = 10;
            DrawString(certificate.minor_works.resistance_r1_r1);

            slo.X = 418;
            DrawString(certificate.minor_works.resistance_rn_rn);

            slo.X = 500;
            DrawString(certificate.minor_works.resistance_r2_r2);

            slo.Y = 269;
            slo.X = 271;
            slo.Width = 42;
            slo.Height = 20;
            //image.data[ X, Y, Width, Height]
            if (certificate.minor_works.necessary_inspections == "Yes")
                DrawTick(271, 265, 15, 15, true, false);
            else if (certificate.minor_works.necessary_inspections == "No")
            {
                DrawCross(271, 265, 15, 15, true, false);
            }
            else
            if (certificate.minor_works.necessary_inspections == "LIM")
            {
                slo.Y = 265;
                DrawString("LIM");
            }
            else
                DrawString(certificate.minor_works.necessary_inspections);



            //Serial Numbers
            slo.Y = 292;
            // Test instrument serial numbers are laid out in a two-column grid, at X 124 and X
            // 380, on rows 292, 315 and 338. All cells are 162 wide.
            slo.X = 124;
            slo.Width = 162;
            slo.Height = 10;
            DrawString(certificate.minor_works.Multifunction);

            slo.X = 380;
            DrawString(certificate.minor_works.Continuity);

            slo.Y = 315;
            slo.X = 124;
            DrawString(certificate.minor_works.Resistance);

            slo.X = 380;
            DrawString(certificate.minor_works.EarthFault);

            slo.X = 124;
            slo.Y = 338;
            DrawString(certificate.minor_works.RCD);

            slo.X = 380;
            DrawString(certificate.minor_works.serial_other);

            //Part 4 page
            document.Pages[PageNo].Graphics.DrawString("PART 4 - DECLARATION", titleHelvetica, customBrush, 35, 381.5);

            // Width is still 162 from the serial number grid, so with centre alignment the month
            // and year are centred about X 283. Unlike Part 1, the month value is printed as
            // stored, without AbbrMonth.
            slo.X = 202;
            slo.Y = 427;

            // The same save-and-restore of the shared font as in Part 1, so that the bold 6.3 size
            // does not carry into the contractor details.
            temp = sao.Font.Size;
            sao.Font.Size = 6.3;
            sao.Font.Bold = true;
            slo.HorizontalAlign = PdfStringHorizontalAlign.Center;

            document.Pages[PageNo].Graphics.DrawString(certificate.amended_to_month + " " + certificate.amended_to_year, sao, slo);

            sao.Font.Size = temp;
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            sao.Font.Bold = false;
            slo.Y = 461;
            slo.X = 97;
            slo.Width = 190;

            //Part4.3
            if (certificate.con_inspection != null)
            {
                // The contractor address uses the same row-shifting rules as the installation
                // address, with rows at 497, 507, 517 and 527 in a 240-wide box.
                DrawString(certificate.con_inspection.name);

                slo.X = 36;
                slo.Y = 497;
                slo.Width = 240;

                string addressVal = certificate.con_inspection.address1;

                DrawString(addressVal);

                slo.Y = 507;

                string address2 = "";
                string postcode = "";
                string townCity = "";
                if (!String.IsNullOrEmpty(certificate.con_inspection.address2))
                {
                    address2 = certificate.con_inspection.address2;
                }

                if (!String.IsNullOrEmpty(certificate.con_inspection.address3))
                {
                    address2 = address2 + ", " + certificate.con_inspection.address3;

                    if (address2.StartsWith(", "))
                    {
                        address2 = address2.Substring(2);
                    }
                }

                postcode = certificate.con_inspection.county + ", " + certificate.con_inspection.postcode;

                if (postcode.StartsWith(", "))
                {
                    postcode = postcode.Substring(2);
                }

                townCity = certificate.con_inspection.town;
                
                if (String.IsNullOrEmpty(postcode))
                {
                    postcode = " ";
                }

                if (String.IsNullOrEmpty(townCity))
                {
                    townCity = postcode;
                    postcode = " ";
                }

                if (String.IsNullOrEmpty(address2))
                {
                    address2 = townCity;
                    townCity = postcode;
                    postcode = " ";
                }

                DrawString(address2);

                slo.Y = 517;

                DrawString(townCity);

                slo.Y = 527;

                DrawString(postcode);

                slo.X = 362;
                slo.Y = 462;
                slo.Width = 190;
                DrawString(certificate.con_inspection.governing_body);

                slo.Y = 485;
                DrawString(certificate.con_inspection.branch_no);

                slo.Y = 508;
                DrawString(certificate.con_inspection.enrolment_no);
            }
            else
            {
                // This "N/A" goes into the contractor name slot, because slo is still at X 97, Y
                // 461 with width 190 from the lines above.
                document.Pages[1].Graphics.DrawString("N/A", sao, slo);

                slo.X = 36;
                slo.Y = 497;
                slo.Width = 240;
                DrawString("N/A");

                slo.X = 362;
                slo.Y = 462;
                slo.Width = 187;
                DrawString("N/A");

                slo.Y = 485;
                DrawString("N/A");

                slo.Y = 508;
                DrawString("N/A");
            }

            //4.4 depending on system.
            if (certificate.eng_inspection1 != null)
            {
                // A signature image is placed only when a signature URL is set and the image bytes
                // are present. With a URL but no bytes, the signature box is left empty. With no
                // URL, it shows "N/A".
                slo.Y = 568;
                slo.X = 78;
                slo.Width = 195;
                DrawString(certificate.eng_inspection1.name);

                //Signature 
                if (!string.IsNullOrEmpty(certificate.eng_inspection1.signature_url))
                {
                    if (certificate.eng_inspection1.signature_bytes != null)
                    {
                        var engNo1Stream = new MemoryStream(certificate.eng_inspection1.signature_bytes);
                        try
                        {
                            // The bytes are tried first as PNG. On any exception, the stream is
                            // rewound to 0, because the failed read may have advanced it, and the
                            // bytes are read again as JPEG. Both decoders draw into the same 190 x
                            // 32 rectangle.
                            var image = new PdfPngImage(engNo1Stream);

                            document.Pages[1].Graphics.DrawImage(image, 77, 590, 190, 32);

                        }
                        catch
                        {
                            // not a png, maybe jpeg?
                            engNo1Stream.Position = 0;
                            var image = new PdfJpegImage(engNo1Stream);

                            document.Pages[1].Graphics.DrawImage(image, 77, 590, 190, 32);

                        }
                        engNo1Stream.Dispose();
                    }
                }
                else
                {
                    slo.Y = 590;
                    slo.X = 78;
                    DrawString("N/A");
                }

                slo.X = 78;
                slo.Y = 636;
                slo.Width = 195;
                DrawString(certificate.eng_inspection1.position);
            }
            else
            {
                slo.X = 78;
                slo.Y = 568;
                slo.Width = 195;
                DrawString("N/A");

                slo.Y = 590;
                DrawString("N/A");

                slo.Y = 636;
                DrawString("N/A");
            }

            // The second inspector's column mirrors the first, at X 355, with every row one point
            // lower (569, 591, 637).
            if (certificate.eng_inspection2 != null)
            {
                slo.Y = 569;
                slo.X = 355;
                slo.Width = 195;
                DrawString(certificate.eng_inspection2.name);

                if (!string.IsNullOrEmpty(certificate.eng_inspection2.signature_url))
                {
                    if (certificate.eng_inspection2.signature_bytes != null)
                    {
                        var engNo2Stream = new MemoryStream(certificate.eng_inspection2.signature_bytes);
                        try
                        {
                            var image = new PdfPngImage(engNo2Stream);

                            document.Pages[1].Graphics.DrawImage(image, 355, 591, 190, 32);

                        }
                        catch
                        {
                            // not a png, maybe jpeg?
                            engNo2Stream.Position = 0;
                            var image = new PdfJpegImage(engNo2Stream);

                            document.Pages[1].Graphics.DrawImage(image, 355, 591, 190, 32);

                        }
                        engNo2Stream.Dispose();
                    }
                }
                else
                {
                    slo.Y = 591;
                    slo.X = 355;
                    DrawString("N/A");
                }

                slo.X = 355;
                slo.Y = 637;
                slo.Width = 195;
                DrawString(certificate.eng_inspection2.position);
            }
            else
            {
                slo.X = 355;
                slo.Y = 569;
                slo.Width = 195;
                DrawString("N/A");

                slo.Y = 591;
                DrawString("N/A");

                slo.Y = 637;
                DrawString("N/A");
            }


            // Width is 195 here, carried over from whichever inspector branch ran last. In a
            // custom format string, "/" is replaced by the current culture's date separator.
            slo.Y = 530;
            slo.X = 374;
            DrawString(certificate.next_due_date.ToString("dd/MM/yyyy"));

            slo.Y = 659;
            slo.X = 77;
            // Both inspection dates are written directly to page 1 whether or not an inspector
            // record exists.
            document.Pages[1].Graphics.DrawString(certificate.inspection1_date.ToString("dd/MM/yyyy"), sao, slo);


            slo.Y = 660;
            slo.X = 355;
            document.Pages[1].Graphics.DrawString(certificate.inspection2_date.ToString("dd/MM/yyyy"), sao, slo);

            str = await TemplateManager.GetFile("MW_Guidance.pdf");

            // After the guidance file is appended, the last page is the guidance page. PageNo is
            // pointed at it so the helper calls below write into its footer.
            document.AppendFile(str);

            str.Dispose();


            PageNo = document.Pages.Count() - 1;

            //Back page info
            document.Pages[PageNo].Graphics.DrawString("GUIDANCE FOR RECIPIENT", titleHelvetica, customBrush, 35, 88);

            slo.X = 346;
            slo.Width = 200;

            // The completion date, next due date and job number are stacked in a 200-wide box at X
            // 346, on rows 750, 773 and 795.5. The job number row is skipped when job_no is null
            // or empty.
            slo.Y = 750;
            DrawString(certificate.minor_works.completed.ToString("dd/MM/yyyy"));

            slo.Y = 773;
            DrawString(certificate.next_due_date.ToString("dd/MM/yyyy"));

            slo.Y = 795.5;
            if (!string.IsNullOrEmpty(certificate.job_no))
            {
                DrawString(certificate.job_no.ToString());
            }

            // The images page is added before the headers are drawn, so headers are applied after
            // all pages exist, including any added by that call.
            await DrawAssociatedImagesPage(slo.Y, customBrush, certificate);
            PageHeaders("MINOR WORKS CERTIFICATE", "", certificate.job_no ?? "", certificate, customBrush, true, true, true, null);

            // The comparison is case-insensitive, so "No Watermark" also skips the watermark.
            if (Watermark.ToLower() != "no watermark")
            {
                DrawWaterMark(Watermark);

            }
            // Each page's graphics are compressed and closed only after all drawing is done. No
            // page is drawn on after this loop.
            for (int index = 0; index < document.Pages.Count(); index++)
            {
                document.Pages[index].Graphics.CompressAndClose();
            }

            // The caller receives and owns this stream.
            MemoryStream finaldocumentstream = new MemoryStream();
            document.Save(finaldocumentstream, true);

            return finaldocumentstream;
        }


    }
}
