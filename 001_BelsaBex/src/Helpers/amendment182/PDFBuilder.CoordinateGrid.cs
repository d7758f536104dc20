/*
 * Overlays a labelled measuring grid on every page already in the shared document and returns the
 * whole document, saved as PDF, in a new memory stream. Grid walks the pages twice. The first pass
 * draws 33 vertical lines at x 25 through 825 and 34 horizontal lines at y 25 through 850, each 25
 * units apart and tagged with its own coordinate. The second pass compresses and closes each
 * page's graphics. The document is saved into the stream only after both passes. The document, pen
 * and font are state held elsewhere in the partial class, so the grid lands only on pages that
 * exist when Grid is called; with no pages, nothing is drawn but the document is still saved.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers.amendment182;

public partial class PDFBuilder
{
    /// <summary>
    /// Lines always use the shared blackPen, while every label uses the caller's customBrush in
    /// helvetica, so only the label colour can change from one call to the next. The returned
    /// stream is created on each call and is owned by the caller.
    /// </summary>
    public MemoryStream Grid(string path, Models.certificate certificate, PdfBrush customBrush, byte[] logoBytes)
    {
        PdfBrush brush = new PdfBrush();

        int numberOfPages = document.Pages.Count();

        // Each page index from 0 to Count() minus 1 gets the same grid, so a three-page document
        // is drawn on pages 0, 1 and 2.
        for (int i = 0; i < document.Pages.Count(); i++)
        {

            #region Horizontal & Vertical lines

            // Each vertical line runs from y 0 to y 9000, so it spans the full height of any page
            // up to 9000 units tall.
            document.Pages[i].Graphics.DrawLine(blackPen, 25, 0, 25, 9000);
            // The column label is drawn at y 10, 5 units left of its line so the text sits roughly
            // over it: the line at x 25 gets "25" starting at x 20.
            document.Pages[i].Graphics.DrawString("25", helvetica, customBrush, 20, 10);

            // Every column after the first repeats the same pair, with the line's x and the
            // label's x both raised by 25 and the label text equal to the line's x.
            document.Pages[i].Graphics.DrawLine(blackPen, 50, 0, 50, 9000);
            document.Pages[i].Graphics.DrawString("50", helvetica, customBrush, 45, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 75, 0, 75, 9000);
            document.Pages[i].Graphics.DrawString("75", helvetica, customBrush, 70, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 100, 0, 100, 9000);
            document.Pages[i].Graphics.DrawString("100", helvetica, customBrush, 95, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 125, 0, 125, 9000);
            document.Pages[i].Graphics.DrawString("125", helvetica, customBrush, 120, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 150, 0, 150, 9000);
            document.Pages[i].Graphics.DrawString("150", helvetica, customBrush, 145, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 175, 0, 175, 9000);
            document.Pages[i].Graphics.DrawString("175", helvetica, customBrush, 170, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 200, 0, 200, 9000);
            document.Pages[i].Graphics.DrawString("200", helvetica, customBrush, 195, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 225, 0, 225, 9000);
            document.Pages[i].Graphics.DrawString("225", helvetica, customBrush, 220, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 250, 0, 250, 9000);
            document.Pages[i].Graphics.DrawString("250", helvetica, customBrush, 245, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 275, 0, 275, 9000);
            document.Pages[i].Graphics.DrawString("275", helvetica, customBrush, 270, 10);

            // To add or move a column, change the line's x and the label's x together, keeping the
            // label 5 units to the left and its text matching the line's x. Otherwise the printed
            // number no longer names the line beside it.
            document.Pages[i].Graphics.DrawLine(blackPen, 300, 0, 300, 9000);
            document.Pages[i].Graphics.DrawString("300", helvetica, customBrush, 295, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 325, 0, 325, 9000);
            document.Pages[i].Graphics.DrawString("325", helvetica, customBrush, 320, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 350, 0, 350, 9000);
            document.Pages[i].Graphics.DrawString("350", helvetica, customBrush, 345, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 375, 0, 375, 9000);
            document.Pages[i].Graphics.DrawString("375", helvetica, customBrush, 370, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 400, 0, 400, 9000);
            document.Pages[i].Graphics.DrawString("400", helvetica, customBrush, 395, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 425, 0, 425, 9000);
            document.Pages[i].Graphics.DrawString("425", helvetica, customBrush, 420, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 450, 0, 450, 9000);
            document.Pages[i].Graphics.DrawString("450", helvetica, customBrush, 445, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 475, 0, 475, 9000);
            document.Pages[i].Graphics.DrawString("475", helvetica, customBrush, 470, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 500, 0, 500, 9000);
            document.Pages[i].Graphics.DrawString("500", helvetica, customBrush, 495, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 525, 0, 525, 9000);
            document.Pages[i].Graphics.DrawString("525", helvetica, customBrush, 520, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 550, 0, 550, 9000);
            document.Pages[i].Graphics.DrawString("550", helvetica, customBrush, 545, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 575, 0, 575, 9000);
            document.Pages[i].Graphics.DrawString("575", helvetica, customBrush, 570, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 600, 0, 600, 9000);
            document.Pages[i].Graphics.DrawString("600", helvetica, customBrush, 595, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 625, 0, 625, 9000);
            document.Pages[i].Graphics.DrawString("625", helvetica, customBrush, 620, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 650, 0, 650, 9000);
            document.Pages[i].Graphics.DrawString("650", helvetica, customBrush, 645, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 675, 0, 675, 9000);
            document.Pages[i].Graphics.DrawString("675", helvetica, customBrush, 670, 10);

            // The columns step evenly by 25, so the n-th column sits at x 25 times n: the 28th is
            // at 700.
            document.Pages[i].Graphics.DrawLine(blackPen, 700, 0, 700, 9000);
            document.Pages[i].Graphics.DrawString("700", helvetica, customBrush, 695, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 725, 0, 725, 9000);
            document.Pages[i].Graphics.DrawString("725", helvetica, customBrush, 720, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 750, 0, 750, 9000);
            document.Pages[i].Graphics.DrawString("750", helvetica, customBrush, 745, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 775, 0, 775, 9000);
            document.Pages[i].Graphics.DrawString("775", helvetica, customBrush, 770, 10);

            document.Pages[i].Graphics.DrawLine(blackPen, 800, 0, 800, 9000);
            document.Pages[i].Graphics.DrawString("800", helvetica, customBrush, 795, 10);

            // The last column is at x 825, so the columns stop one step short of the rows, which
            // run on to y 850.
            document.Pages[i].Graphics.DrawLine(blackPen, 825, 0, 825, 9000);
            document.Pages[i].Graphics.DrawString("825", helvetica, customBrush, 820, 10);            

            // Horizontal lines run from x 0 to x 9000 across the full width. Each row label sits
            // at the left margin, x 10, with a y 3 less than its line: the line at y 25 gets "25"
            // at (10, 22).
            document.Pages[i].Graphics.DrawLine(blackPen, 0, 25, 9000, 25);
            // Row labels keep a fixed x of 10 and only their y changes, so all of them line up in
            // one column down the left edge.
            document.Pages[i].Graphics.DrawString("25", helvetica, customBrush, 10, 22);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 50, 9000, 50);
            document.Pages[i].Graphics.DrawString("50", helvetica, customBrush, 10, 47);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 75, 9000, 75);
            document.Pages[i].Graphics.DrawString("75", helvetica, customBrush, 10, 72);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 100, 9000, 100);
            document.Pages[i].Graphics.DrawString("100", helvetica, customBrush, 10, 97);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 125, 9000, 125);
            document.Pages[i].Graphics.DrawString("125", helvetica, customBrush, 10, 122);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 150, 9000, 150);
            document.Pages[i].Graphics.DrawString("150", helvetica, customBrush, 10, 147);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 175, 9000, 175);
            document.Pages[i].Graphics.DrawString("175", helvetica, customBrush, 10, 172);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 200, 9000, 200);
            document.Pages[i].Graphics.DrawString("200", helvetica, customBrush, 10, 197);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 225, 9000, 225);
            document.Pages[i].Graphics.DrawString("225", helvetica, customBrush, 10, 222);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 250, 9000, 250);
            document.Pages[i].Graphics.DrawString("250", helvetica, customBrush, 10, 247);
            
            // Each row after the first repeats the same pair, with the line's y and the label's y
            // both raised by 25 and the label's y kept 3 below the line's.
            document.Pages[i].Graphics.DrawLine(blackPen, 0, 275, 9000, 275);
            document.Pages[i].Graphics.DrawString("275", helvetica, customBrush, 10, 272);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 300, 9000, 300);
            document.Pages[i].Graphics.DrawString("300", helvetica, customBrush, 10, 297);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 325, 9000, 325);
            document.Pages[i].Graphics.DrawString("325", helvetica, customBrush, 10, 322);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 350, 9000, 350);
            document.Pages[i].Graphics.DrawString("350", helvetica, customBrush, 10, 347);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 375, 9000, 375);
            document.Pages[i].Graphics.DrawString("375", helvetica, customBrush, 10, 372);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 400, 9000, 400);
            document.Pages[i].Graphics.DrawString("400", helvetica, customBrush, 10, 397);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 425, 9000, 425);
            document.Pages[i].Graphics.DrawString("425", helvetica, customBrush, 10, 422);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 450, 9000, 450);
            document.Pages[i].Graphics.DrawString("450", helvetica, customBrush, 10, 447);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 475, 9000, 475);
            document.Pages[i].Graphics.DrawString("475", helvetica, customBrush, 10, 472);

            // The row at y 500 follows the same rule: its label "500" is drawn at (10, 497).
            document.Pages[i].Graphics.DrawLine(blackPen, 0, 500, 9000, 500);
            document.Pages[i].Graphics.DrawString("500", helvetica, customBrush, 10, 497);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 525, 9000, 525);
            document.Pages[i].Graphics.DrawString("525", helvetica, customBrush, 10, 522);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 550, 9000, 550);
            document.Pages[i].Graphics.DrawString("550", helvetica, customBrush, 10, 547);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 575, 9000, 575);
            document.Pages[i].Graphics.DrawString("575", helvetica, customBrush, 10, 572);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 600, 9000, 600);
            document.Pages[i].Graphics.DrawString("600", helvetica, customBrush, 10, 597);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 625, 9000, 625);
            document.Pages[i].Graphics.DrawString("625", helvetica, customBrush, 10, 622);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 650, 9000, 650);
            document.Pages[i].Graphics.DrawString("650", helvetica, customBrush, 10, 647);
            
            document.Pages[i].Graphics.DrawLine(blackPen, 0, 675, 9000, 675);
            document.Pages[i].Graphics.DrawString("675", helvetica, customBrush, 10, 672);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 700, 9000, 700);
            document.Pages[i].Graphics.DrawString("700", helvetica, customBrush, 10, 697);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 725, 9000, 725);
            document.Pages[i].Graphics.DrawString("725", helvetica, customBrush, 10, 722);
            
            document.Pages[i].Graphics.DrawLine(blackPen, 0, 750, 9000, 750);
            document.Pages[i].Graphics.DrawString("750", helvetica, customBrush, 10, 747);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 775, 9000, 775);
            document.Pages[i].Graphics.DrawString("775", helvetica, customBrush, 10, 772);
            
            document.Pages[i].Graphics.DrawLine(blackPen, 0, 800, 9000, 800);
            document.Pages[i].Graphics.DrawString("800", helvetica, customBrush, 10, 797);

            document.Pages[i].Graphics.DrawLine(blackPen, 0, 825, 9000, 825);
            document.Pages[i].Graphics.DrawString("825", helvetica, customBrush, 10, 822);
            
            // The row at y 850 is the last one. With 25-unit spacing, each page gets 33 columns
            // and 34 rows, which is 67 lines and 67 labels in total.
            document.Pages[i].Graphics.DrawLine(blackPen, 0, 850, 9000, 850);
            document.Pages[i].Graphics.DrawString("850", helvetica, customBrush, 10, 847);
            #endregion 
        }
                
        // The second loop closes graphics only after every page has its full grid, so no page is
        // closed while drawing is still going on. Any drawing added to this method belongs in the
        // first loop.
        for (int i = 0; i < document.Pages.Count(); i++)
        {
            // CompressAndClose is called once for each page. Any drawing on that page's Graphics
            // after this point would come after the close.
            document.Pages[i].Graphics.CompressAndClose();
        }

        // A new stream is made on each call, so output from repeated calls is never shared.
        MemoryStream stream = new MemoryStream();
        // Saving comes last, after every page's graphics are closed, so the saved PDF holds the
        // finished grid on each page.
        document.Save(stream, true);
        // Position is not reset here. A caller that reads the stream should set Position to 0
        // itself if Save leaves it at the end.
        return stream;
    }

}
