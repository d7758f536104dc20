/*
 * Produces blank certificate PDFs with their section titles and placeholder rows but no test data.
 * Each method takes a template stream from TemplateManager, chosen by the PDF_COLOR value, and
 * builds the shared document field from it. It then draws fixed headings and rows onto it and
 * saves the result into a new MemoryStream that it returns. The methods share class state:
 * document, PageNo, the slo layout options, sao, brush and the fonts. Each call replaces document
 * and changes slo for the calls after it, so two of these methods must not run at the same time on
 * one PDFBuilder.
 */
using Android.Widget;
using BelsaBex.Models;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Application = Microsoft.Maui.Controls.Application;
using Grid = Microsoft.Maui.Controls.Grid;
using ListView = Microsoft.Maui.Controls.ListView;

namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder

        {
        /// <summary>
        /// Builds the blank circuit-details (board) form. Any PDF_COLOR value other than BLUE,
        /// PURPLE or RED, including null, falls to the green template through the default branch.
        /// </summary>
        public async Task<MemoryStream> CreateBlankDB()
        {
            
            // Resets PageNo so the title is drawn on the first page of the new template, not on a
            // page index left over from an earlier build.
            PageNo = 0;
            PdfBrush customBrush = GetCustomBrush();
            sao.Brush = brush;
            sao.Font = helvetica;
            Stream stream;
            switch (PDF_COLOR)  
            {
                case "BLUE":
                    stream = await TemplateManager.GetFile("Boards_Blue.pdf"); 
                    break;
                case "PURPLE":
                    stream = await TemplateManager.GetFile("Boards_Purple.pdf"); 
                    break;
                case "RED":
                    stream = await TemplateManager.GetFile("Boards_Red.pdf"); 
                    break;
                default: 
                    stream = await TemplateManager.GetFile("Boards_Green.pdf"); 
                    break;
            }
            // The document is built from the template stream first, and only then is the stream
            // disposed. Reversing the two steps would hand a closed stream to the constructor.
            document = new PdfFixedDocument((Stream)stream);
             
            stream.Dispose();
           
            //Header Title
            slo.Y = 293;
            // The title is placed at the fixed point (35, 119), which matches the layout of the
            // first board page.
            document.Pages[PageNo].Graphics.DrawString("Circuit Details", titleHelvetica, customBrush,
                 35, 119);
            // A new MemoryStream is made on each call and handed to the caller, who owns it and
            // must dispose of it.
            MemoryStream stream2 = new MemoryStream();
            document.Save(stream2, true);
            return stream2;
        }

        /// <summary>
        /// Continuation version of the board form. It uses the Board_Cont templates and draws the
        /// same title higher, at y 30, instead of 119.
        /// </summary>
        public async Task<MemoryStream> CreateBlankDBCont()
        {
            PageNo = 0;
            PdfBrush customBrush = GetCustomBrush();
            sao.Brush = brush;
            sao.Font = helvetica;
            Stream stream;
            switch (PDF_COLOR)
            {
                case "BLUE":
                    stream = await TemplateManager.GetFile("Board_Cont_Blue.pdf");
                    break;
                case "PURPLE":
                    stream = await TemplateManager.GetFile("Board_Cont_Purple.pdf");
                    break;
                case "RED":
                    stream = await TemplateManager.GetFile("Board_Cont_Red.pdf");
                    break;
                default:
                    stream = await TemplateManager.GetFile("Board_Cont_Green.pdf");
                    break;
            }
            document = new PdfFixedDocument((Stream)stream);
             
            stream.Dispose();
           
            //Header Title 
            slo.Y = 293;
            document.Pages[PageNo].Graphics.DrawString("Circuit Details", titleHelvetica, customBrush,
                 35, 30); 
            MemoryStream stream2 = new MemoryStream();
            document.Save(stream2, true);
            return stream2;
        }

        /// <summary>
        /// Builds a blank observations continuation page with 40 numbered placeholder rows and the
        /// report page headers.
        /// </summary>
        public async Task<MemoryStream> CreateBlankObsCont(certificate certificate)
        {
            PageNo = 0;
            PdfBrush customBrush = GetCustomBrush();
            sao.Brush = brush;
            sao.Font = helvetica;
            Stream stream; 
            switch (PDF_COLOR)
            {
                case "BLUE":
                    stream = await TemplateManager.GetFile("EICR_Obs_Cont_Blue.pdf");
                    break;
                case "PURPLE":
                    stream = await TemplateManager.GetFile("EICR_Obs_Cont_Purple.pdf");
                    break;
                case "RED":
                    stream = await TemplateManager.GetFile("EICR_Obs_Cont_Red.pdf");
                    break;
                default:
                    stream = await TemplateManager.GetFile("EICR_Obs_Cont_Green.pdf");
                    break;
            }
            document = new PdfFixedDocument((Stream)stream);
            stream.Dispose();
             
            slo.Y = 293;
            // Row tops start at 178 and move down 25 per row, so row 1 is at 178, row 2 at 203 and
            // row 40 at 178 + 39 × 25 = 1153.
            double combinedY = 178;
            for (int i = 0; i < 40; i++)
            {
                // Addition runs left to right, so i + 1 is added as an integer before the text is
                // joined: i = 0 gives "1) ", not "01) ".
                document.Pages[this.PageNo].Graphics.DrawString(i + 1 + ") ", helvetica, customBrush,
                new RectD(35, combinedY, 35, 10));

                // This uses slo, and its alignment is only set to centre/middle further down in
                // the loop. The first row therefore takes whatever alignment slo already had, and
                // rows 2 to 40 are centred.
                document.Pages[this.PageNo].Graphics.DrawString("Error loading List of observations.", helvetica, customBrush, new RectD(54, combinedY, 300, 35), slo);


                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                slo.VerticalAlign = PdfStringVerticalAlign.Middle;


                document.Pages[this.PageNo].Graphics.DrawString("", helvetica, customBrush,
                new RectD(364, combinedY, 47, 35), slo);


                // The slo position and width are moved to the current row's column at 364 on every
                // pass, so they always follow combinedY.
                slo.X = 364;
                slo.Y = combinedY;
                slo.Width = 47;

                document.Pages[this.PageNo].Graphics.DrawString("", helvetica, customBrush,
                    new RectD(364, combinedY, 47, 35), slo);



                document.Pages[this.PageNo].Graphics.DrawString("", helvetica, customBrush,
                                                new RectD(364, combinedY, 377 - 364, 35));

                document.Pages[this.PageNo].Graphics.DrawString("", helvetica, customBrush,
                   new RectD(336, combinedY, 550000 - 336, 35));


                // increment y
                combinedY += 25;
            }

            //Header Title
             
            document.Pages[PageNo].Graphics.DrawString("Observations", titleHelvetica, customBrush,
                 35, 86);
            // The null-coalescing operator passes an empty reference when job_no is null, so the
            // header is still drawn.
            PageHeaders("Electrical Installation Condition Report".ToUpper(), "", certificate.job_no ?? "", certificate, customBrush);
            MemoryStream stream2 = new MemoryStream();
            document.Save(stream2, true);
            return stream2;
        }

        /// <summary>
        /// Creates a one-page document without a template and gives it only the page header that
        /// matches the certificate type. It runs synchronously because nothing is loaded.
        /// </summary>
        public MemoryStream CreateBlankPage(string path, certificate certificate, string type, Assembly assembly)
        {
            PdfBrush customBrush = GetCustomBrush(); 
            sao.Brush = brush;
            sao.Font = helvetica;
             

            document = new PdfFixedDocument();
            document.Pages.Add();
             
            slo.Y = 293;

            // "Domestic EICR" and "EICR" share the condition-report title. Any type not listed
            // here gets no header, and the page stays empty. When job_no is null, string joining
            // leaves just "Certificate Reference: ".
            if (type == "Domestic EICR" || type == "EICR")
            {
                PageHeaders("Electrical Installation Condition Report".ToUpper(), "", "Certificate Reference: " +
                    certificate.job_no, certificate, customBrush);
            }
            else if(type == "Domestic EIC")
            {
                PageHeaders("Domestic Electrical Installation Certificate".ToUpper(), "", "Certificate Reference: " +
                    certificate.job_no, certificate, customBrush);
            }
            else if(type == "EIC")
            {
                PageHeaders("Electrical Installation Certificate".ToUpper(), "", "Certificate Reference: " +
                    certificate.job_no, certificate, customBrush);
            }

            MemoryStream stream2 = new MemoryStream();
            document.Save(stream2, true);
            return stream2;
        }

        /// <summary>
        /// Builds the full blank condition report: main pages 0–2, then the inspection schedule
        /// pages, then a guidance page appended last. Headings go onto page indices written into
        /// the code.
        /// </summary>
        public async Task<MemoryStream> CreateBlankEICR(certificate certificate)
        {
            PdfBrush customBrush = GetCustomBrush();

            sao.Brush = brush;
            sao.Font = helvetica;

            Stream stream;
            switch (PDF_COLOR)
            {
                case "BLUE":
                    stream = await TemplateManager.GetFile("EICR_Main_Blue.pdf");
                    break;
                case "PURPLE":
                    stream = await TemplateManager.GetFile("EICR_Main_Purple.pdf");
                    break;
                case "RED":
                    stream = await TemplateManager.GetFile("EICR_Main_Red.pdf");
                    break;
                default:
                    stream = await TemplateManager.GetFile("EICR_Main_Green.pdf");
                    break;
            }
             
            document = new PdfFixedDocument((Stream)stream);

            stream.Dispose();

            // The same stream variable is reused for the schedule template once the main
            // template's stream has been disposed.
            switch (PDF_COLOR)
            {
                case "BLUE":
                    stream = await TemplateManager.GetFile("EICR_Schedule_Blue.pdf");
                    break;
                case "PURPLE":
                    stream = await TemplateManager.GetFile("EICR_Schedule_Purple.pdf");
                    break;
                case "RED":
                    stream = await TemplateManager.GetFile("EICR_Schedule_Red.pdf");
                    break;
                default:
                    stream = await TemplateManager.GetFile("EICR_Schedule_Green.pdf");
                    break;
            }
             
            // Adds the schedule pages after the main pages. The direct access to Pages[3] to
            // Pages[5] below needs these two templates together to provide at least six pages.
            document.AppendFile(stream);

            stream.Dispose();

            // The alignment is set back to left/top because slo is shared. An earlier
            // CreateBlankObsCont call leaves it centred/middle.
            slo.HorizontalAlign = Mivoza.Pdf.Graphics.PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = Mivoza.Pdf.Graphics.PdfStringVerticalAlign.Top;



            PageNo = 3;
            slo.Y = 427;
            // The count is taken after the schedule is appended but before the guidance file, so
            // it covers the main and schedule pages only.
            totalPages = document.Pages.Count();
            PageNo = 0;

            var pdfFont = titleHelveticaSmaller;
            pdfFont.Size = 10.5;

            //Text 
             
            document.Pages[PageNo].Graphics.DrawString("A. DETAILS OF THE PERSON ORDERING REPORT", pdfFont
                , customBrush, 35, 87);

            //Content
            slo.X = 35;
            slo.Y = 162;
            slo.Width = 245;

            document.Pages[PageNo].Graphics.DrawString("B. REASON FOR PRODUCING THIS REPORT", titleHelveticaSmaller, customBrush, 310, 87);



            document.Pages[PageNo].Graphics.DrawString("C. DETAILS OF THE INSTALLATION WHICH IS THE SUBJECT OF THIS REPORT", titleHelvetica, customBrush, 35, 234);
             


            //Content
            slo.X = 80;
            slo.Y = 280;
            // "As Client" takes priority. The occupiers text is used only when the client is not
            // the installation and an installation record exists; otherwise nothing is written.
            // The slo position set just above is in place when DrawString runs.
            if (certificate.ClientIsInstallationBool)
            {
                DrawString("As Client");
            }
            else if (certificate.installation != null)
                DrawString(certificate.installation.occupiers);

            slo.X = 80;
            slo.Y = 298;
             

            document.Pages[PageNo].Graphics.DrawString("D. EXTENT AND LIMITATIONS", titleHelvetica, customBrush, 35, 412);
             

            document.Pages[PageNo].Graphics.DrawString("E. SUMMARY OF THE CONDITION OF THE INSTALLATION", titleHelvetica, customBrush, 35, 645);


            // page  E Second

            PageNo = 1;
             

            document.Pages[PageNo].Graphics.DrawString("F. NEXT INSPECTION", titleHelvetica, customBrush, 35, 87);



            document.Pages[PageNo].Graphics.DrawString("G. DECLARATION", titleHelvetica, customBrush, 35, 177);
             

            document.Pages[PageNo].Graphics.DrawString("H. ATTACHMENTS", titleHelvetica, customBrush, 35, 411);
             

            document.Pages[PageNo].Graphics.DrawString("I. SUPPLY CHARACTERISTICS AND EARTHING ARRANGEMENTS", titleHelvetica, customBrush, 35, 496);
             

            document.Pages[PageNo].Graphics.DrawString("J. PARTICULARS OF INSTALLATION REFERRED TO IN THE CERTIFICATE", titleHelvetica, customBrush, 35, 664);



            // page E Third


             
            PageNo = 2;
             

            document.Pages[PageNo].Graphics.DrawString("K. MAIN PROTECTIVE EARTHING AND BONDING CONDUCTORS", titleHelvetica, customBrush, 35, 86);
             
            document.Pages[PageNo].Graphics.DrawString("L. MAIN SWITCH/SWITCH-FUSE/CIRCUIT-BREAKER/RCD", titleHelvetica, customBrush, 35, 275);


             
            document.Pages[PageNo].Graphics.DrawString("M. OBSERVATIONS", titleHelvetica, customBrush, 35, 427);
             
            // Fourteen rows start at 519 and move down 34 each: row 1 at 519, row 2 at 553, row 14
            // at 519 + 13 × 34 = 961.
            double combinedY = 519;
            for (int i = 0; i < 14; i++)
            {

                //Text
                document.Pages[PageNo].Graphics.DrawString(i + 1 + ") ", helvetica, customBrush,
                                new RectD(35, combinedY, 35, 35));


                document.Pages[PageNo].Graphics.DrawString("", helvetica, customBrush, new RectD(54, combinedY, 300, 35));


                // On the first pass slo is still left/top from the reset above. From the second
                // row on it is centred/middle, because of the lines that follow.
                document.Pages[PageNo].Graphics.DrawString("Error loading List of observations.", helvetica, customBrush, new RectD(54, combinedY, 300, 35), slo);


                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;

                slo.VerticalAlign = PdfStringVerticalAlign.Middle;


                document.Pages[PageNo].Graphics.DrawString("", helvetica, customBrush,
                                                new RectD(364, combinedY, 0, 35), slo);



                document.Pages[PageNo].Graphics.DrawString("", helvetica, customBrush,
                                                new RectD(364, combinedY, 0, 35), slo);


                // The slo position follows the current row, with zero width, in the same way as
                // the rectangles drawn in this loop.
                slo.X = 364;
                slo.Y = combinedY;
                slo.Width = 0;


                document.Pages[PageNo].Graphics.DrawString("", helvetica, customBrush,
                                                new RectD(364, combinedY, 0, 35), slo);



                document.Pages[PageNo].Graphics.DrawString("", helvetica, customBrush,
                                                new RectD(364, combinedY, 0, 35));


                document.Pages[PageNo].Graphics.DrawString("", helvetica, customBrush,
                                                new RectD(0, combinedY, 0, 35));
                // increment y
                combinedY += 34;
            }



            // page E Fourth
             
            PageNo = 3;

            //heading for each of the schedule pages
            document.Pages[3].Graphics.DrawString("N. CONDITION REPORT INSPECTION SCHEDULE", titleHelveticaSmaller, customBrush, 35, 95);
            // The same heading is written onto each of the three schedule pages, indices 3, 4 and
            // 5.
            document.Pages[4].Graphics.DrawString("N. CONDITION REPORT INSPECTION SCHEDULE", titleHelveticaSmaller, customBrush, 35, 95);
            document.Pages[5].Graphics.DrawString("N. CONDITION REPORT INSPECTION SCHEDULE", titleHelveticaSmaller, customBrush, 35, 95);

            // Only the horizontal alignment goes back to left; the vertical alignment stays middle
            // from the observation loop.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;



            // The guidance template is not picked by colour, and it is appended after all other
            // pages.
            Stream streamEICR_Guidance = await TemplateManager.GetFile("EICR_Guidance.pdf");
            document.AppendFile((Stream)streamEICR_Guidance);
            streamEICR_Guidance.Dispose();

            // Points PageNo at the final page, so the heading falls on the last page of the
            // appended guidance file.
            PageNo = document.Pages.Count() - 1;
             
            document.Pages[PageNo].Graphics.DrawString("O. GUIDANCE FOR RECIPIENT", titleHelvetica, customBrush, 35, 88);

          // The headers are drawn after every template is appended. Unlike CreateBlankPage, this
          // call passes no reference text.
          PageHeaders("ELECTRICAL INSTALLATION CONDITION REPORT","","", certificate, customBrush);

            // Runs only after all drawing, PageHeaders included, is done, so no page is drawn on
            // after its graphics are compressed and closed.
            for (int i = 0; i < document.Pages.Count(); i++)
            {
                document.Pages[i].Graphics.CompressAndClose();

            }

            MemoryStream stream2 = new MemoryStream();
            document.Save(stream2, true);
            return stream2;
        }



    }
}
