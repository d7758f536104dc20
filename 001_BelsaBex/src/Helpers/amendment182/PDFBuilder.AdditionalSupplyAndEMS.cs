/*
 * Fills PDF certificate templates with data. DrawAdditionalSupplyPage appends a one-supply
 * template to the current document and writes each field of a supply record at fixed page
 * coordinates. The Create methods each load a template as a new document, draw their sections,
 * compress and close every page's graphics, and return the saved PDF in a new MemoryStream. All
 * drawing goes through shared state of the partial class: `document`, `PageNo` (the page being
 * drawn on) and the layout rectangle `slo`. Its X, Y, Width and Height must be set before each
 * DrawString call, so every value stays in force until it is reassigned. Yes/No/LIM fields follow
 * one pattern: a tick, a cross, the text "LIM", or an empty string for anything else.
 */
using IxsaNia;
using IxsaNia.Enums;
using IxsaNia.Helpers;
using IxsaNia.Models;
using IxsaNia.TransferModels;
using BelsaBex;
using BelsaBex.Helpers;
using BelsaBex.Models;
using System.Linq;
using System.Net.Http.Headers;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers.amendment182
{
    #region Complete rewrite of PDF Builder
    public partial class PDFBuilder
    {
        /// <summary>
        /// Draws on the template page just appended to the existing document rather than starting a
        /// new one; `number` appears only in the four section titles.
        /// </summary>
        public async Task DrawAdditionalSupplyPage(supply supply, int number)
        {
            var stream = await TemplateManager.GetFile("AdditionalSupply.pdf");
            document.AppendFile(stream);
            stream.Dispose();

            // Targets the page just appended: if the document had 2 pages and the template adds 1,
            // Count is 3 and PageNo becomes 2.
            PageNo = document.Pages.Count - 1;
            // The shared title font is shrunk to 11 for these headings and set back to 14 at the
            // end of the method.
            titleHelvetica.Size = 11;

            // Section titles are drawn straight onto the page graphics at absolute coordinates, so
            // they ignore `slo`.
            document.Pages[PageNo].Graphics.DrawString($"ADDITIONAL SUPPLY {number}: SUPPLY CHARACTERISTICS AND EARTHING ARRANGEMENTS", titleHelvetica, customBrush, 35, 89);

            // Start of analisis transformation
            slo.X = 36;
            slo.Y = 147;
            slo.Width = 65;
            // DrawString takes only the text, so the `slo` fields set just before it decide where
            // and how large each value is drawn.
            DrawString(supply.system_type);
            slo.Y = 209;
            slo.Height = 20;

            // A short value (under 15 characters) is moved 5 points lower, from 209 to 214, while
            // longer text keeps Y 209 with the 20-point height set above.
            if (supply.other_conductor.Length < 15)
            {
                slo.Y = 214;
            }

            DrawString(supply.other_conductor);

            // Start of Intial power Supply characteristics
            slo.X = 196;
            slo.Y = 138;
            slo.Width = 40;
            DrawString(supply.nom_voltage_u);
            slo.Y = 159;
            DrawString(supply.nom_frequency);
            slo.Y = 181;
            DrawString(supply.earth_fault);
            slo.Y = 203;

            // Here the tick or cross reuses the current `slo` box (40 wide, 20 high) and is raised
            // 3 points, so it is drawn at (196, 200).
            if (supply.polarity == "Yes")
            {
                DrawTick(slo.X, slo.Y - 3, slo.Width, slo.Height, true, false);
            }
            else if (supply.polarity == "No")
            {
                DrawCross(slo.X, slo.Y - 3, slo.Width, slo.Height, true, false);
            }
            else if (supply.polarity == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            // Start of current power supply
            slo.X = 329;
            slo.Y = 130;
            DrawString(supply.nom_voltage_uo);
            slo.Y = 151;
            DrawString(supply.prospective_fault);
            slo.Y = 171;
            slo.Height = 20;

            // Unlike polarity, these marks use a fixed 15 by 15 box at (329, 168), not the `slo`
            // size.
            if (supply.phase_rotation == "Yes")
            {
                DrawTick(slo.X, slo.Y - 3, 15, 15, true, false);
            }
            else if (supply.phase_rotation == "No")
            {
                DrawCross(slo.X, slo.Y - 3, 15, 15, true, false);
            }
            else if (supply.phase_rotation == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.Y = 193;
            slo.X = 329;

            // Only "Yes" gives a tick; every other value, including "No", prints "N/A".
            if (supply.other_supply == "Yes")
            {
                DrawTick(slo.X, slo.Y - 3, 15, 15, true, false);
            }
            else
            {
                DrawString("N/A");
            }

            // Start of protective device characteristics
            slo.Height = 10;

            slo.X = 466;
            slo.Y = 138;
            slo.Width = 90;
            DrawString(supply.protective_device);
            slo.Y = 159;
            DrawString(supply.protective_type);
            slo.Y = 181;
            DrawString(supply.protective_rating);
            slo.Y = 203;

            DrawString(supply.short_circuit);

            document.Pages[PageNo].Graphics.DrawString($"ADDITIONAL SUPPLY {number}: PARTICULARS OF INSTALLATION REFERRED TO IN THE CERTIFICATE", titleHelvetica, customBrush, 35, 255);

            slo.X = 36;
            slo.Width = 70;
            slo.Height = 20;

            // The two earthing options are ticked at fixed positions: an installation earth
            // electrode at (37, 368) and the distributor's facility at (37, 325). The empty
            // DrawString calls fill the other row with nothing.
            if (supply.distributors_facility == "Installation earth electrode")
            {
                slo.Y = 328;
                slo.X = 39;
                DrawString("");
                slo.Y = 371;


                DrawTick(37, 368, 15, 15, true, false);
            }
            else if (supply.distributors_facility == "Distributor's Facility" || supply.distributors_facility == "Distributor’s Facility")
            {
                slo.Y = 428;

                DrawTick(37, 325, 15, 15, true, false);
                slo.Y = 371;
                DrawString("");
            }
            else
            {
                slo.Y = 328;
                DrawString("");
                slo.Y = 371;
                DrawString("");

            }

            slo.Height = 10;

            // Start of installation details
            slo.X = 237; slo.Y = 296; slo.Width = 65;
            DrawString(supply.maximum_demand);
            slo.X = 298;

            // A null or empty unit is drawn as a single space instead of being passed on.
            if (string.IsNullOrEmpty(supply.maximum_demand_unit))
            {
                DrawString(" ");
            }
            else
            {
                DrawString(supply.maximum_demand_unit);
            }
            slo.X = 440;
            slo.Width = 120;
            DrawString(supply.protective_measures);
            slo.X = 224;
            slo.Y = 349;
            slo.Width = 133;
            DrawString(supply.electrode_type);

            // Keeps the current height (10) so it can be restored after the electrode location
            // field is enlarged.
            double lastHeight = slo.Height;
            slo.X = 423;

            // A location of 30 or more characters gets a 30-point tall box, moved up 4 points from
            // 349 to 345, so the text can wrap. The saved height is restored afterwards so later
            // fields are not enlarged.
            if (supply.electrode_location.Length >= 30)
            {
                slo.Y -= 4;
                slo.Height = 30;
            }

            DrawString(supply.electrode_location);
            slo.Height = lastHeight;

            slo.X = 231;
            slo.Y = 373;
            slo.Width = 160;
            DrawString(supply.electrode_measurement);
            slo.X = 504;
            slo.Width = 40;
            DrawString(supply.electrode_resistance);

            // Start of main earthing and bonding conductors
            document.Pages[PageNo].Graphics.DrawString($"ADDITIONAL SUPPLY {number}: MAIN PROTECTIVE EARTHING AND BONDING CONDUCTORS", titleHelvetica, customBrush, 35, 415);
            slo.X = 200;
            slo.Y = 459;
            slo.Width = 60;
            DrawString(supply.earthing_material);

            slo.X = 306;
            DrawString(supply.earthing_csa);

            slo.Height = 20;

            // Earthing verification marks use absolute positions; "LIM" is written in bold
            // directly on the page at (479, 459) instead of through `slo`.
            if (supply.earthing_connection_verified == "Yes")
            {
                DrawTick(480, 457, 15, 15, true, false);
            }
            else if (supply.earthing_connection_verified == "No")
            {
                DrawCross(480, 457, 15, 15, true, false);
            }
            else if (supply.earthing_connection_verified == "LIM")
            {
                document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, 479, 459);
            }
            else
            {
                slo.X = 480;
                slo.Y = 459;
                DrawString("");
            }

            slo.Height = 10;
            slo.X = 503;
            slo.Y = 459;
            slo.Width = 30;
            DrawString(supply.earthing_resistance);

            slo.X = 200;
            slo.Y = 481;
            slo.Width = 60;
            DrawString(supply.bonding_material);

            slo.X = 306;
            DrawString(supply.bonding_csa);

            slo.Height = 20;

            // Same layout as the earthing row, 20 to 25 points lower.
            if (supply.bonding_connection_verified == "Yes")
            {
                DrawTick(480, 477, 15, 15, true, false);
            }
            else if (supply.bonding_connection_verified == "No")
            {
                DrawCross(480, 477, 15, 15, true, false);
            }
            else if (supply.bonding_connection_verified == "LIM")
            {
                document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, 479, 482);
            }
            else
            {
                slo.X = 480;
                slo.Y = 482;
                DrawString("");
            }

            slo.Height = 10;

            // The service bonding rows follow one pattern per service: a mark slot 38 wide and 20
            // high, then its resistance in a narrow 17-wide, 10-high slot to the right. Height
            // goes back to 20 afterwards for the next service's "LIM" text.
            slo.Width = 38;
            slo.X = 101;
            slo.Y = 540;
            slo.Height = 20;

            // Water, gas and steel share the row at Y 540, and their marks are placed about 4
            // points above it at Y 536.
            if (supply.water == "Yes")
            {
                DrawTick(102, 536, 15, 15, true, false);
            }
            else if (supply.water == "No")
            {
                DrawCross(102, 536, 15, 15, true, false);
            }
            else if (supply.water == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.X = 128;

            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 540;
            DrawString(supply.water_resistance);
            slo.Height = 20;


            slo.X = 248;
            slo.Width = 38;

            if (supply.gas == "Yes")
            {
                DrawTick(249, 536, 15, 15, true, false);
            }
            else if (supply.gas == "No")
            {
                DrawCross(249, 536, 15, 15, true, false);
            }
            else if (supply.gas == "LIM")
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
            slo.Y = 540;
            DrawString(supply.gas_resistance);
            slo.Height = 20;


            slo.X = 397;
            slo.Width = 38;

            if (supply.steel == "Yes")
            {
                DrawTick(398, 536, 15, 15, true, false);
            }
            else if (supply.steel == "No")
            {
                DrawCross(398, 536, 15, 15, true, false);
            }
            else if (supply.steel == "LIM")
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
            slo.Y = 540;
            DrawString(supply.steel_resistance);
            slo.Height = 20;


            slo.X = 101;
            slo.Y = 562;
            slo.Width = 40;

            // Lightning and oil share the second row at Y 562, with their marks drawn at Y 557.
            if (supply.lightning == "Yes")
            {
                DrawTick(102, 557, 15, 15, true, false);
            }
            else if (supply.lightning == "No")
            {
                DrawCross(102, 557, 15, 15, true, false);
            }
            else if (supply.lightning == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.X = 128;

            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 562;
            DrawString(supply.lightning_resistance);
            slo.Height = 20;


            slo.X = 248;
            slo.Width = 38;

            if (supply.oil == "Yes")
            {
                DrawTick(249, 557, 15, 15, true, false);
            }
            else if (supply.oil == "No")
            {
                DrawCross(249, 557, 15, 15, true, false);
            }
            else if (supply.oil == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            // After the oil resistance the height stays at 10, which is also used for the "other"
            // service name and its resistance.
            slo.X = 273;

            slo.Width = 17;
            slo.Height = 10;
            slo.Y = 562;
            DrawString(supply.oil_resistance);


            slo.X = 397;
            slo.Width = 90;
            slo.Y = 562;
            DrawString(supply.other_specify);

            slo.X = 500;
            slo.Width = 20;
            slo.Y = 562;
            DrawString(supply.other_resistance);

            // The main switch fields are written in mixed order, and each step changes only the
            // coordinates that differ. For example, the switch device keeps Y 667 for the pole
            // count, which only moves X.
            document.Pages[PageNo].Graphics.DrawString($"ADDITIONAL SUPPLY {number}: MAIN SWITCH/SWITCH-FUSE/CIRCUIT-BREAKER/RCD", titleHelvetica, customBrush, 35, 602);
            slo.X = 103;
            slo.Y = 646;
            slo.Width = 190;
            DrawString(supply.switch_location);
            slo.X = 384;
            slo.Y = 641;
            slo.Width = 40;
            DrawString(supply.device_rating);

            slo.X = 511;
            slo.Y = 652;
            slo.Width = 20;
            DrawString(supply.rcd_current);

            slo.X = 103;
            slo.Y = 667;
            slo.Width = 80;
            DrawString(supply.switch_device);
            slo.X = 249;

            slo.Width = 42;
            DrawString(supply.no_poles);
            slo.X = 511;
            slo.Y = 673;
            DrawString(supply.rcd_delay);

            slo.X = 103;
            slo.Y = 688;
            slo.Width = 47;
            DrawString(supply.supply_material);
            slo.Y = 715;


            // Yes/No marks are drawn at X 395, 5 points above the row (Y 710), with the height
            // raised to 15 only for the mark. Any other value is written as text at X 384.
            if (supply.test_button == "Yes")
            {
                slo.Height = 15;
                DrawTick(395, slo.Y - 5, 15, 15, true, false);
                slo.Height = 10;
            }
            else if (supply.test_button == "No")
            {
                slo.Height = 15;
                DrawCross(395, slo.Y - 5, 15, 15, true, false);
                slo.Height = 10;
            }
            else
            {
                slo.X = 384;
                DrawString(supply.test_button);
            }


            // The conductor size reuses the width of 47 set for the material field above it.
            slo.X = 103;
            slo.Y = 706;
            DrawString(supply.supply_csa);
            slo.X = 249;
            slo.Y = 688;

            slo.Width = 42;
            DrawString(supply.voltage_rating);

            // The current ratings and the RCD fields keep the width of 42 set for the voltage
            // rating.
            slo.X = 384;
            slo.Y = 662;
            DrawString(supply.current_rating);

            slo.X = 384;
            slo.Y = 694;
            DrawString(supply.current_rating_2);

            slo.X = 511;
            slo.Y = 693;
            DrawString(supply.rcd_operating_time);

            slo.X = 511;
            slo.Y = 714;
            DrawString(supply.rcd_type);

            slo.X = 249;
            slo.Y = 708;
            slo.Width = 40;
            DrawString(supply.capacity);

            // Returns the shared title font to 14, which other sections expect after this method.
            titleHelvetica.Size = 14;
        }

        /// <summary>
        /// Nudges the position 8 points right and 3 points up, so (100, 200) becomes (108, 197). It
        /// then draws the PNG data that ScheduleResultSolver builds from the schedule item at a
        /// fixed 20 by 12 size on the current page.
        /// </summary>
        public void DrawScheduleResult(double x, double y, schedule_item schedule)
        {
            x += 8;
            y -= 3;
            PdfHelp pdfHelp = new PdfHelp();
            PdfPngImage pdfResultImage = new PdfPngImage(pdfHelp.ScheduleResultSolver(schedule));
            document.Pages[PageNo].Graphics.DrawImage(pdfResultImage, x, y, 20, 12);
        }

        /// <summary>
        /// Switches to the last page and places the QR code at (265, 720) with a module size of 2;
        /// the encoded text is fixed and does not depend on the certificate.
        /// </summary>
        public void DrawQRCode()
        {
            PageNo = document.Pages.Count - 1;

            PdfQrBarcode barcode = new PdfQrBarcode();

            barcode.XDimension = 2;
            barcode.Data = $"http://www.vendor.example/";
            barcode.CharacterSet = PdfQrBarcodeCharacterSet.Unicode;
            document.Pages[PageNo].Graphics.DrawBarcode(barcode, 265, 720);
        }

        /// <summary>
        /// Because it is async void, callers cannot await it and carry on before the log call
        /// finishes. The time stamp is local time, and the access key is read from app settings on
        /// each call.
        /// </summary>
        public async void LogError(string error)
        {
            await DataService.LogError(new BelsaBex.TransferModels.LogErrorModel
            {
                access_key = AppSettings.GetSetting("access_key"),
                date_stamp = DateTime.Now,
                error_details = error
            });
        }

        /// <summary>
        /// Matches month names without regard to case, so "MARCH" gives "Mar". A null value, an
        /// abbreviation or any other text falls to the default and returns an empty string.
        /// </summary>
        private string AbbrMonth(string month)
        {
            switch (month?.ToLower())
            {
                case "january": return "Jan";
                case "february": return "Feb";
                case "march": return "Mar";
                case "april": return "Apr";
                case "may": return "May";
                case "june": return "Jun";
                case "july": return "Jul";
                case "august": return "Aug";
                case "september": return "Sep";
                case "october": return "Oct";
                case "november": return "Nov";
                case "december": return "Dec";
                default: return "";
            }
        }

        //End of methods

        #region Deviations and associated stuff
        public async Task<MemoryStream> CreateBlankDeviations(certificate certificate)
        {
            var stream = await TemplateManager.GetFile("DeviationContinuationPage.pdf");
            document = new PdfFixedDocument(stream);
            stream.Dispose();

            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = helvetica;

            PageNo = 0;
            // Only the heading and the page headers are drawn; the title and subtitle arguments
            // are empty and the job number comes from the certificate.
            DrawSectionHeader("Deviations from standards".ToUpper(), ELX, 75, ELFullWidth + .5); // heading
            PageHeaders("", "", certificate.job_no, certificate, customBrush, true, true, true); //Top Right Address
            // Each page's graphics are compressed and closed before saving, so no further drawing
            // can follow.
            for (int p = 0; p < document.Pages.Count; p++)
            {
                document.Pages[p].Graphics.CompressAndClose();
            }
            // The saved PDF is returned as a new stream that the caller then owns.
            MemoryStream memoryStream = new MemoryStream();
            document.Save(memoryStream, true);

            return memoryStream;
        }
        #endregion

        #region Emergency Lighting
        /// <summary>
        /// Sections 1 to 7 are drawn on page 0 in order. PageNo is then moved to page 1 for the
        /// checklist (section 8) and the recommended actions.
        /// </summary>
        public async Task<MemoryStream> CreateEMS(certificate certificate)
        {
            var stream = await TemplateManager.GetFile("EMS.pdf");
            document = new PdfFixedDocument(stream);
            stream.Dispose();

            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = helvetica;


            PageNo = 0;

            ELDetailsOfTheClient(certificate, 1);
            ELDetailsOfInstallation(certificate, 2, false, 0, "Extent of the installation covered by this certificate");
            await ELDeviations("4. Deviations from standards".ToUpper(), certificate.deviations.ToList(), 72, false);
            ELRelatedReferenceDocuments(certificate, 0, 0);
            ELNextInspection(certificate);
            ELDeclaration("7. Declaration of conformity".ToUpper(), certificate.eng_inspection1, certificate.inspection1_date, certificate.eng_inspection2, certificate.inspection2_date);
            ELDetailsOfContractor("", certificate.con_inspection, EmergencyLightingScheduleType.Generic, null);
            PageNo++;
            ELChecklist("8. Emergency lighting compliancy checklist".ToUpper(), certificate.EmergencyLightingSchedule.ToList(), 18.4);
            ELActionRecommended(certificate.certificate_details.comments);
            // Recounted so that any pages added by the sections above are included before
            // continuation text is placed.
            totalPages = document.Pages.Count;
            // Each stored text block is passed with its key, so continuation text is added only
            // after every section has been drawn.
            foreach (var item in StoredAdditionalText.Keys)
            {
                AddStringToConinuationPage(StoredAdditionalText[item], item);
            }

            // Image pages are appended before PageHeaders runs, so the header pass comes after
            // every page has been created.
            await DrawAssociatedImagesPage(0, customBrush, certificate);
            PageHeaders("Emergency Lighting Completion Certificate".ToUpper(), "For Small New Installations up to 25 Self-Contained Luminaires", certificate.job_no, certificate, customBrush, true, true, true);

            // Update total page count to include the appended associated-images pages
            totalPages = document.Pages.Count;

            // Stamp watermark after all pages exist, so it is drawn on top of any image pages.
            if (Watermark.ToLower() != "no watermark")
            {
                DrawWaterMark(Watermark);
            }

            // Closing every page's graphics must come last, after the watermark and headers, since
            // nothing can be drawn on a page afterwards.
            foreach (var page in document.Pages)
            {
                page.Graphics.CompressAndClose();
            }

            MemoryStream memoryStream = new MemoryStream();
            document.Save(memoryStream, true);

            return memoryStream;
        }

        /// <summary>
        /// Uses the same template as CreateEMS but fills only the client and installation details,
        /// with the blank flag set. Sections 4 to 9 get headers only, drawn at fixed Y positions.
        /// No continuation text, images or watermark are added.
        /// </summary>
        public async Task<MemoryStream> CreateBlankEMS(certificate certificate)
        {
            var stream = await TemplateManager.GetFile("EMS.pdf");
            document = new PdfFixedDocument(stream);
            stream.Dispose();

            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = helvetica;

            PageNo = 0;

            ELDetailsOfTheClient(certificate, 1);
            ELDetailsOfInstallation(certificate, 2, true, 0, "Extent of the installation covered by this certificate");

            // The Y values match where the filled version places each section, so the blank form
            // keeps the same layout.
            DrawSectionHeader("4. Deviations from standards".ToUpper(), ELX, 277, ELFullWidth + .5);

            DrawSectionHeader("5. Related reference documents".ToUpper(), ELX, 400, ELFullWidth);

            DrawSectionHeader("6. Next inspection".ToUpper(), ELX, 556, ELFullWidth);
            DrawSectionHeader("7. Declaration of conformity".ToUpper(), ELX, 602, ELFullWidth);

            // Sections 8 and 9 go on the second page; the action section header sits near its foot
            // at Y 722.
            PageNo++;

            DrawSectionHeader("8. Emergency lighting compliancy checklist".ToUpper(), ELX, 76, ELFullWidth + 1);

            DrawSectionHeader("9. Action recommended or deviation to be reported".ToUpper(), ELX, 722, ELFullWidth);

            PageHeaders("Emergency Lighting Completion Certificate".ToUpper(), "For Small New Installations up to 25 Self-Contained Luminaires", certificate.job_no, certificate, customBrush, true, true, true);

            foreach (var page in document.Pages)
            {
                page.Graphics.CompressAndClose();
            }

            MemoryStream memoryStream = new MemoryStream();
            document.Save(memoryStream, true);

            return memoryStream;
        }

        #endregion
    }
    #endregion

}
