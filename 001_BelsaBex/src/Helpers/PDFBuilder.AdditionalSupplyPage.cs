/*
 * Fills an appended additional-supply template page of the PDF under construction with one
 * supply's characteristics, earthing, bonding and main switch details. It also holds small helpers
 * that draw a schedule result image, stamp a QR barcode, log an error through DataService and
 * abbreviate month names. The methods share the partial class's document, PageNo and slo state.
 * DrawAdditionalSupplyPage must run before other drawing meant for its page, because it moves
 * PageNo to the page it appends. DrawQRCode moves PageNo to the last page. Between DrawString
 * calls, slo keeps whatever X, Y, Width and Height were last assigned.
 */
using Mivoza.Pdf;
using BelsaBex;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using Mivoza.Pdf.Graphics;
using CommunityToolkit.Maui.Converters;
using System;
using System.IO;
using int32 = System.Int32;
using double64 = System.Double;
using BelsaBex.Helpers;
using Microsoft.Maui;
using System.Diagnostics;
using Microsoft.Maui.Controls;
using System.Collections.Immutable;
using PdfImage = Mivoza.Pdf.Graphics.PdfImage;

namespace BelsaBex.Helpers
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// This function draws an additional supply page
        /// </summary>
        /// <param name="supply">The supply to draw</param>
        /// <param name="number">The supply number to draw</param>
        public void DrawAdditionalSupplyPage(supply supply, int number)
        {
            // The template is held as a Base64 string. It is decoded to bytes and wrapped in a
            // memory stream so the document can append it as new page content.
            var Base64String = Convert.FromBase64String(PDFTemplates.AdditionalSupply);
            var stream = new MemoryStream(Base64String);
            document.AppendFile(stream);
            // PageNo is set to the index of the document's last page, so every following draw in
            // this method lands on the appended template. For example, if the document has four
            // pages after the append, PageNo becomes 3.
            PageNo = document.Pages.Count - 1;

            // Section titles bypass slo and are drawn at fixed coordinates with the title font.
            // Passing number 2 gives "Additional Supply 2: Supply Characteristics and Earthing
            // Arrangements".
            document.Pages[PageNo].Graphics.DrawString("Additional Supply " + number.ToString() + ": Supply Characteristics and Earthing Arrangements", titleHelvetica, customBrush, 35, 84);

            // Each DrawString call here takes only the text, and slo's fields are set just before
            // it. Any field not reassigned keeps its earlier value. For example, Height stays 20
            // from the other_conductor field until it is set back to 10 before protective_device.
            slo.X = 36;
            slo.Y = 147;
            slo.Width = 65;
            DrawString(supply.system_type);
            slo.Y = 209;
            slo.Height = 20;
            // other_conductor must not be null, because its Length is read. A value shorter than
            // 15 characters is drawn 5 points lower (214 instead of 209). Longer values stay at
            // 209 inside the 20-point-high box.
            if (supply.other_conductor.Length < 15)
            {
                slo.Y = 214;
            }
            DrawString(supply.other_conductor);
            slo.X = 196;
            slo.Y = 138;
            slo.Width = 40;
            DrawString(supply.nom_voltage_u);
            slo.Y = 159;
            DrawString(supply.nom_frequency);
            slo.Y = 181;
            DrawString(supply.earth_fault);
            slo.Y = 216;
            // Yes/No/LIM fields follow one pattern: "Yes" draws a tick, "No" draws a cross, "LIM"
            // draws that text, and any other value draws an empty string. The comparisons are
            // exact and case-sensitive, so "yes" falls through to the empty branch. The tick or
            // cross is drawn 3 points above slo.Y (at 213 here) using slo's current width and
            // height.
            if (supply.polarity == "Yes")
            {
                DrawTick(slo.X, slo.Y - 3.0f, slo.Width, slo.Height);
            }
            else if (supply.polarity == "No")
            {
                DrawCross(slo.X, slo.Y - 3.0f, slo.Width, slo.Height);
            }
            else if (supply.polarity == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }
            slo.X = 329;
            slo.Y = 138;
            DrawString(supply.nom_voltage_uo);
            slo.Y = 159;
            DrawString(supply.prospective_fault);
            slo.Y = 216;
            slo.Height = 20;
            if (supply.phase_rotation == "Yes")
            {
                // Unlike polarity, the phase rotation mark uses a fixed 15 by 15 size instead of
                // slo's width and height.
                DrawTick(slo.X, slo.Y - 3.0f, 15, 15);
            }
            else if (supply.phase_rotation == "No")
            {
                DrawCross(slo.X, slo.Y - 3.0f, 15, 15);
            }
            else if (supply.phase_rotation == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }
            // Height returns to 10 after the taller 20-point rows, and the fields in the next
            // column rely on it.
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

            document.Pages[PageNo].Graphics.DrawString("Additional Supply " + number.ToString() + ": Particulars of Installation Referred to in the Certificate", titleHelvetica, customBrush, 35, 255);
            slo.X = 36;
            slo.Width = 70;
            slo.Height = 20;
            // The earthing arrangement decides which of two boxes gets a tick. The distributor's
            // facility check accepts both a straight and a curly apostrophe, so either spelling
            // produces the tick.
            if (supply.distributors_facility == "Installation earth electrode")
            {
                slo.Y = 328;
                slo.X = 39;
                DrawString("");
                slo.Y = 371;
                DrawTick(37, 368, 15, 15);
            }
            else if (supply.distributors_facility == "Distributor's Facility" || supply.distributors_facility == "Distributor’s Facility")
            {
                slo.Y = 428;
                DrawTick(37, 325, 15, 15);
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
            slo.X = 237;
            slo.Y = 296;
            slo.Width = 65;
            DrawString(supply.maximum_demand);
            slo.X = 298;

            // A null or empty unit is drawn as a single space rather than passed through.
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
            // The current height is saved so a long electrode location can get a taller box
            // temporarily. For a 35-character location, Y moves from 349 to 345 and Height becomes
            // 30, then Height is restored for the measurement fields below.
            double heightTmp = slo.Height;
            slo.X = 423;
            if (supply.electrode_location.Length >= 30)
            {
                slo.Y -= 4;
                slo.Height = 30;
            }
            DrawString(supply.electrode_location);
            slo.Height = heightTmp;
            slo.X = 231;
            slo.Y = 373;
            slo.Width = 160;
            DrawString(supply.electrode_measurement);
            slo.X = 504;
            slo.Width = 40;
            DrawString(supply.electrode_resistance);

            document.Pages[PageNo].Graphics.DrawString("Additional Supply " + number.ToString() + ": Main Protective Earthing and Bonding Conductors", titleHelvetica, customBrush, 35, 415);
            slo.X = 200;
            slo.Y = 459;
            slo.Width = 60;
            DrawString(supply.earthing_material);
            slo.X = 306;
            DrawString(supply.earthing_csa);
            slo.Height = 20;
            // For the earthing connection, "LIM" is drawn in bold at fixed coordinates instead of
            // through slo, so only the empty case depends on slo's position.
            if (supply.earthing_connection_verified == "Yes")
            {
                DrawTick(480, 457, 15, 15);
            }
            else if (supply.earthing_connection_verified == "No")
            {
                DrawCross(480, 457, 15, 15);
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
            if (supply.bonding_connection_verified == "Yes")
            {
                DrawTick(480, 477, 15, 15);
            }
            else if (supply.bonding_connection_verified == "No")
            {
                DrawCross(480, 477, 15, 15);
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
            slo.Width = 38;
            slo.X = 101;
            slo.Y = 540;
            slo.Height = 20;
            // Each bonded service (water, gas, steel, lightning, oil) draws its Yes/No/LIM mark in
            // a 38-wide cell. Its resistance value follows in a narrow 17-wide, 10-high box just
            // to the right, on the same Y row.
            if (supply.water == "Yes")
            {
                DrawTick(102, 536, 15, 15);
            }
            else if (supply.water == "No")
            {
                DrawCross(102, 536, 15, 15);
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
            // Y is reassigned before each resistance value even where it already matches, so the
            // row does not depend on what the mark branch left in slo.
            DrawString(supply.water_resistance);
            slo.Height = 20;
            slo.X = 248;
            slo.Width = 38;
            if (supply.gas == "Yes")
            {
                DrawTick(249, 536, 15, 15);
            }
            else if (supply.gas == "No")
            {
                DrawCross(249, 536, 15, 15);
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
                DrawTick(398, 536, 15, 15);
            }
            else if (supply.steel == "No")
            {
                DrawCross(398, 536, 15, 15);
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
            if (supply.lightning == "Yes")
            {
                DrawTick(102, 557, 15, 15);
            }
            else if (supply.lightning == "No")
            {
                DrawCross(102, 557, 15, 15);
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
                DrawTick(249, 557, 15, 15);
            }
            else if (supply.oil == "No")
            {
                DrawCross(249, 557, 15, 15);
            }
            else if (supply.oil == "LIM")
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
            slo.Y = 562;
            DrawString(supply.oil_resistance);
            // The free-text "other" service has no Yes/No mark, only its description and
            // resistance on the 562 row.
            slo.X = 397;
            slo.Width = 90;
            slo.Y = 562;
            DrawString(supply.other_specify);
            slo.X = 500;
            slo.Width = 20;
            slo.Y = 562;
            DrawString(supply.other_resistance);

            // Main switch fields are placed by column rather than by row, so Y is set again
            // whenever the X column changes.
            document.Pages[PageNo].Graphics.DrawString("Additional Supply " + number.ToString() + ": Main Switch/Switch-Fuse/Circuit-Breaker/RCD", titleHelvetica, customBrush, 35, 602);
            slo.X = 103;
            slo.Y = 646;
            slo.Width = 190;
            DrawString(supply.switch_location);
            slo.X = 384;
            slo.Width = 40;
            DrawString(supply.device_rating);
            slo.X = 511;
            slo.Y = 666;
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
            slo.Y = 687;
            DrawString(supply.rcd_delay);
            slo.X = 103;
            slo.Y = 688;
            slo.Width = 47;
            DrawString(supply.supply_material);
            slo.Y = 708;

            // test_button treats only "Yes" and "No" as marks, with Height raised to 15 while the
            // mark is drawn and then restored to 10. Any other value, including "LIM" or an empty
            // string, is drawn verbatim at X 384.
            if (supply.test_button == "Yes")
            {
                slo.Height = 15;
                DrawTick(395, slo.Y - 5, 15, 15);
                slo.Height = 10;
            }
            else if (supply.test_button == "No")
            {
                slo.Height = 15;
                DrawCross(395, slo.Y - 5, 15, 15);
                slo.Height = 10;
            }
            else
            {
                slo.X = 384;
                DrawString(supply.test_button);
            }
            // The supply CSA is drawn at 706 rather than the 708 used for the test button row.
            slo.X = 103;
            slo.Y = 706;
            DrawString(supply.supply_csa);
            slo.X = 249;
            slo.Y = 688;
            slo.Width = 42;
            DrawString(supply.voltage_rating);
            slo.X = 384;
            DrawString(supply.current_rating);
            slo.X = 511;
            slo.Y = 707;
            DrawString(supply.rcd_operating_time);
            slo.X = 249;
            slo.Y = 708;
            slo.Width = 40;
            DrawString(supply.capacity);
        }

        /// <summary>
        /// The position is nudged by 8 right and 3 up, so x 100, y 50 draws at 108, 47. The PNG
        /// stream produced for the schedule item is drawn as a 20 by 12 image on whatever page
        /// PageNo currently points to.
        /// </summary>
        public void DrawScheduleResult(double x, double y, schedule_item schedule)
        {
            x += 8;
            y -= 3;
            var memStream = ScheduleResultSolver(schedule);
            var Base64SignatureImage = new PdfPngImage(memStream);

            document.Pages[PageNo].Graphics.DrawImage(Base64SignatureImage, x, y, 20, 12);
        }
        public void DrawQRCode()
        {
            // PageNo is reset to the last page, so the barcode goes on the final page regardless
            // of where earlier drawing happened.
            PageNo = document.Pages.Count - 1;

            //Generate and draw Barcode.
            PdfQrBarcode BarCode = new PdfQrBarcode();
            // XDimension sets the module size of the QR symbol, and the data is encoded as UTF-8
            // before the barcode is drawn at 265, 720.
            BarCode.XDimension = 2;
            BarCode.Data = "http://www.vendor.example/";
            BarCode.CharacterSet = PdfQrBarcodeCharacterSet.Utf8;

            document.Pages[PageNo].Graphics.DrawBarcode(BarCode, 265, 720);
        }

        /// <summary>
        /// The method is async void, so the caller continues once the first await is reached and
        /// cannot await the send. The log entry combines the stored access key, the local time and
        /// the given message, then passes it to DataService.
        /// </summary>
        public async void LogError(string error)
        {

            LogErrorModel logError = new LogErrorModel()
            {
                access_key = AppSettings.GetSetting("access_key"),
                date_stamp = DateTime.Now,
                error_details = error
            };

            await DataService.LogError(logError);
        }

        /// <summary>
        /// Month names are matched case-insensitively by lowering them first, and full English
        /// names map to three-letter forms. For example, "SEPTEMBER" gives "Sep", while "Sept" or
        /// any other text gives an empty string. month must not be null, because ToLower is called
        /// on it.
        /// </summary>
        private string AbbrMonth(string month)
        {
            switch (month.ToLower())
            {
                case "january":
                    return "Jan";
                case "february":
                    return "Feb";
                case "march":
                    return "Mar";
                case "april":
                    return "Apr";
                case "may":
                    return "May";
                case "june":
                    return "Jun";
                case "july":
                    return "Jul";
                case "august":
                    return "Aug";
                case "september":
                    return "Sep";
                case "october":
                    return "Oct";
                case "november":
                    return "Nov";
                case "december":
                    return "Dec";
                default:
                    return "";
            }
        }
    }
}
