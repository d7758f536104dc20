/*
 * Overlays a labelled coordinate grid on every page of the PDF document the PDFBuilder class
 * holds, then serialises that document into a memory stream. The one method draws 33 vertical
 * lines at x = 25 through 825 and 34 horizontal lines at y = 25 through 850, each 25 units apart
 * and each labelled with its coordinate number. The lines use the class's shared blackPen, and the
 * labels use its helvetica font with the brush the caller passes. Every page gets its grid in a
 * first pass, a second pass then closes each page's graphics, and only after that is the document
 * saved.
 */
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.Storage;
using BelsaBex.Models;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Draws on the class's existing document rather than building a new one, so pages must
        /// already be present when this is called. The grid is fixed and does not depend on page
        /// size. Only customBrush shapes the output, as the colour of the coordinate labels. The
        /// caller receives a new MemoryStream holding the saved document.
        /// </summary>
        public MemoryStream Grid(string path, certificate certificate, PdfBrush customBrush, byte[] logoBytes)
        {
            PdfBrush customBrushRed = new PdfBrush();
            // The page count is read once and reused as the bound for both loops, so both passes
            // visit the same pages. With zero pages neither loop runs, and the document is saved
            // with no grid added.
            var pgsCount = document.Pages.Count();
            for (var i = 0; i < pgsCount; i++)
            {
                // Pages are fetched by index on each iteration. The count read before the loop
                // sets the bound, not the live collection.
                var myPage = document.Pages.ElementAt(i);
                // Each vertical line runs from y = 0 to y = 9000, far past the largest mark of
                // 850, so it is not cut short on a normally sized page. For example, the line at x
                // = 300 goes from (300, 0) to (300, 9000).
                myPage.Graphics.DrawLine(blackPen, 25, 0, 25, 9000);
                // Each vertical label sits at y = 10, with its x set 5 units left of its line, so
                // the number starts just before the line it names. For example, "25" is drawn at
                // (20, 10) for the line at x = 25. The pattern repeats down to "825" at (820, 10).
                myPage.Graphics.DrawString("25", helvetica, customBrush, 20, 10);
                myPage.Graphics.DrawLine(blackPen, 50, 0, 50, 9000);
                myPage.Graphics.DrawString("50", helvetica, customBrush, 45, 10);
                myPage.Graphics.DrawLine(blackPen, 75, 0, 75, 9000);
                myPage.Graphics.DrawString("75", helvetica, customBrush, 70, 10);
                myPage.Graphics.DrawLine(blackPen, 100, 0, 100, 9000);
                myPage.Graphics.DrawString("100", helvetica, customBrush, 95, 10);
                myPage.Graphics.DrawLine(blackPen, 125, 0, 125, 9000);
                myPage.Graphics.DrawString("125", helvetica, customBrush, 120, 10);
                myPage.Graphics.DrawLine(blackPen, 150, 0, 150, 9000);
                myPage.Graphics.DrawString("150", helvetica, customBrush, 145, 10);
                myPage.Graphics.DrawLine(blackPen, 175, 0, 175, 9000);
                myPage.Graphics.DrawString("175", helvetica, customBrush, 170, 10);
                myPage.Graphics.DrawLine(blackPen, 200, 0, 200, 9000);
                myPage.Graphics.DrawString("200", helvetica, customBrush, 195, 10);
                myPage.Graphics.DrawLine(blackPen, 225, 0, 225, 9000);
                myPage.Graphics.DrawString("225", helvetica, customBrush, 220, 10);
                myPage.Graphics.DrawLine(blackPen, 250, 0, 250, 9000);
                myPage.Graphics.DrawString("250", helvetica, customBrush, 245, 10);
                myPage.Graphics.DrawLine(blackPen, 275, 0, 275, 9000);
                myPage.Graphics.DrawString("275", helvetica, customBrush, 270, 10);
                myPage.Graphics.DrawLine(blackPen, 300, 0, 300, 9000);
                myPage.Graphics.DrawString("300", helvetica, customBrush, 295, 10);
                myPage.Graphics.DrawLine(blackPen, 325, 0, 325, 9000);
                myPage.Graphics.DrawString("325", helvetica, customBrush, 320, 10);
                myPage.Graphics.DrawLine(blackPen, 350, 0, 350, 9000);
                myPage.Graphics.DrawString("350", helvetica, customBrush, 345, 10);
                myPage.Graphics.DrawLine(blackPen, 375, 0, 375, 9000);
                myPage.Graphics.DrawString("375", helvetica, customBrush, 370, 10);
                myPage.Graphics.DrawLine(blackPen, 400, 0, 400, 9000);
                myPage.Graphics.DrawString("400", helvetica, customBrush, 395, 10);
                myPage.Graphics.DrawLine(blackPen, 425, 0, 425, 9000);
                myPage.Graphics.DrawString("425", helvetica, customBrush, 420, 10);
                myPage.Graphics.DrawLine(blackPen, 450, 0, 450, 9000);
                myPage.Graphics.DrawString("450", helvetica, customBrush, 445, 10);
                myPage.Graphics.DrawLine(blackPen, 475, 0, 475, 9000);
                myPage.Graphics.DrawString("475", helvetica, customBrush, 470, 10);
                myPage.Graphics.DrawLine(blackPen, 500, 0, 500, 9000);
                myPage.Graphics.DrawString("500", helvetica, customBrush, 495, 10);
                myPage.Graphics.DrawLine(blackPen, 525, 0, 525, 9000);
                myPage.Graphics.DrawString("525", helvetica, customBrush, 520, 10);
                myPage.Graphics.DrawLine(blackPen, 550, 0, 550, 9000);
                myPage.Graphics.DrawString("550", helvetica, customBrush, 545, 10);
                myPage.Graphics.DrawLine(blackPen, 575, 0, 575, 9000);
                myPage.Graphics.DrawString("575", helvetica, customBrush, 570, 10);
                myPage.Graphics.DrawLine(blackPen, 600, 0, 600, 9000);
                myPage.Graphics.DrawString("600", helvetica, customBrush, 595, 10);
                myPage.Graphics.DrawLine(blackPen, 625, 0, 625, 9000);
                myPage.Graphics.DrawString("625", helvetica, customBrush, 620, 10);
                myPage.Graphics.DrawLine(blackPen, 650, 0, 650, 9000);
                myPage.Graphics.DrawString("650", helvetica, customBrush, 645, 10);
                myPage.Graphics.DrawLine(blackPen, 675, 0, 675, 9000);
                myPage.Graphics.DrawString("675", helvetica, customBrush, 670, 10);
                myPage.Graphics.DrawLine(blackPen, 700, 0, 700, 9000);
                myPage.Graphics.DrawString("700", helvetica, customBrush, 695, 10);
                myPage.Graphics.DrawLine(blackPen, 725, 0, 725, 9000);
                myPage.Graphics.DrawString("725", helvetica, customBrush, 720, 10);
                myPage.Graphics.DrawLine(blackPen, 750, 0, 750, 9000);
                myPage.Graphics.DrawString("750", helvetica, customBrush, 745, 10);
                myPage.Graphics.DrawLine(blackPen, 775, 0, 775, 9000);
                myPage.Graphics.DrawString("775", helvetica, customBrush, 770, 10);
                myPage.Graphics.DrawLine(blackPen, 800, 0, 800, 9000);
                myPage.Graphics.DrawString("800", helvetica, customBrush, 795, 10);
                // This is the last vertical line. The x values step by 25 from 25 to 825, which
                // gives (825 − 25) / 25 + 1 = 33 lines.
                myPage.Graphics.DrawLine(blackPen, 825, 0, 825, 9000);
                myPage.Graphics.DrawString("825", helvetica, customBrush, 820, 10);
                // Horizontal lines mirror the vertical ones. Each spans x = 0 to x = 9000 at a
                // fixed y, starting at y = 25.
                myPage.Graphics.DrawLine(blackPen, 0, 25, 9000, 25);
                // Horizontal labels are pinned at x = 10, with y set 3 units before the line's y.
                // For example, the line at y = 500 gets "500" at (10, 497). Because of that fixed
                // x, the labels near the left edge fall among the first vertical line at x = 25
                // and its label.
                myPage.Graphics.DrawString("25", helvetica, customBrush, 10, 22);
                myPage.Graphics.DrawLine(blackPen, 0, 50, 9000, 50);
                myPage.Graphics.DrawString("50", helvetica, customBrush, 10, 47);
                myPage.Graphics.DrawLine(blackPen, 0, 75, 9000, 75);
                myPage.Graphics.DrawString("75", helvetica, customBrush, 10, 72);
                myPage.Graphics.DrawLine(blackPen, 0, 100, 9000, 100);
                myPage.Graphics.DrawString("100", helvetica, customBrush, 10, 97);
                myPage.Graphics.DrawLine(blackPen, 0, 125, 9000, 125);
                myPage.Graphics.DrawString("125", helvetica, customBrush, 10, 122);
                myPage.Graphics.DrawLine(blackPen, 0, 150, 9000, 150);
                myPage.Graphics.DrawString("150", helvetica, customBrush, 10, 147);
                myPage.Graphics.DrawLine(blackPen, 0, 175, 9000, 175);
                myPage.Graphics.DrawString("175", helvetica, customBrush, 10, 172);
                myPage.Graphics.DrawLine(blackPen, 0, 200, 9000, 200);
                myPage.Graphics.DrawString("200", helvetica, customBrush, 10, 197);
                myPage.Graphics.DrawLine(blackPen, 0, 225, 9000, 225);
                myPage.Graphics.DrawString("225", helvetica, customBrush, 10, 222);
                myPage.Graphics.DrawLine(blackPen, 0, 250, 9000, 250);
                myPage.Graphics.DrawString("250", helvetica, customBrush, 10, 247);
                myPage.Graphics.DrawLine(blackPen, 0, 275, 9000, 275);
                myPage.Graphics.DrawString("275", helvetica, customBrush, 10, 272);
                myPage.Graphics.DrawLine(blackPen, 0, 300, 9000, 300);
                myPage.Graphics.DrawString("300", helvetica, customBrush, 10, 297);
                myPage.Graphics.DrawLine(blackPen, 0, 325, 9000, 325);
                myPage.Graphics.DrawString("325", helvetica, customBrush, 10, 322);
                myPage.Graphics.DrawLine(blackPen, 0, 350, 9000, 350);
                myPage.Graphics.DrawString("350", helvetica, customBrush, 10, 347);
                myPage.Graphics.DrawLine(blackPen, 0, 375, 9000, 375);
                myPage.Graphics.DrawString("375", helvetica, customBrush, 10, 372);
                myPage.Graphics.DrawLine(blackPen, 0, 400, 9000, 400);
                myPage.Graphics.DrawString("400", helvetica, customBrush, 10, 397);
                myPage.Graphics.DrawLine(blackPen, 0, 425, 9000, 425);
                myPage.Graphics.DrawString("425", helvetica, customBrush, 10, 422);
                myPage.Graphics.DrawLine(blackPen, 0, 450, 9000, 450);
                myPage.Graphics.DrawString("450", helvetica, customBrush, 10, 447);
                myPage.Graphics.DrawLine(blackPen, 0, 475, 9000, 475);
                myPage.Graphics.DrawString("475", helvetica, customBrush, 10, 472);
                myPage.Graphics.DrawLine(blackPen, 0, 500, 9000, 500);
                myPage.Graphics.DrawString("500", helvetica, customBrush, 10, 497);
                myPage.Graphics.DrawLine(blackPen, 0, 525, 9000, 525);
                myPage.Graphics.DrawString("525", helvetica, customBrush, 10, 522);
                myPage.Graphics.DrawLine(blackPen, 0, 550, 9000, 550);
                myPage.Graphics.DrawString("550", helvetica, customBrush, 10, 547);
                myPage.Graphics.DrawLine(blackPen, 0, 575, 9000, 575);
                myPage.Graphics.DrawString("575", helvetica, customBrush, 10, 572);
                myPage.Graphics.DrawLine(blackPen, 0, 600, 9000, 600);
                myPage.Graphics.DrawString("600", helvetica, customBrush, 10, 597);
                myPage.Graphics.DrawLine(blackPen, 0, 625, 9000, 625);
                myPage.Graphics.DrawString("625", helvetica, customBrush, 10, 622);
                myPage.Graphics.DrawLine(blackPen, 0, 650, 9000, 650);
                myPage.Graphics.DrawString("650", helvetica, customBrush, 10, 647);
                myPage.Graphics.DrawLine(blackPen, 0, 675, 9000, 675);
                myPage.Graphics.DrawString("675", helvetica, customBrush, 10, 672);
                myPage.Graphics.DrawLine(blackPen, 0, 700, 9000, 700);
                myPage.Graphics.DrawString("700", helvetica, customBrush, 10, 697);
                myPage.Graphics.DrawLine(blackPen, 0, 725, 9000, 725);
                myPage.Graphics.DrawString("725", helvetica, customBrush, 10, 722);
                myPage.Graphics.DrawLine(blackPen, 0, 750, 9000, 750);
                myPage.Graphics.DrawString("750", helvetica, customBrush, 10, 747);
                myPage.Graphics.DrawLine(blackPen, 0, 775, 9000, 775);
                myPage.Graphics.DrawString("775", helvetica, customBrush, 10, 772);
                myPage.Graphics.DrawLine(blackPen, 0, 800, 9000, 800);
                myPage.Graphics.DrawString("800", helvetica, customBrush, 10, 797);
                myPage.Graphics.DrawLine(blackPen, 0, 825, 9000, 825);
                myPage.Graphics.DrawString("825", helvetica, customBrush, 10, 822);
                // The horizontal series goes one step further than the vertical one. It ends at
                // 850 instead of 825, so there are 34 horizontal lines, from (850 − 25) / 25 + 1.
                myPage.Graphics.DrawLine(blackPen, 0, 850, 9000, 850);
                myPage.Graphics.DrawString("850", helvetica, customBrush, 10, 847);
            }
            // This second loop starts only after every page has its full grid. That way, closing a
            // page's graphics never comes before any drawing meant for that page.
            for (var i = 0; i < pgsCount; i++)
            {
                var myPage = document.Pages.ElementAt(i);
                // CompressAndClose is called once per page, using the same index range as the
                // drawing pass. It runs before the document is saved, so that what each page has
                // drawn is finished before the save.
                myPage.Graphics.CompressAndClose();
            }
            // The stream is created here and handed back to the caller, who takes charge of it
            // after the method returns.
            MemoryStream ms = new MemoryStream();
            // The whole document, with the grid on each page, is written into the new stream. The
            // second argument is passed as true.
            document.Save(ms, true);
            // The stream is returned just as the Save call leaves it. No position is reset here,
            // so the caller should check where reading will start.
            return ms;
        }
    }
}
