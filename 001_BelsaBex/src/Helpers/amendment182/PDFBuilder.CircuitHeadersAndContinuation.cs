/*
 * Draws page decorations and overflow text into a PDF whose document, fonts, brushes and layout
 * rectangles are fields shared by the partial class. PageCircuitHeaders walks every page already
 * in the document. It adds a scaled logo, governing-body images and title lines to pages no wider
 * than 700, and puts a footer with the job reference and an optional "Page n of m" on every page.
 * DrawStringWithPossibleContinuation draws text into the shared rectangle slo on page PageNo. If
 * the text is too tall, it draws a clipped version with a notice, then either stores the full text
 * by field name or passes it to AddStringToConinuationPage. That method appends pages as needed
 * and keeps its own cursor, addtionalslo, moving down the page between calls.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Maui.Layouts;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// The loops read document.Pages when called, so call this after every page exists; pages
        /// added later get no header, and the "of" total reflects only the pages present at the
        /// time.
        /// </summary>
        public void PageCircuitHeaders(string headerTitle, string subHeading, string certificateReference, Models.certificate cert, PdfBrush customBrush, bool paging = true)
        {
            try
            {

                if (cert.logo_bytes != null && cert.logo_bytes.Length > 0)
                {
                    PdfImage image;
                    MemoryStream ms = new MemoryStream(cert.logo_bytes);
                    double newWidth = 0;
                    // PNG decoding is tried first; if that constructor throws, the stream is
                    // rewound and read as JPEG. A JPEG failure lands in the outer catch, which
                    // skips the image steps but still draws titles and footers.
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
                    for (int i = 0; i < document.Pages.Count(); i++)
                    {
                        // The logo is scaled to 50 high unless that makes it wider than 120, in
                        // which case it is fitted to 120 wide. For example, a 400x100 image gets
                        // scale 0.5 and width 200, which is over 120, so the scale becomes 0.3,
                        // the height 30 and the width 120.
                        double imageHeight = 50;
                        double imageScaleFactor = imageHeight / image.Height;
                        newWidth = image.Width * imageScaleFactor;
                        if (newWidth > 120)
                        {
                            imageScaleFactor = 120 / image.Width;
                            imageHeight = image.Height * imageScaleFactor;
                            newWidth = 120;

                        }

                        double x = 595.44;
                        if (cert.logo_bytes != null && cert.logo_bytes.Length > 0 && document.Pages[i].Width <= 700)
                        {
                            // This works out to x = 372 + (200 - newWidth), so the logo's right
                            // edge always lands at 572. A 120-wide logo starts at 452 and an
                            // 80-wide one at 492.
                            x = (595.44 - 223.44) + (200 - newWidth);
                            document.Pages[i].Graphics.DrawImage(image, x, 20, newWidth, imageHeight);
                        }
                    }
                }

                for (int i = 0; i < document.Pages.Count(); i++)
                {
                    if (document.Pages[i].Width <= 700)
                    {
                        double x = 420;
                        DrawCircuitGoverningBodyImages(x, 20, cert, 50, i);
                    }

                }
            }
            catch (Exception ex)
            {
                string e = ex.Message;
            }
            // helvetica is a shared font object, so its size is dropped to 6 only for the footer
            // and put back at the end; otherwise later drawing would stay small.
            double oldSize = helvetica.Size;
            helvetica.Size = 6;
            for (int i = 0; i < document.Pages.Count(); i++)
            {
                if (document.Pages[i].Width <= 700)
                {
                    document.Pages[i].Graphics.DrawString(headerTitle, titleHelveticaBold, customBrush, 21, 22);
                    document.Pages[i].Graphics.DrawString(subHeading, helveticaBold, brush, 25, 37);

                }
                // Page numbers shown to the reader are 1-based, while the loop index is 0-based.
                int pageNo = i + 1;
                if (document.Pages[i].Width > 700)
                {
                    document.Pages[i].Graphics.DrawString($"© Copyright 2019-{DateTime.Now.Year} Northwind Tools Ltd | Report produced using the 'Northwind' {DeviceInfo.Platform} App V:{DeviceInfo.AppVersion} | www.northwindtools.example", helvetica, brush, 23, 827);
                    document.Pages[i].Graphics.DrawString("Ref: " + cert.JobNo, helvetica, brush, 420, 827);
                    if (paging) { document.Pages[i].Graphics.DrawString("Page " + pageNo.ToString() + " of " + document.Pages.Count().ToString(), helvetica, brush, 510, 827); }
                }
                else
                {
                    document.Pages[i].Graphics.DrawString($"© Copyright 2019-{DateTime.Now.Year} Northwind Tools Ltd | Report produced using the 'Northwind' {DeviceInfo.Platform} App V:{DeviceInfo.AppVersion} | www.northwindtools.example", helvetica, brush, 21, 827);
                    document.Pages[i].Graphics.DrawString("Ref: " + cert.JobNo, helvetica, brush, 420, 827);
                    if (paging) { document.Pages[i].Graphics.DrawString("Page " + pageNo.ToString() + " of " + document.Pages.Count().ToString(), helvetica, brush, 510, 827); }
                }



            }
            helvetica.Size = oldSize;
        }

        /// <summary>
        /// Returns the continuation page index when the overflowing text was written there straight
        /// away. Returns -1 when the text fits, or when it was stored for later.
        /// </summary>
        public int DrawStringWithPossibleContinuation(string text, string fieldName, double max_height, bool save_later = false)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = "N/A";
            }


            // The text is measured with slo's width and wrap setting, so slo.X, Y and Width must
            // be set before calling.
            if (PdfTextEngine.GetStringHeight(text, sao.Font, slo.Width, slo.ForceLongWordsWrap) > max_height)
            {
                // The clipped text gets max_height minus 8, and slo.Y then moves to that point for
                // the notice line. After an overflow, slo.Y is left max_height - 8 further down
                // than it was.
                slo.Height = max_height - 8;

                if (DEBUG)
                {
                    document.Pages[PageNo].Graphics.DrawRectangle(customBrush, slo.X, slo.Y, slo.Width, max_height);
                }

                //Normal string draw
                document.Pages[PageNo].Graphics.DrawString(text, sao, slo);

                slo.Y = slo.Y + slo.Height;
                document.Pages[PageNo].Graphics.DrawString("-- See Continuation Page for Full Details --", sao, slo);

                // Stored text is keyed by fieldName; if the key already exists, the first text is
                // kept and later ones are dropped.
                if (save_later)
                {
                    if (!StoredAdditionalText.Keys.Contains(fieldName))
                        StoredAdditionalText.Add(fieldName, text);
                }
                else
                {
                    return AddStringToConinuationPage(text, fieldName);
                }

            }
            else
            {
                if (DEBUG)
                {
                    document.Pages[PageNo].Graphics.DrawRectangle(customBrush, slo.X, slo.Y, slo.Width, max_height);
                }
                //Normal string draw
                slo.Height = max_height;
                document.Pages[PageNo].Graphics.DrawString(text, sao, slo);
            }
            return -1;
        }
        public int AddStringToConinuationPage(string text, string fieldName = "")
        {
            int continuationPageNo = totalPages;
            // A page is added when the document has exactly totalPages pages, or when addtionalslo
            // has not been sized yet. With 3 pages and totalPages 3, the new page lands at index
            // 3, which matches continuationPageNo.
            if (document.Pages.Count() == totalPages || addtionalslo.Width == 0)
            {
                PdfPage current_page = document.Pages.Add();


                PdfPage first_page = document.Pages[0];
                if (first_page.Width < 0)
                {
                    LogError("width issue line 6598");
                }
                current_page.Width = first_page.Width;
                current_page.Height = first_page.Height;

                // slo is borrowed to draw the label on the new page, and its X and Y are put back
                // afterwards.
                double storedY = slo.Y;
                double storedX = slo.X;
                slo.Width = 100.00;

                slo.Y = 50.0; slo.X = 22.0;
                sao.Font.Bold = true;

                int oldPageNo = PageNo;

                // DrawSmallString draws on page PageNo, so PageNo is pointed at the new page for
                // that call and then restored.
                PageNo = document.Pages.IndexOf(current_page);
                DrawSmallString("Certificate Reference:");
                PageNo = oldPageNo;

                sao.Font.Bold = false;
                slo.Y = storedY;
                slo.X = storedX;



                // The cursor goes back to the top-left, with a 25-unit margin on each side.
                addtionalslo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                addtionalslo.VerticalAlign = PdfStringVerticalAlign.Top;
                addtionalslo.X = 25;
                addtionalslo.Y = 70;
                if (current_page.Width - 50 < 0)
                {
                    LogError("width issue line 6616 addstringtocontinuationpage");
                }
                else
                    addtionalslo.Width = current_page.Width - 50;
                addtionalslo.ForceLongWordsWrap = true;

            }
            double lines_required = PdfTextEngine.GetStringHeight(text, sao.Font, addtionalslo.Width);
            // If the text would run past y 800, another page is started and the cursor is reset.
            if (lines_required + addtionalslo.Y > 800)
            {
                PdfPage current_page = document.Pages.Add();
                PdfPage first_page = document.Pages[0];
                if (first_page.Width < 0)
                {
                    LogError("width issue line 6635 addstringtocontinuationpage");
                }
                else
                    current_page.Width = first_page.Width;
                current_page.Height = first_page.Height;
                addtionalslo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                addtionalslo.VerticalAlign = PdfStringVerticalAlign.Top;
                addtionalslo.X = 25;
                addtionalslo.Y = 70;
                if (current_page.Width - 50 < 0)
                {
                    LogError("width issue line: 6649 addstringtocontinuationpage");
                }
                else
                    addtionalslo.Width = current_page.Width - 50;
                addtionalslo.ForceLongWordsWrap = true;


                // totalPages is advanced so that it equals the index of the page just added, and
                // that page receives the text.
                totalPages++;
                continuationPageNo = totalPages;
            }

            if (!string.IsNullOrEmpty(fieldName))
            {
                // The field heading gets 10 units above it and 20 below it before the body text.
                addtionalslo.Y += 10;
                sao.Font.Bold = true;
                document.Pages[continuationPageNo].Graphics.DrawString(fieldName + " Continuation", sao, addtionalslo);
                sao.Font.Bold = false;
                addtionalslo.Y += 20;
            }

            document.Pages[continuationPageNo].Graphics.DrawString(text, sao, addtionalslo);
            // The cursor moves down by the text height plus a 30-unit gap, so the next call's
            // entry stacks below this one.
            addtionalslo.Y += lines_required + 30;

            return continuationPageNo;

        }

    }
}
