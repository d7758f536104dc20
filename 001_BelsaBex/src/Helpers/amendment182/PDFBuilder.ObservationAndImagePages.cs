/*
 * Lays out the observations section of the certificate PDF and then hands off to image drawing.
 * DrawObservationPage starts on page index 2 and marks the overall outcome box. It then walks
 * certificate.observations, drawing each row's number, comment and result icon, and gathers the
 * numbers of C1, C2, C3, FI, LIM and NV observations into comma-led strings. A running height
 * total decides when a page is full: the code summaries are drawn in the footer before
 * ShowNextPage is awaited, and again after the loop on the final page. Layout state lives in the
 * shared slo and sao objects, PageNo, combinedY and the code strings, so these calls depend on
 * running in order on one builder.
 */
using System;
using System.Threading.Tasks;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using System.Linq;
using BelsaBex.Models;

using System.IO;

namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Page index 2 is drawn on at once, so the document must already hold at least three
        /// pages. y only places the section heading, and customBrush is used only for that heading.
        /// </summary>
        public async Task DrawObservationPage(double y, PdfBrush customBrush, certificate certificate)
        {
            // Move to page 2
            PageNo = 2;

            // Set bottom Pass/Fail Y, X and Height
            slo.Y = 472;
            // Height 20 applies to the N/A string drawn in either branch below; both branches
            // replace X before drawing.
            slo.X = 546;
            slo.Height = 20;

            // We dont have Observations
            if (certificate.observations.Count() == 0)
            {
                // With no observations, N/A goes in the box at X 543 and the tick at X 362; with
                // observations the two positions are swapped.
                slo.X = 543;
                slo.Y = 472;
                DrawString("N/A");
                DrawTick(362, 467, 15, 15, true, false);
            }
            // We have Observations
            else if (certificate.observations.Count() > 0)
            {
                slo.X = 362;
                slo.Y = 472;
                DrawString("N/A");
                DrawTick(544, 467, 15, 15, true, false);
            }

            // Init Y position
            slo.Y = y;
            slo.Height = 10;

            // combinedY totals the comment heights drawn on the current page and is compared with
            // the per-page limit inside the loop, so it starts at zero for page 2.
            combinedY = 0;
            currentCertificate = certificate;

            // Section heading
            PdfGraphics c2 = document.Pages[PageNo].Graphics;
            // The heading is drawn straight onto the page graphics at X 35, using titleHelvetica
            // and customBrush rather than the shared sao settings.
            c2.DrawString("M. OBSERVATIONS", titleHelvetica, customBrush, 35, slo.Y);

            // Move Y positon
            slo.Y = 508;

            // Each code string gathers ",number" entries for observations with that code;
            // observations 3 and 7 coded C1 make C1 ",3,7", and the footer shows "3,7".
            C1 = "";
            C2 = "";
            C3 = "";
            FI = "";
            LIM = "";
            NV = "";

            var observationCount = 0;

            // Go through all observations
            foreach (var observation in certificate.observations)
            {
                observationCount++;

                slo.Width = 455;

                // Get height of Comment (used to set Y position of next line)
                string comment = observation.comment;
                // A blank comment is measured as "N/A" so the row still reserves height, though
                // the row itself later draws observation.comment unchanged.
                if (string.IsNullOrEmpty(comment))
                {
                    comment = "N/A";
                }

                // The comment is measured at width 455, the same width the comment column uses
                // below, so the measured height matches the wrapped text.
                double height = PdfTextEngine.GetStringHeight(comment, sao.Font, slo.Width, slo.ForceLongWordsWrap);

                // Next page logic
                double c2Limit;
                // Page 2 has room for 185 units of comment height below the rows' start at 508;
                // later pages allow 515.
                if (PageNo == 2)
                {
                    c2Limit = 185;
                }
                else
                {
                    c2Limit = 515;
                }
                combinedY = combinedY + (double)height;
                // The current row's height is added before the check, so a row that would reach
                // the limit triggers the footer and the page change before it is drawn.
                if (combinedY >= c2Limit)
                {
                    // Footer layout: the column at X 161 holds C1, C2 and LIM at Y 749, 771 and
                    // 794; the column at X 433 holds C3, FI and NV at the same heights.
                    slo.X = 161;
                    slo.Y = 749; ;

                    if (!string.IsNullOrEmpty(C1))
                    {
                        // [1..] drops the leading comma. The empty check matters because slicing
                        // an empty string from index 1 throws, so empty slots draw "" instead.
                        DrawString(C1[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }
                    slo.Y = 771;

                    if (!string.IsNullOrEmpty(C2))
                    {
                        DrawString(C2[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }
                    slo.Y = 794;

                    if (!string.IsNullOrEmpty(LIM))
                    {
                        DrawString(LIM[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }

                    slo.X = 433;
                    slo.Y = 749;

                    if (!string.IsNullOrEmpty(C3))
                    {
                        DrawString(C3[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }
                    slo.Y = 771;

                    if (!string.IsNullOrEmpty(FI))
                    {
                        DrawString(FI[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }
                    slo.Y = 794;

                    if (!string.IsNullOrEmpty(NV))
                    {
                        DrawString(NV[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }


                    // ShowNextPage runs after the summary is drawn, so the summary lands on the
                    // page that just filled. The new page starts with empty code lists, so each
                    // summary shows the codes of its own page.
                    await ShowNextPage();

                }

                slo.X = 22;
                slo.Width = 44;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                // The number column spans X 22 to 66 and is centred.
                DrawString(observation.number.ToString());

                slo.X = 70;
                slo.Width = 455;
                // A box height of 190 leaves room for a long comment to wrap over several lines.
                slo.Height = 190;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                DrawString(observation.comment);

                slo.X = 527;
                slo.Width = 45;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;

                // default(ScheduleResult) is the enum's zero value and is tested first, so if a
                // named member equals zero its own branch below is never reached. Every branch
                // draws a 20 by 12 PNG, decoded from a base64 template, 13 units right of X 527
                // and 1.5 units above the row's Y.
                if (observation.result == default(ScheduleResult))
                {
                    PdfPngImage na;
                    // The image is built inside the using block, so the stream is disposed as soon
                    // as the PdfPngImage constructor returns.
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.NA)))
                    {
                        na = new PdfPngImage(stream);
                    }
                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(na, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                else if (observation.result == ScheduleResult.C1)
                {
                    // Only C1, C2, C3, FI, LIM and NV add the observation number to a footer list.
                    // Fail, NA, Pass, X, Note and unmatched results draw an icon only.
                    sao.Brush = redBrush;

                    PdfPngImage c1Image;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.C1)))
                    {
                        c1Image = new PdfPngImage(stream);
                    }
                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(c1Image, slo.X + 13, slo.Y - 1.5, 20, 12);
                    C1 = C1 + "," + observation.number;
                }
                else if (observation.result == ScheduleResult.C2)
                {
                    sao.Brush = orangeBrush;

                    PdfPngImage c2Image;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.C2)))
                    {
                        c2Image = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(c2Image, slo.X + 13, slo.Y - 1.5, 20, 12);
                    C2 = C2 + "," + observation.number;
                }
                else if (observation.result == ScheduleResult.C3)
                {
                    sao.Brush = lightBlueBrush;

                    PdfPngImage c3Image;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.C3)))
                    {
                        c3Image = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(c3Image, slo.X + 13, slo.Y - 1.5, 20, 12);
                    C3 = C3 + "," + observation.number;
                }
                else if (observation.result == ScheduleResult.Fail)
                {
                    sao.Brush = redBrush;

                    PdfPngImage Fail;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.Fail)))
                    {
                        Fail = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(Fail, slo.X + 13, slo.Y - 1.5, 20, 12);

                }
                else if (observation.result == ScheduleResult.FI)
                {
                    sao.Brush = orangeBrush;

                    PdfPngImage fiImage;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.FI)))
                    {
                        fiImage = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(fiImage, slo.X + 13, slo.Y - 1.5, 20, 12);
                    FI = FI + "," + observation.number;
                }
                else if (observation.result == ScheduleResult.LIM)
                {
                    sao.Brush = darkBlueBrush;

                    PdfPngImage limImage;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.LIM)))
                    {
                        limImage = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(limImage, slo.X + 13, slo.Y - 1.5, 20, 12);
                    LIM = LIM + "," + observation.number;
                }
                else if (observation.result == ScheduleResult.NA)
                {
                    sao.Brush = greenBrush;
                    PdfPngImage NA;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.NA)))
                    {
                        NA = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(NA, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                else if (observation.result == ScheduleResult.NV)
                {
                    sao.Brush = darkBlueBrush;

                    PdfPngImage nvImage;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.NV)))
                    {
                        nvImage = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(nvImage, slo.X + 13, slo.Y - 1.5, 20, 12);
                    NV = NV + "," + observation.number;
                }
                else if (observation.result == ScheduleResult.Pass)
                {
                    sao.Brush = greenBrush;

                    PdfPngImage Pass;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.Pass)))
                    {
                        Pass = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(Pass, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                else if (observation.result == ScheduleResult.X)
                {
                    sao.Brush = greenBrush;

                    PdfPngImage X;
                    // The X and Note icons come from PDFTemplates_18_2 rather than PDFTemplates.
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates_18_2.X)))
                    {
                        X = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(X, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                else if (observation.result == ScheduleResult.Note)
                {
                    sao.Brush = greenBrush;

                    PdfPngImage Note;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates_18_2.Note)))
                    {
                        Note = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(Note, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                else
                {
                    // An unmatched result gets the default brush and the same NA icon as the
                    // zero-value branch.
                    sao.Brush = brush;

                    PdfPngImage empty;
                    using (var stream = new MemoryStream(Convert.FromBase64String(PDFTemplates.NA)))
                    {
                        empty = new PdfPngImage(stream);
                    }

                    var graphics = document.Pages[PageNo].Graphics;
                    graphics.DrawImage(empty, slo.X + 13, slo.Y - 1.5, 20, 12);
                }

                // Move to next item
                sao.Brush = brush;

                // The alignment goes back to Left because the next row's comment and any footer
                // string drawn next expect it.
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

                // Rows move down by the measured comment height, with a floor of 8 units.
                if (height < 8)
                    height = 8;

                slo.Y = slo.Y + height;

                UpdateCombinedY();

                // Once a list ends in "...", anything appended later is cut back to the ellipsis.
                // For example, ",1,2..." plus observation 9 becomes ",1,2...,9", and
                // LastIndexOf(".") + 1 trims it back to ",1,2...".
                if (C1.Contains("..."))
                    C1 = C1.Substring(0, C1.LastIndexOf(".") + 1);
                if (C2.Contains("..."))
                    C2 = C2.Substring(0, C2.LastIndexOf(".") + 1);
                if (C3.Contains("..."))
                    C3 = C3.Substring(0, C3.LastIndexOf(".") + 1);
                if (FI.Contains("..."))
                    FI = FI.Substring(0, FI.LastIndexOf(".") + 1);
                if (LIM.Contains("..."))
                    LIM = LIM.Substring(0, LIM.LastIndexOf(".") + 1);
                if (NV.Contains("..."))
                    NV = NV.Substring(0, NV.LastIndexOf(".") + 1);

                // Truncate the string at the last comma
                // C1/C2/C3/FI/LIM/NV
                if (C1.Length > 34 && !C1.Contains("..."))
                {
                    // When a list first passes 34 characters, its newest ",number" entry is
                    // removed and "..." appended. A 35-character list ending ",21" keeps its first
                    // 32 characters and then gets "...", so the footer text stays near that
                    // length.
                    int lastCommaIndex = C1.LastIndexOf(',');
                    C1 = C1.Substring(0, lastCommaIndex) + "...";
                }
                if (C2.Length > 34 && !C2.Contains("..."))
                {
                    int lastCommaIndex = C2.LastIndexOf(',');
                    C2 = C2.Substring(0, lastCommaIndex) + "...";
                }
                if (C3.Length > 34 && !C3.Contains("..."))
                {
                    int lastCommaIndex = C3.LastIndexOf(',');
                    C3 = C3.Substring(0, lastCommaIndex) + "...";
                }
                if (LIM.Length > 34 && !LIM.Contains("..."))
                {
                    int lastCommaIndex = LIM.LastIndexOf(',');
                    LIM = LIM.Substring(0, lastCommaIndex) + "...";
                }
                if (FI.Length > 34 && !FI.Contains("..."))
                {
                    int lastCommaIndex = FI.LastIndexOf(',');
                    FI = FI.Substring(0, lastCommaIndex) + "...";
                }
                if (NV.Length > 34 && !NV.Contains("..."))
                {
                    int lastCommaIndex = NV.LastIndexOf(',');
                    NV = NV.Substring(0, lastCommaIndex) + "...";
                }

                // On the last observation while still on page 2, the footer is drawn here. The
                // footer after the loop then draws the same strings at the same positions.
                if (observationCount == certificate.observations.Count() && PageNo == 2)
                {
                    slo.X = 161;
                    slo.Y = 749;

                    if (!string.IsNullOrEmpty(C1))
                    {
                        DrawString(C1[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }
                    slo.Y = 771;

                    if (!string.IsNullOrEmpty(C2))
                    {
                        DrawString(C2[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }
                    slo.Y = 794;

                    if (!string.IsNullOrEmpty(LIM))
                    {
                        DrawString(LIM[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }

                    slo.X = 433;
                    slo.Y = 749;

                    if (!string.IsNullOrEmpty(C3))
                    {
                        DrawString(C3[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }
                    slo.Y = 771;

                    if (!string.IsNullOrEmpty(FI))
                    {
                        DrawString(FI[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }
                    slo.Y = 794;

                    if (!string.IsNullOrEmpty(NV))
                    {
                        DrawString(NV[1..]);
                    }
                    else
                    {
                        DrawString("");
                    }
                }
            }

            // Always at the bottom of the last page (but might not be the same page)
            slo.X = 161;
            // After the loop the footer is drawn on whatever page is current, which covers the
            // final page of a multi-page run. With no observations the loop never runs and all six
            // slots receive empty strings.
            slo.Y = 749; ;

            if (!string.IsNullOrEmpty(C1))
            {
                DrawString(C1[1..]);
            }
            else
            {
                DrawString("");
            }
            slo.Y = 771;

            if (!string.IsNullOrEmpty(C2))
            {
                DrawString(C2[1..]);
            }
            else
            {
                DrawString("");
            }
            slo.Y = 794;

            if (!string.IsNullOrEmpty(LIM))
            {
                DrawString(LIM[1..]);
            }
            else
            {
                DrawString("");
            }

            slo.X = 433;
            slo.Y = 749;

            if (!string.IsNullOrEmpty(C3))
            {
                DrawString(C3[1..]);
            }
            else
            {
                DrawString("");
            }
            slo.Y = 771;

            if (!string.IsNullOrEmpty(FI))
            {
                DrawString(FI[1..]);
            }
            else
            {
                DrawString("");
            }
            slo.Y = 794;

            if (!string.IsNullOrEmpty(NV))
            {
                DrawString(NV[1..]);
            }
            else
            {
                DrawString("");
            }

            // PageNo is set to the last page before FinishPage, whichever page the loop ended on.
            PageNo = document.Pages.Count() - 1;

            FinishPage();

        }

        /// <summary>
        /// Sets currentCertificate, places slo at X 161, Y 749 and moves PageNo to the last page
        /// before calling DrawImages. The y and customBrush parameters are not read here, and
        /// nothing is awaited.
        /// </summary>
        public async Task DrawAssociatedImagesPage(double y, PdfBrush customBrush, certificate certificate)
        {
            var combinedY = 0.0;
            currentCertificate = certificate;

            // Init Y position
            slo.X = 161;
            slo.Y = 749;

            PageNo = document.Pages.Count() - 1;

            DrawImages();

        }

    }
}
