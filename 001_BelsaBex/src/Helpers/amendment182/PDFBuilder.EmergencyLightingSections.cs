/*
 * Draws the fixed-position sections of emergency lighting certificates onto the shared PDF
 * document: installation and contractor addresses, extent and reference text, purpose and
 * arrangement ticks, checklists, deviations, declarations and comments. Every section sets the
 * shared layout object `slo` (X, Y, Width, Height, alignment) before each text call, and draws
 * onto `document.Pages[PageNo]`, so `PageNo` chooses the target page and any setting left on `slo`
 * carries into the next call. Long free text goes through `DrawStringWithPossibleContinuation`.
 * Deviations that overflow their box are drawn onto extra pages loaded from a template, after
 * which `PageNo` is set back. Shared helpers draw the filled section header bars, Yes/No/N/A
 * marks, schedule comments and row rules for the test result layouts.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics;
using BelsaBex.Models;
using BelsaBex.Helpers;
using BelsaBex.Enums;
using IxsaNia.Helpers;
using IxsaNia.Enums;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxsaNia.Models;
using PdfPage = Mivoza.Pdf.PdfPage;

namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Draws the installation details and extent sections. `index` numbers the two headers, and
        /// the extent header uses `index + 1`. `onlyAddress` skips the N/A fallback, the work-type
        /// ticks and the extent text, but both headers are still drawn. `extentContentOffset` moves
        /// only the extent text, not its header.
        /// </summary>
        void ELDetailsOfInstallation(certificate certificate, int index = 2, bool onlyAddress = false, double extentContentOffset = 0, string extentTitle = "Extent of the installation covered by this certificate")
        {
            // `ToUpper` applies only to the literal; the leading index is a number, so uppercasing
            // the whole title would give the same result.
            DrawSectionHeader(index + ". Installation details".ToUpper(), 301.5, 75, 272.8);

            // Top-left aligned, with long words forced to wrap, so an unbroken address token stays
            // inside the 245-wide column.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;
            slo.X = 317;
            slo.Y = 115;
            slo.Width = 245;
            slo.Height = 10;
            slo.ForceLongWordsWrap = true;

            // A client-as-installation flag takes priority over any stored installation address.
            if (certificate.ClientIsInstallationBool == true)
            {
                DrawString("As Client");
            }
            else if (certificate.installation != null)
            {
                // The address is printed as four 10-unit rows: address1, then address2/address3,
                // then town, then county/postcode. Empty rows are collapsed upwards below.
                string address1 = certificate.installation.address1;
                DrawString(address1);
                slo.Y += 10;

                string address2addr3 = "";
                string town_postcode_county = "";
                string county_postcode = "";

                if (!string.IsNullOrEmpty(certificate.installation.address2))
                {
                    address2addr3 = certificate.installation.address2;
                }

                // Joining with ", " and then stripping a leading ", " drops the separator when
                // address2 was empty. For example, "" plus "Mill Lane" gives ", Mill Lane", which
                // becomes "Mill Lane".
                if (!string.IsNullOrEmpty(certificate.installation.address3))
                {
                    address2addr3 = address2addr3 + ", " + certificate.installation.address3;
                    if (address2addr3.StartsWith(", "))
                    {
                        address2addr3 = address2addr3.Substring(2);
                    }
                }

                // When county is empty or null, the joined text starts with ", " and is trimmed to
                // the postcode alone. When both are empty it trims to "" and is replaced by a
                // single space below.
                county_postcode = certificate.installation.county + ", " + certificate.installation.postcode;
                if (county_postcode.StartsWith(", "))
                {
                    county_postcode = county_postcode.Substring(2);
                }

                town_postcode_county = certificate.installation.town;

                if (string.IsNullOrEmpty(county_postcode))
                {
                    county_postcode = " ";
                }


                // Collapsing rules: an empty town line takes the county/postcode line, and an
                // empty address2/3 line then takes the town line. Each freed slot becomes " ", so
                // blank rows end up at the bottom. Example: address2/3 empty, town "Leeds", county
                // empty, postcode "LS1" gives the rows "Leeds", "LS1", " ".
                if (string.IsNullOrEmpty(town_postcode_county))
                {
                    town_postcode_county = county_postcode;
                    county_postcode = " ";
                }

                if (string.IsNullOrEmpty(address2addr3))
                {
                    address2addr3 = town_postcode_county;
                    town_postcode_county = county_postcode;
                    county_postcode = " ";
                }

                DrawString(address2addr3);
                slo.Y += 10;
                DrawString(town_postcode_county);
                slo.Y += 10;
                DrawString(county_postcode);
            }
            else if (!onlyAddress)
            {
                DrawString("N/A");
            }


            if (!onlyAddress)
            {

                // Work-type ticks appear only on the two completion certificate types.
                if (certificate.type == CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations || certificate.type == CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations)
                {
                    slo.Width = 40;
                    slo.Height = 20;
                    int y = 161;
                    // Matching is exact and case-sensitive. An `eic_type` that matches none of the
                    // three strings draws no tick, and all three ticks share y 161.
                    switch (certificate.certificate_details.eic_type)
                    {
                        case "New installation":
                            DrawTick(399, y, 15, 15);
                            break;
                        case "Addition to an existing installation":
                            DrawTick(469, y, 15, 15);
                            break;
                        case "Alteration to an existing installation":
                            DrawTick(544, y, 15, 15);
                            break;
                    }
                }
            }

            DrawSectionHeader(((index + 1) + ". " + extentTitle).ToUpper(), ELX, 190, ELFullWidth);

            if (!onlyAddress)
            {
                slo.X = 37;
                slo.Y = 215 + extentContentOffset;
                slo.Width = 522;
                slo.Height = 40;
                // Text that does not fit in the 40-high box is handed on under the given heading.
                DrawStringWithPossibleContinuation(certificate.certificate_details.installation_extent, "Extent of the installation covered by this certificate", slo.Height);
            }
        }

        /// <summary>
        /// The title and text offsets are independent. Text starts 114 units below the unshifted
        /// header (400 versus 514), so callers that move one usually move the other.
        /// </summary>
        void ELRelatedReferenceDocuments(certificate certificate, double yTitleOffset = 0, double yTextOffset = 0)
        {
            DrawSectionHeader("5. Related reference documents".ToUpper(), ELX, 400 + yTitleOffset, ELFullWidth);
            slo.X = 37;
            slo.Y = 514 + yTextOffset;
            slo.Width = 522;
            slo.Height = 34;
            DrawStringWithPossibleContinuation(certificate.certificate_details.report_extent, "Related reference documents", slo.Height);
        }
        /// <summary>
        /// Prints the next inspection value into a fixed single-line field on the right of the
        /// section.
        /// </summary>
        void ELNextInspection(certificate certificate)
        {
            DrawSectionHeader("6. Next inspection".ToUpper(), ELX, 556, ELFullWidth);
            slo.X = 387;
            slo.Y = 581;
            slo.Width = 177;
            slo.Height = 10;
            DrawString(certificate.certificate_details.next_inspection);
        }

        /// <summary>
        /// Draws a deviation table and pages out any overflow. The first block starts at y 324 plus
        /// `contentYOffset`, with height `maxHeight`. Each continuation page gives a 685-high block
        /// starting at y 122. The method always returns true.
        /// </summary>
        async Task<bool> ELDeviations(string title, List<EmergencyLightingDeviation> deviations, double maxHeight = 72, bool hideType = false, double titleYOffset = 0, double contentYOffset = 0, bool appendRemainingToEnd = true)
        {
            DrawSectionHeader(title.ToUpper(), ELX, 277 + titleYOffset, ELFullWidth + 0.5);

            List<EmergencyLightingDeviation> remaining = DrawDeviations(324 + contentYOffset, maxHeight, deviations, hideType);

            if (remaining.Count > 0)
            {
                // Continuation pages change `PageNo` so that later headers and rows land on them.
                // The original page is restored afterwards so the caller keeps drawing on the main
                // page.
                int oldPageNo = PageNo;

                while (remaining.Count > 0)
                {
                    // Counts each continuation page added, through a shared counter.
                    AdditionalPageOffset++;
                    var stream = await TemplateManager.GetFile("DeviationContinuationPage.pdf");

                    // When appending, the new page goes at the end of the document. Otherwise it
                    // is inserted directly after the current page, and each further continuation
                    // follows the one before it.
                    if (appendRemainingToEnd)
                    {
                        document.AppendFile(stream);
                        PageNo = document.Pages.Count - 1;
                    }
                    else
                    {
                        document.InsertFile(PageNo + 1, PageNo + 1, stream);
                        PageNo++;
                    }

                    // The template stream is disposed once it has been merged into the document.
                    stream.Dispose();

                    DrawSectionHeader((title + " Continuation").ToUpper(), ELX, 75, ELFullWidth + 0.5);
                    int countBefore = remaining.Count;
                    remaining = DrawDeviations(122, 685, remaining);
                    // If a whole continuation page fits no further items, for example one entry
                    // taller than 685, the loop stops instead of adding pages forever, and the
                    // leftover items are not drawn.
                    if (remaining.Count == countBefore)
                    {
                        break;
                    }
                }

                PageNo = oldPageNo;
            }

            return true;
        }

        /// <summary>
        /// Fills the declaration with up to two signers. The first signer's row is at y 741 with a
        /// signature box at (416, 718), and the second is at y 786 with a box at (416, 763). Each
        /// signature box is 145 by 33. The title offset moves only the header; the rows stay fixed.
        /// </summary>
        void ELDeclaration(string title, engineer engineer, DateTime date, engineer? engineer2 = null, DateTime? date2 = null, double titleYOffset = 0)
        {
            DrawSectionHeader(title, ELX, 602 + titleYOffset, ELFullWidth);


            slo.Y = 741;
            slo.X = 58;
            if (engineer != null)
            {
                slo.Width = 84;
                DrawString(engineer.name);
                slo.X = 186;
                slo.Width = 84;
                DrawString(engineer.position);
                slo.X = 305;
                slo.Width = 54;
                // Dates are printed as day/month/year, for example 05/03/2024.
                DrawString(date.ToString("dd/MM/yyyy"));

                // A signature image is drawn only when both a URL and the downloaded bytes are
                // present. With a URL but no bytes, the box is left blank. With no URL, "N/A" is
                // printed in its place.
                if (!string.IsNullOrEmpty(engineer.signature_url))
                {
                    if (engineer.signature_bytes != null)
                    {
#pragma warning disable CS8604
                        var ms = new MemoryStream(engineer.signature_bytes);
#pragma warning restore CS8604
                        try
                        {
                            // The bytes are tried as PNG first. If decoding throws, the stream is
                            // rewound to the start, because the failed attempt has already read
                            // from it, and decoded again as JPEG.
                            var image = new PdfPngImage(ms);
                            document.Pages[PageNo].Graphics.DrawImage(image, 416, 718, 145, 33);
                        }
                        catch
                        {
                            ms.Position = 0;
                            var image = new PdfJpegImage(ms);
                            document.Pages[PageNo].Graphics.DrawImage(image, 416, 718, 145, 33);
                        }
                        ms.Dispose();
                    }
                }
                else
                {
                    slo.X = 416;
                    slo.Y = 718;
                    slo.Width = 100;
                    DrawString("N/A");
                }
            }
            else
            {
                // With no signer, "N/A" goes into each of the four slots: name, position, date and
                // signature.
                slo.Width = 58;
                DrawString("N/A");
                slo.X = 186;
                DrawString("N/A");
                slo.X = 305;
                DrawString("N/A");
                slo.X = 416;
                slo.Y = 718;
                DrawString("N/A");
            }


            slo.Y = 786;
            slo.X = 58;
            if (engineer2 != null)
            {
                slo.Width = 84;
                DrawString(engineer2.name);
                slo.X = 186;
                slo.Width = 84;
                DrawString(engineer2.position);

                // The second signer's date slot is left empty when `date2` is null.
                if (date2 != null)
                {
                    slo.X = 305;
                    slo.Width = 54;
                    DrawString(((DateTime)date2).ToString("dd/MM/yyyy"));
                }

                // Same PNG-then-JPEG rule as the first signer, drawn 45 units lower.
                if (!string.IsNullOrEmpty(engineer2.signature_url))
                {
                    if (engineer2.signature_bytes != null)
                    {
#pragma warning disable CS8604
                        var ms = new MemoryStream(engineer2.signature_bytes);
#pragma warning restore CS8604
                        try
                        {
                            var image = new PdfPngImage(ms);
                            document.Pages[PageNo].Graphics.DrawImage(image, 416, 763, 145, 33);
                        }
                        catch
                        {
                            ms.Position = 0;
                            var image = new PdfJpegImage(ms);
                            document.Pages[PageNo].Graphics.DrawImage(image, 416, 763, 145, 33);
                        }
                        ms.Dispose();
                    }
                }
                else
                {
                    slo.X = 416;
                    slo.Y = 763;
                    slo.Width = 100;
                    DrawString("N/A");
                }
            }
            else
            {
                slo.Width = 58;
                DrawString("N/A");
                slo.X = 186;
                DrawString("N/A");
                slo.X = 305;
                DrawString("N/A");
                slo.X = 416;
                slo.Y = 763;
                DrawString("N/A");
            }
        }

        /// <summary>
        /// Draws the contractor block from y 671 downwards. The name and address occupy the left
        /// column. Governing body, enrolment number and branch number sit to the right, at X
        /// positions and widths that depend on whether the schedule type is Generic. For
        /// non-Generic types, a logo and governing body images are also drawn. Note that `title` is
        /// not drawn by this method.
        /// </summary>
        void ELDetailsOfContractor(string title, contractor contractor, EmergencyLightingScheduleType type = EmergencyLightingScheduleType.Generic, byte[] logo_bytes = null)
        {
            if (contractor != null)
            {
                slo.X = 73;
                slo.Y = 671;
                slo.Width = 220;
                DrawString(contractor.name);
                slo.Y += 10;

                string address1 = contractor.address1;
                DrawString(address1);
                slo.Y += 10;

                string address2addr3 = "";
                string town_postcode_county = "";
                string county_postcode = "";

                if (!string.IsNullOrEmpty(contractor.address2))
                {
                    address2addr3 = contractor.address2;
                }

                if (!string.IsNullOrEmpty(contractor.address3))
                {
                    address2addr3 = address2addr3 + ", " + contractor.address3;
                    if (address2addr3.StartsWith(", "))
                    {
                        address2addr3 = address2addr3.Substring(2);
                    }
                }

                // Unlike the installation address, town and county/postcode are merged onto one
                // line below. After the merge, the fourth line is always the single-space
                // placeholder.
                county_postcode = contractor.county + ", " + contractor.postcode;
                if (county_postcode.StartsWith(", "))
                {
                    county_postcode = county_postcode.Substring(2);
                }

                town_postcode_county = contractor.town;

                if (string.IsNullOrEmpty(county_postcode))
                {
                    county_postcode = " ";
                }
                else
                {
                    // Example: town "Leeds", county empty, postcode "LS1" gives "Leeds, LS1". An
                    // empty town gives ", LS1" here, because the leading separator is not trimmed.
                    town_postcode_county = town_postcode_county + ", " + county_postcode;
                    county_postcode = " ";
                }


                if (string.IsNullOrEmpty(town_postcode_county))
                {
                    town_postcode_county = county_postcode;
                    county_postcode = " ";
                }

                if (string.IsNullOrEmpty(address2addr3))
                {
                    address2addr3 = town_postcode_county;
                    town_postcode_county = county_postcode;
                    county_postcode = " ";
                }

                DrawString(address2addr3);
                slo.Y += 10;
                DrawString(town_postcode_county);
                slo.Y += 10;
                if (!string.IsNullOrEmpty(county_postcode)) DrawString(county_postcode);

                // Right-hand fields. Generic layouts put the governing body at x 358, width 77.
                // Other types use x 402, width 55, and move the enrolment number next to the
                // branch number at x 487.
                slo.Y = 671;
                if (type == EmergencyLightingScheduleType.Generic)
                {
                    slo.X = 358;
                }
                else
                {
                    slo.X = 402;
                }

                if (type == EmergencyLightingScheduleType.Generic)
                {
                    slo.Width = 77;
                }
                else
                {
                    slo.Width = 55;
                }

                slo.Height = 14;

                // The governing body is vertically centred in a 14-high box, and the previous
                // vertical alignment is restored so later rows keep their alignment.
                var previousValue = slo.VerticalAlign;
                slo.VerticalAlign = PdfStringVerticalAlign.Middle;
                // Shortens one long governing body name so it fits the narrow field.
                DrawString(contractor.governing_body.Replace("NICEIC Domestic Installer", "NICEIC (DI)"));
                slo.VerticalAlign = previousValue;

                slo.Y = 698;
                if (type == EmergencyLightingScheduleType.Generic)
                {
                    slo.Width = 205;
                }
                else
                {
                    slo.Width = 75;
                }

                if (type != EmergencyLightingScheduleType.Generic)
                {
                    slo.X = 487;
                }

                DrawString(contractor.enrolment_no);

                // The branch number always sits at (487, 674), whatever the type.
                slo.Y = 674;
                slo.X = 487;
                slo.Width = 75;
                DrawString(contractor.branch_no);

                if (type != EmergencyLightingScheduleType.Generic)
                {
                    if (logo_bytes != null && logo_bytes.Length > 0)
                    {
                        // The logo is decoded as PNG, or as JPEG if that throws, with the stream
                        // rewound before each attempt.
                        var ms = new MemoryStream(logo_bytes);
                        PdfImage image;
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

                        double targetHeight = 36;
                        double targetWidth = 96;

                        // The logo is scaled to a height of 36. Example: a 200×100 image gives a
                        // scale of 2.78 and a width of 72, which fits within 96. A 400×100 image
                        // would be 144 wide, so it is rescaled against width 120, giving a height
                        // of 30, and drawn 96 wide.
                        double scale = image.Height / targetHeight;
                        double width = image.Width / scale;

                        if (width > targetWidth)
                        {
                            scale = image.Width / 120d;
                            targetHeight = image.Height / scale;
                            width = 96;
                        }

                        if (logo_bytes != null && logo_bytes.Length > 0)
                        {
                            // The logo is drawn right-aligned so that it ends at x 346, on the
                            // first page only, and only when that page is at most 700 units wide.
                            if (document.Pages[0].Width <= 700)
                            {
                                document.Pages[0].Graphics.DrawImage(image, 346 - width, 671, width, targetHeight);
                            }
                        }
                    }
                    DrawGoverningBodyImages(69, 685, contractor, 22);
                }
            }
            else
            {
                // With no contractor, "N/A" fills the name slot and each right-hand field, using
                // the same type-dependent positions as above. The only difference is that the
                // governing body placeholder sits at y 674.
                slo.X = 73;
                slo.Y = 671;
                slo.Width = 40;
                DrawString("N/A");
                slo.Y = 674;
                if (type == EmergencyLightingScheduleType.Generic)
                {
                    slo.X = 358;
                    slo.Width = 77;
                }
                else
                {
                    slo.Width = 55;
                    slo.X = 402;
                }
                DrawString("N/A");
                slo.Y = 698;
                if (type == EmergencyLightingScheduleType.Generic)
                {
                    slo.Width = 205;
                }
                else
                {
                    slo.Width = 75;
                }

                if (type != EmergencyLightingScheduleType.Generic)
                {
                    slo.X = 487;
                }

                DrawString("N/A");

                slo.Y = 674;
                slo.X = 487;
                slo.Width = 75;
                DrawString("N/A");
            }
        }

        /// <summary>
        /// Fills the purpose, arrangement, classification and test instrument sections of one page.
        /// The tick grid columns are at x 32, 171, 312 and 452, and the rows are about 21 units
        /// apart.
        /// </summary>
        void ELSystem(certificate certificate)
        {
            DrawSectionHeader("8. Purpose of Emergency Lighting".ToUpper(), ELX, 75, ELFullWidth + 1);
            // `DrawTickCrossNa` draws its N/A text with the current `slo` size, so the 15×15 box
            // is set once before all the marks.
            slo.Width = 15;
            slo.Height = 15;
            DrawTickCrossNa(certificate.certificate_details.emergency_escape_lighting, 32, 96);
            DrawTickCrossNa(certificate.certificate_details.emergency_safety_lighting, 171, 96);
            DrawTickCrossNa(certificate.certificate_details.open_area_lighting, 312, 96);

            DrawTickCrossNa(certificate.certificate_details.standby_lighting, 32, 117);
            DrawTickCrossNa(certificate.certificate_details.partial_standby_lighting, 171, 117);
            DrawTickCrossNa(certificate.certificate_details.high_risk_task_area_lighting, 312, 117);

            DrawSectionHeader("9. Arrangement of emergency lighting".ToUpper(), ELX, 142, ELFullWidth + 1);
            DrawTickCrossNa(certificate.certificate_details.self_contained_emergency_luminaire, 32, 162);
            DrawTickCrossNa(certificate.certificate_details.central_battery_system, 171, 162);
            DrawTickCrossNa(certificate.certificate_details.combined_emergency_luminaire, 312, 162);
            DrawTickCrossNa(certificate.certificate_details.standby_generator_system, 452, 162);

            DrawSectionHeader("10. CLASSIFICATION OF EMERGENCY LIGHTING (as defined in Annex F of BS 5266-1)", ELX, 189, ELFullWidth + 1);
            // Classification is two rows at y 221 and 236. Type, mode, facilities and duration
            // fill 134-wide columns at x 23, 162, 301 and 439.
            slo.X = 23;
            slo.Y = 221;
            slo.Width = 134;
            slo.Height = 10;
            DrawString(certificate.certificate_details.el_category_type_1);
            slo.X = 162;
            DrawString(certificate.certificate_details.el_category_mode_1);
            slo.X = 301;
            DrawString(certificate.certificate_details.el_category_facilities_1);
            slo.X = 439;
            DrawString(certificate.certificate_details.el_category_duration_1);
            slo.X = 23;
            slo.Y = 236;
            DrawString(certificate.certificate_details.el_category_type_2);
            slo.X = 162;
            DrawString(certificate.certificate_details.el_category_mode_2);
            slo.X = 301;
            DrawString(certificate.certificate_details.el_category_facilities_2);
            slo.X = 439;
            DrawString(certificate.certificate_details.el_category_duration_2);
            // The test instruments header is placed near the bottom of the page, at y 756.
            DrawSectionHeader("12. TEST INSTRUMENTS (serial numbers)", ELX, 756, ELFullWidth + 1);
            slo.X = 74;
            slo.Y = 787;
            slo.Width = 227;
            DrawString(certificate.certificate_details.serial_multifunction);
            slo.X = 337;
            DrawString(certificate.certificate_details.serial_resistance);
        }

        /// <summary>
        /// Marks a checklist's result column at x 545. Rows start at y 138 plus `checklistYOffset`
        /// and advance by `increment` per item. Header rows and hidden clauses draw no mark but
        /// still advance y, so rows stay aligned with the printed form.
        /// </summary>
        void ELChecklist(string title, List<EmergencyLightingScheduleItem> items, double increment = 18.4, double titleYOffset = 0, double checklistYOffset = 0, bool small = false)
        {
            DrawSectionHeader(title, ELX, 76 + titleYOffset, ELFullWidth + 1);

            double y = 138 + checklistYOffset;

            slo.Width = 15;
            slo.Height = 15;
            foreach (var item in items)
            {
                // Spacing tweaks before drawing move this item's own mark. The tweaks after
                // drawing move every following item. Example: id 67 adds 9 before and 9 after, so
                // the next row is 18 units plus `increment` lower.
                if (item.id == 11)
                {
                    y += 5;
                }
                else if (item.id == 90 || item.id == 124 || item.id == 43 || item.id == 77)
                {
                    y += 4;
                }
                else if (item.id == 131 || item.id == 140)
                {
                    y += 3;
                }
                else if (item.id == 67)
                {
                    y += 9;
                }
                else if (item.id == 128)
                {
                    y += -2;
                }
                else if (item.id == 136)
                {
                    y += 5 + 2.5;
                }

                if (!item.IsHeader && !item.HideClause)
                {
                    // Only the exact outcomes "Yes", "No" and "NA" are drawn; any other value
                    // leaves the cell blank. `small` switches to the smaller tick and cross and
                    // nudges N/A text less.
                    switch (item.result.Outcome)
                    {
                        case "Yes":
                            DrawTick(545, y, 15, 15, smallTick: small);
                            break;
                        case "No":
                            DrawCross(545, y, 15, 15, smallCrossBool: small);
                            break;
                        case "NA":
                            slo.X = 545;
                            if (small)
                            {
                                slo.Y = y + 1.5;
                            }
                            else
                            {
                                slo.Y = y + 5;
                            }
                            DrawString("N/A");
                            break;
                    }
                }

                // The extra gap after clause 5.2.9 applies only with the default increment of
                // 18.4. Compact layouts that pass another increment do not get it.
                if (item.ClauseNumber == "5.2.9" && increment == 18.4)
                {
                    y += 5.5;
                }

                if (item.id == 43)
                {
                    y += 4.5;
                }

                if (item.id == 90 || item.id == 131)
                {
                    y += 3;
                }
                else if (item.id == 67)
                {
                    y += 9;
                }
                else if (item.id == 79 || item.id == 77)
                {
                    y += 2;
                }
                else if (item.id == 136)
                {
                    y += 5;
                }
                else if (item.id == 140)
                {
                    y += 1;
                }
                else if (item.id == 124)
                {
                    y += 2;
                }

                y += increment;
            }
        }

        /// <summary>
        /// Comments get almost a full page (678 high from y 120). Anything beyond that goes to a
        /// continuation page.
        /// </summary>
        void ELGeneralComments(string comments)
        {
            DrawSectionHeader("13. General Comments".ToUpper(), ELX, 75, ELFullWidth + 1);

            slo.X = 30;
            slo.Y = 120;
            slo.Width = 537;
            slo.Height = 678;
            DrawStringWithPossibleContinuation(comments, "General Comments", slo.Height);
        }

        /// <summary>
        /// Prints the action/deviation text in a 50-high box at the foot of the page, sending any
        /// overflow to a continuation page.
        /// </summary>
        void ELActionRecommended(string action)
        {
            DrawSectionHeader("9. Action recommended or deviation to be reported".ToUpper(), ELX, 722, ELFullWidth);

            slo.X = 36;
            slo.Y = 750;
            slo.Width = 522;
            slo.Height = 50;
            DrawStringWithPossibleContinuation(action, "Action recommended or deviation to be reported", slo.Height);
        }

        /// <summary>
        /// Draws deviation rows from `start` until the next row would not fit in `maxHeight`.
        /// Returns the items not drawn (the input list minus the drawn prefix) so the caller can
        /// continue them on another page. Empty details are replaced with "N/A" on the item itself.
        /// </summary>
        private List<EmergencyLightingDeviation> DrawDeviations(double start, double maxHeight, List<EmergencyLightingDeviation> deviations, bool hideType = false)
        {
            double y = start;
            int count = 0;
            foreach (var item in deviations)
            {
                if (string.IsNullOrEmpty(item.Details))
                {
                    item.Details = "N/A";
                }
                // Row height is the taller of the measured details text and the clause number
                // wrapped at width 60. The details text is measured at the same width it is drawn
                // with: 473 without the type column, 412 with it.
                double heightOfText = PdfTextEngine.GetStringHeight(item.Details, sao.Font, hideType ? 473 : 412);

                if (!string.IsNullOrEmpty(item.ClauseNumber))
                {
                    double clauseHeight = PdfTextEngine.GetStringHeight(item.ClauseNumber, sao.Font, 60);
                    if (clauseHeight > heightOfText)
                    {
                        heightOfText = clauseHeight;
                    }
                }

                // The last item may use the full `maxHeight`. Any earlier item must leave 10 units
                // for the continuation notice. Example: start 324 and maxHeight 72 allow the last
                // row to end by 396, and other rows by 386.
                if (count + 1 >= deviations.Count && (y + heightOfText) > (start + maxHeight) || count + 1 < deviations.Count && (y + heightOfText) > (start + maxHeight - 10))
                {
                    slo.Y = y - 2;
                    slo.X = 202;
                    slo.Height = 10;
                    slo.Width = 300;
                    DrawString("-- Please see Deviations from the Standard continuation page for additional items --");
                    break;
                }
                
                slo.X = 23;
                slo.Y = y;
                slo.Width = 63;
                slo.Height = 10;
                // The type and clause columns are centred and use the full row height. Alignment
                // is reset to Left before the details are drawn.
                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;

                slo.Width = 60;
                slo.Height = heightOfText;
                if (!hideType)
                {
                    DrawString(item.TypeStr);

                    slo.X = 90;
                    DrawString(item.ClauseNumber);

                    slo.X = 158;
                    slo.Width = 412;
                }
                else
                {
                    slo.X = 26;
                    DrawString(item.ClauseNumber);

                    slo.X = 97;
                    slo.Width = 473;
                }
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                DrawString(item.Details);

                // After each row: a 2-unit gap, a full-width rule, then 5 more before the next
                // row, so each row takes its text height plus 7.
                y += heightOfText + 2;

                document.Pages[PageNo].Graphics.DrawLine(blackPen, new PdfPoint(21, y), new PdfPoint(574, y));
                y += 5;
                count++;
            }

            deviations = deviations.Skip(count).ToList();

            return deviations;
        }

        /// <summary>
        /// Draws a tick for "Yes" and a cross for "No". Any other value, including null, prints
        /// "N/A" 4 units lower. The N/A text uses whatever `slo` width and height the caller left
        /// set.
        /// </summary>
        void DrawTickCrossNa(string value, double x, double y)
        {
            switch (value)
            {
                case "Yes":
                    DrawTick(x, y, 15, 15);
                    break;
                case "No":
                    DrawCross(x, y, 15, 15);
                    break;
                default:
                    slo.X = x;
                    slo.Y = y + 4;
                    DrawString("N/A");
                    break;
            }
        }

        /// <summary>
        /// Draws a 14-high filled bar with the title in white, inset by (3, 4). The shared title
        /// font is switched to 8-point bold and then restored, so other text drawn with it is
        /// unaffected.
        /// </summary>
        public void DrawSectionHeader(string title, double x, double y, double width = 552.5)
        {
            double previousSize = titleHelvetica.Size;
            titleHelvetica.Size = 8;
            bool previousBold = titleHelvetica.Bold;
            titleHelvetica.Bold = true;
            document.Pages[PageNo].Graphics.DrawRectangle(customBrush, x, y, width, 14);
            document.Pages[PageNo].Graphics.DrawString(title, titleHelvetica, new PdfBrush(PdfRgbColor.White), x + 3, y + 4);
            titleHelvetica.Bold = previousBold;
            titleHelvetica.Size = previousSize;
        }

        /// <summary>
        /// Writes a schedule item's comment at x 460. Comments of 32 characters or fewer are
        /// printed inline. Longer comments on Fail, C1, C2, C3 or FI results print "See
        /// Observation" only. Longer comments on other results print "See Continuation Page" and
        /// add the full text there, labelled with the item number. A missing result draws nothing.
        /// </summary>
        private void SSFDrawScheduleResult(schedule_item schedule)
        {
            if (schedule.result == null)
            {
                return;
            }

            slo.X = 460;
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

            if ((schedule.result.result == ScheduleResult.Fail || schedule.result.result == ScheduleResult.C1 || schedule.result.result == ScheduleResult.C2 || schedule.result.result == ScheduleResult.C3 || schedule.result.result == ScheduleResult.FI) &&
                schedule.result.comment.Length > 32)
            {
                DrawString("See Observation");
            }
            else if (schedule.result.comment.Length > 32)
            {
                DrawString("See Continuation Page");

                AddStringToConinuationPage(schedule.result.comment, $"Schedule Item: {schedule.ItemNo}");
            }
            else
            {
                DrawString(schedule.result.comment);
            }
        }
        
        /// <summary>
        /// Draws a row rule at the layout's `combinedY` and then advances it by 13.2, with `slo.Y`
        /// moving 8 in total. `ref` lets the caller's layout value keep the advanced position for
        /// the next row.
        /// </summary>
        void DrawLine(ref SSF_1_5_5_INSTALLATION_SCHEDULE_OF_TEST_RESULT_LAYOUT b)
        {
            slo.Y = slo.Y + 5;
            document.Pages[PageNo].Graphics.DrawLine(blackPen, 21.5, b.combinedY, 575, b.combinedY);
            slo.Y = slo.Y + 3;
            b.combinedY = b.combinedY + 13.2;
        }

        /// <summary>
        /// Same rule drawing and 13.2 advance as the overload above, for the 1.3.3 test result
        /// layout.
        /// </summary>
        void DrawLine(ref SSF_1_3_3_TEST_RESULT_LAYOUT b)
        {
            slo.Y = slo.Y + 5;
            document.Pages[PageNo].Graphics.DrawLine(blackPen, 21.5, b.combinedY, 575, b.combinedY);
            slo.Y = slo.Y + 3;
            b.combinedY = b.combinedY + 13.2;
        }


    }
}
