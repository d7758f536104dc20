/*
 * Builds blank certificate PDFs from embedded templates and returns each one as a new
 * MemoryStream. Each builder picks a base64 template according to PDF_COLOR, decodes it into a
 * stream and loads it into the class's shared document field. It then draws section titles,
 * separator lines and sometimes headers or address blocks at fixed page coordinates, and saves the
 * result into a fresh stream. The methods share the class-level document, PageNo, slo, sao, fonts,
 * brush and blackPen with helpers such as DrawString, PageHeaders and DrawQRCode, so every call
 * replaces the document left by the previous one.
 */
using System;
using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using BelsaBex.Models;

namespace BelsaBex.Helpers
{

    public partial class PDFBuilder
    {
        /// <summary>
        /// Produces the distribution board form: a coloured board template with only the "Circuit
        /// Details" title drawn on the page selected by the current PageNo.
        /// </summary>
        public MemoryStream CreateBlankDB(string path, certificate certificate, string type)
        {
            // The custom brush is used for section titles, while the sao defaults below take the
            // shared brush and helvetica font.
            var customBrush = GetCustomBrush();

            sao.Brush = brush;
            sao.Font = helvetica;

            //Load the PDF 
            string base64 = PDFTemplates.BoardMain;
            // Only the exact strings "BLUE", "PURPLE" and "RED" pick a coloured template; any
            // other value, including null, keeps the default board template assigned just above.
            switch (PDF_COLOR)
            {
                case ("BLUE"):
                    base64 = PDFTemplates.BoardMainBlue;
                    break;
                case ("PURPLE"):
                    base64 = PDFTemplates.BoardMainPurple;
                    break;
                case ("RED"):
                    base64 = PDFTemplates.BoardMainRed;
                    break;
            }

            // Convert.FromBase64String throws a FormatException if the template text is not valid
            // base64, so a bad template stops the build here.
            byte[] blankDoc = Convert.FromBase64String(base64);

            var stream = new MemoryStream(blankDoc);

            // Assigning the shared field means later drawing calls and helpers work on this
            // freshly loaded template, not on any earlier document.
            document = new Mivoza.Pdf.PdfFixedDocument(stream);

            // Set general start Y.
            slo.Y = 293;

            // Circuit Details
            document.Pages[PageNo].Graphics.DrawString("Circuit Details", titleHelvetica, customBrush, 35, 119);

            // Save and stream the created PDF.
            var ms = new MemoryStream();

            document.Save(ms, true);

            // The caller receives the stream and is responsible for disposing it.
            return ms;
        }

        /// <summary>
        /// Same flow as CreateBlankDB but uses the board continuation templates, and draws the
        /// title higher, at y 30 instead of 119, to suit the continuation layout.
        /// </summary>
        public MemoryStream CreateBlankDBCont(string path, certificate certificate, string type)
        {
            var customBrush = GetCustomBrush();

            sao.Brush = brush;
            sao.Font = helvetica;


            //Load the PDF
            string base64 = PDFTemplates.BoardContinuation;
            // As in CreateBlankDB, an unrecognised or null PDF_COLOR falls back to the default
            // continuation template.
            switch (PDF_COLOR)
            {
                case ("BLUE"):
                    base64 = PDFTemplates.BoardContinuationBlue;
                    break;
                case ("PURPLE"):
                    base64 = PDFTemplates.BoardContinuationPurple;
                    break;
                case ("RED"):
                    base64 = PDFTemplates.BoardContinuationRed;
                    break;

            }
            byte[] blankDoc = Convert.FromBase64String(base64);

            var stream = new MemoryStream(blankDoc);

            document = new Mivoza.Pdf.PdfFixedDocument(stream);

            // Set general start Y.
            slo.Y = 293;

            // Circuit Details
            document.Pages[PageNo].Graphics.DrawString("Circuit Details", titleHelvetica, customBrush, 35, 30);

            // Save and stream the created PDF.
            var ms = new MemoryStream();

            document.Save(ms, true);

            return ms;
        }

        /// <summary>
        /// Builds an observations continuation sheet with 40 ruled rows, the "Observations" title
        /// and the standard condition report headers drawn through PageHeaders.
        /// </summary>
        public MemoryStream CreateBlankObsCont(string path, certificate certificate)
        {
            var customBrush = GetCustomBrush();

            sao.Brush = brush;
            sao.Font = helvetica;

            //Load the PDF
            string base64 = PDFTemplates.EICRObservationsContinuation;
            // The coloured cases use EICRObservationContinuation names, while the default uses
            // EICRObservationsContinuation, so each colour maps to its own template.
            switch (PDF_COLOR)
            {
                case ("BLUE"):
                    base64 = PDFTemplates.EICRObservationContinuationBlue;
                    break;
                case ("PURPLE"):
                    base64 = PDFTemplates.EICRObservationContinuationPurple;
                    break;
                case ("RED"):
                    base64 = PDFTemplates.EICRObservationContinuationRed;
                    break;
            }

            byte[] blankDoc = Convert.FromBase64String(base64);

            var stream = new MemoryStream(blankDoc);

            document = new PdfFixedDocument(stream);

            // Set general start Y.
            slo.Y = 293;

            // Starting y of the first ruled line; each row below it is 13.2 units lower.
            double combinedY = 178;

            // The local function captures combinedY and the shared slo, so every call advances
            // both. slo.Y rises by 8 per call (5 then 3), but the line itself is drawn at
            // combinedY, which steps by 13.2.
            void DrawSeperationLine()
            {
                slo.Y += 5;
                document.Pages[PageNo].Graphics.DrawLine(blackPen, 21.5, combinedY, 575, combinedY);

                slo.Y += 3;

                combinedY += 13.2;
            }

            // With 40 rows the lines fall at 178, 191.2 and so on down to 178 + 39 × 13.2 = 692.8.
            // slo.Y ends at 293 + 40 × 8 = 613.
            for (int i = 0; i < 40; i++)
            {
                DrawSeperationLine();
            }


            // Observations
            document.Pages[PageNo].Graphics.DrawString("Observations", titleHelvetica, customBrush, 35, 86);


            // Headers
            this.PageHeaders("Electrical Installation Condition Report", "Issued in accordance with British Standard BS 7671 - Requirements for Electrical Installations", ("Certificate Reference: " + certificate.job_no), certificate, customBrush, false);

            // Save and stream the created PDF.
            var ms = new MemoryStream();

            document.Save(ms, true);

            return ms;
        }

        /// <summary>
        /// Creates a one-page document from scratch with no template, and draws a header chosen by
        /// the certificate type string.
        /// </summary>
        public MemoryStream CreateBlankPage(string path, certificate certificate, string type)
        {
            var customBrush = GetCustomBrush();

            sao.Brush = brush;
            sao.Font = helvetica;

            // A new empty document needs a page added before anything can be drawn on it.
            document = new PdfFixedDocument();
            document.Pages.Add();

            // Set general start Y.
            slo.Y = 293;

            // Headers
            if (type == "Domestic EICR" || type == "EICR")
            {
                // "Domestic EICR" and "EICR" share the condition report header. Any type outside
                // the three branches yields a page with no header at all.
                PageHeaders("Electrical Installation Condition Report", "Issued in accordance with British Standard BS 7671 - Requirements for Electrical Installations", ("Certificate Reference: " + certificate.job_no), certificate, customBrush, false);
            }
            else if (type == "Domestic EIC")
            {
                PageHeaders("Domestic Electrical Installation Certificate", "Issued in accordance with British Standard BS 7671 - Requirements for Electrical Installations", ("Certificate Reference: " + certificate.job_no), certificate, customBrush, false);
            }
            else if (type == "EIC")
            {
                // The EIC branch uses a shorter second line than the other two headers.
                PageHeaders("Electrical Installation Certificate", "[BS 7671:2018 as amended]", ("Certificate Reference: " + certificate.job_no), certificate, customBrush, false);
            }

            // Save and stream the created PDF.
            var ms = new MemoryStream();

            document.Save(ms, true);

            return ms;
        }

        /// <summary>
        /// Assembles the full blank condition report. It loads the main template and appends the
        /// domestic or commercial schedule pages, then draws titles and client and installation
        /// details on pages 0–2. After that it titles the schedule pages, appends the guidance
        /// pages, draws headers and a QR code, and compresses every page before saving.
        /// </summary>
        public MemoryStream CreateBlankEICR(string path, certificate certificate, bool IsDomestic)
        {
            var customBrush = GetCustomBrush();

            sao.Brush = brush;
            sao.Font = helvetica;

            // Main Page
            string base64 = PDFTemplates.EICRMain;
            switch (PDF_COLOR)
            {
                case ("BLUE"):
                    base64 = PDFTemplates.EICRMainBlue;
                    break;
                case ("PURPLE"):
                    base64 = PDFTemplates.EICRMainPurple;
                    break;
                case ("RED"):
                    base64 = PDFTemplates.EICRMainRed;
                    break;
            }

            byte[] blankDoc = Convert.FromBase64String(base64);

            var stream = new MemoryStream(blankDoc);

            // The main template supplies the first pages; the schedule pages are appended after
            // them, so schedule pages begin at index 3.
            document = new PdfFixedDocument(stream);

            // Schedules
            if (IsDomestic)
            {
                // Domestic and commercial schedules come from different templates, each with its
                // own colour variants chosen the same way as the main page.
                string schedulesBase64 = PDFTemplates.EICRDomesticSchedule;
                switch (PDF_COLOR)
                {
                    case ("BLUE"):
                        schedulesBase64 = PDFTemplates.EICRDomesticScheduleBlue;
                        break;
                    case ("PURPLE"):
                        schedulesBase64 = PDFTemplates.EICRDomesticSchedulePurple;
                        break;
                    case ("RED"):
                        schedulesBase64 = PDFTemplates.EICRDomesticScheduleRed;
                        break;
                }

                byte[] blankDoc2 = Convert.FromBase64String(schedulesBase64);

                var schedules = new MemoryStream(blankDoc2);
                // AppendFile adds the schedule's pages to the end of the current document.
                document.AppendFile(schedules);
            }
            else {
                string schedulesBase64 = PDFTemplates.EICRSchedule;
                switch (PDF_COLOR)
                {
                    case ("BLUE"):
                        schedulesBase64 = PDFTemplates.EICRScheduleBlue;
                        break;
                    case ("PURPLE"):
                        schedulesBase64 = PDFTemplates.EICRSchedulePurple;
                        break;
                    case ("RED"):
                        schedulesBase64 = PDFTemplates.EICRScheduleRed;
                        break;
                }

                byte[] blankDoc2 = Convert.FromBase64String(schedulesBase64);

                var schedules = new MemoryStream(blankDoc2);
                document.AppendFile(schedules);
            }

            // Left and top alignment apply to every DrawString call that follows on slo.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;

            PageNo = 3;

            slo.Y = 427;

            // totalPages is taken after the schedules are appended but before the guidance pages,
            // so it excludes the guidance pages.
            totalPages = document.Pages.Count();

            PageNo = 0;

            // Details of the Client
            document.Pages[PageNo].Graphics.DrawString("Details of the Client/Person Ordering Report", titleHelveticaSmaller, customBrush, 35, 87);


            //Mandatory
            slo.X = 35;
            // These X, Y and Width values stay in force when there is no client. Width therefore
            // remains 245 for the occupier line drawn later, instead of the 210 set inside the
            // client block.
            slo.Y = 162;
            slo.Width = 245;
            // A null client skips the whole client name and address block, leaving those fields
            // blank.
            if (certificate.client != null)
            {
                // The client name goes at (65, 130), in a box 210 wide and 10 high. The address
                // lines below use x 40 and keep this width and height.
                slo.X = 65;
                slo.Y = 130;
                slo.Width = 210;
                slo.Height = 10;
                this.DrawString(certificate.client.name);

                slo.X = 40;
                slo.Y = 161;
                this.DrawString(certificate.client.address1);

                // The address is packed into three lines: address2 and address3 joined, then the
                // town, then the county and postcode.
                string address2 = "";
                string address3 = "";
                string address4 = "";

                // Address 2
                if (!string.IsNullOrEmpty(certificate.client.address2))
                {
                    address2 = certificate.client.address2;
                }

                // Address 3
                if (!string.IsNullOrEmpty(certificate.client.address3))
                {
                    // When address2 was empty the result begins with ", ", and the leading two
                    // characters are stripped. For example, "" plus ", Mill Lane" becomes "Mill
                    // Lane".
                    address2 += ", " + certificate.client.address3;

                    if (address2.StartsWith(", "))
                    {
                        address2 = address2.Substring(2);
                    }
                }

                // Address 4
                if (string.IsNullOrEmpty(certificate.client.county))
                {
                    address4 = certificate.client.postcode;
                }
                else
                {
                    // If county is set but postcode is null or empty, the line ends in a trailing
                    // ", ".
                    address4 = certificate.client.county + ", " + certificate.client.postcode;
                }

                //City
                address3 = certificate.client.town;


                if (string.IsNullOrEmpty(address4))
                {
                    // Blank lines become a single space rather than an empty string before they
                    // are drawn.
                    address4 = " ";
                }

                if (string.IsNullOrEmpty(address3))
                {
                    address3 = address4;
                    address4 = " ";
                }

                if (string.IsNullOrEmpty(address2))
                {
                    address2 = address3;
                    address3 = address4;
                    address4 = " ";
                }



                // The three packed lines are spaced 10 apart below address1 at 161.
                slo.Y = 171;
                this.DrawString(address2);

                slo.Y = 181;
                this.DrawString(address3);

                slo.Y = 191;
                this.DrawString(address4);

            }


            // Reason
            document.Pages[PageNo].Graphics.DrawString("Reason for Producing this Report", titleHelveticaSmaller, customBrush, 310, 87);

            // Details of the Installation which is the Subject of this Report
            document.Pages[PageNo].Graphics.DrawString("Details of the Installation which is the Subject of this Report", titleHelvetica, customBrush, 35, 234);


            //Mandatory
            slo.X = 80;
            slo.Y = 280;
            // When the client is also the installation, both the occupier row and the address row
            // print "As Client" instead of installation data.
            if (certificate.ClientIsInstallationBool)
            {
                this.DrawString("As Client");
            }
            else
            {
                // A null installation leaves the occupier row empty.
                if (certificate.installation != null)
                {
                    this.DrawString(certificate.installation.occupiers);
                }
            }


            // The installation address starts at (80, 298) with width 200. It uses the same
            // packing and upward-shifting rules as the client address, with lines at 308, 318 and
            // 328.
            slo.X = 80.0;
            slo.Y = 298;
            if (certificate.ClientIsInstallationBool)
            {
                this.DrawString("As Client");
            }
            else
            {
                if (certificate.installation != null)
                {
                    slo.Width = 200;
                    this.DrawString(certificate.installation.address1);

                    // slo.Y is set to 308 before the packed lines are built, so address2 is drawn
                    // there. Only address3 and address4 move Y again.
                    slo.Y = 308;

                    string address2 = "";
                    string address3 = "";
                    string address4 = "";

                    // Address 2
                    if (!string.IsNullOrEmpty(certificate.installation.address2))
                    {
                        address2 = certificate.installation.address2;
                    }

                    // Address 3
                    if (!string.IsNullOrEmpty(certificate.installation.address3))
                    {
                        address2 += ", " + certificate.installation.address3;

                        if (address2.StartsWith(", "))
                        {
                            address2 = address2.Substring(2);
                        }
                    }

                    // Address 4
                    if (string.IsNullOrEmpty(certificate.installation.county))
                    {
                        address4 = certificate.installation.postcode;
                    }
                    else
                    {
                        address4 = certificate.installation.county + ", " + certificate.installation.postcode;
                    }
                    address3 = certificate.installation.town;
                    

                    if (string.IsNullOrEmpty(address4))
                    {
                        address4 = " ";
                    }

                    if (string.IsNullOrEmpty(address3))
                    {
                        address3 = address4;
                        address4 = " ";
                    }

                    if (string.IsNullOrEmpty(address2))
                    {
                        address2 = address3;
                        address3 = address4;
                        address4 = " ";
                    }

                    this.DrawString(address2);

                    slo.Y = 318;
                    this.DrawString(address3);

                    slo.Y = 328;
                    this.DrawString(address4);

                }
            }


            // Extent and Limitations
            document.Pages[PageNo].Graphics.DrawString("Extent and Limitations", titleHelvetica, customBrush, 35, 412);

            // Summary of the Condition of the Installation
            document.Pages[PageNo].Graphics.DrawString("Summary of the Condition of the Installation", titleHelvetica, customBrush, 35, 645);






            // Page indices are zero-based, so this is the second page of the main template.
            PageNo = 1;



            // Next Inspection
            document.Pages[PageNo].Graphics.DrawString("Next Inspection", titleHelvetica, customBrush, 35, 87);

            // Declaration
            document.Pages[PageNo].Graphics.DrawString("Declaration", titleHelvetica, customBrush, 35, 177);

            // Attachments
            document.Pages[PageNo].Graphics.DrawString("Attachments", titleHelvetica, customBrush, 35, 411);

            // Supply Characteristics
            document.Pages[PageNo].Graphics.DrawString("Supply Characteristics and Earthing Arrangements", titleHelvetica, customBrush, 35, 496);

            // Particulars of Installation
            document.Pages[PageNo].Graphics.DrawString("Particulars of Installation Referred to in the Certificate", titleHelvetica, customBrush, 35, 664);






            // The third main page carries the earthing, main switch and observations sections.
            PageNo = 2;



            // Main Protective
            document.Pages[PageNo].Graphics.DrawString("Main Protective Earthing and Bonding Conductors", titleHelvetica, customBrush, 35, 86);

            // Main Switch
            document.Pages[PageNo].Graphics.DrawString("Main Switch/Switch-Fuse/Circuit-Breaker/RCD", titleHelvetica, customBrush, 35, 275);

            // Observations
            document.Pages[PageNo].Graphics.DrawString("Observations", titleHelvetica, customBrush, 35, 427);



            // This is a separate local function from the one in CreateBlankObsCont. It draws 14
            // rows starting at 519, so the last line lands at 519 + 13 × 13.2 = 690.6 on page 2.
            double combinedY = 519;

            void DrawSeperationLine()
            {
                slo.Y += 5;
                document.Pages[PageNo].Graphics.DrawLine(blackPen, 21.5, combinedY, 575, combinedY);

                slo.Y += 3;

                combinedY += 13.2;
            }

            // Draw Seperations (Main page)
            for (int i = 0; i < 14; i++)
            {
                DrawSeperationLine();
            }

            string cal = "";

            // The explicit indices rely on the appended schedule pages existing. Domestic titles
            // pages 3–5, and commercial titles pages 3–6.
            PageNo = 3;
            if (IsDomestic)
            {
                cal = "Condition Report Inspection Schedule for Domestic and Similar Premises with up to 100A Supply";
                document.Pages[3].Graphics.DrawString(cal, titleHelveticaSmaller, customBrush, 35, 86);
                document.Pages[4].Graphics.DrawString(cal, titleHelveticaSmaller, customBrush, 35, 86);
                document.Pages[5].Graphics.DrawString(cal, titleHelveticaSmaller, customBrush, 35, 86);

            }
            else
            {
                cal = "Condition Report Inspection Schedule for Commercial and Similar Premises with over 100A Supply";
                document.Pages[3].Graphics.DrawString(cal, titleHelveticaSmaller, customBrush, 35, 86);
                document.Pages[4].Graphics.DrawString(cal, titleHelveticaSmaller, customBrush, 35, 86);
                document.Pages[5].Graphics.DrawString(cal, titleHelveticaSmaller, customBrush, 35, 86);
                document.Pages[6].Graphics.DrawString(cal, titleHelveticaSmaller, customBrush, 35, 86);

            }

            if (IsDomestic) { PageNo = 6; } else { PageNo = 7; }

            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

            // The guidance template has no colour variants and is appended the same way for every
            // PDF_COLOR.
            byte[] base64Array = Convert.FromBase64String(PDFTemplates.EICRGuidance);

            var guidanceDoc = new MemoryStream(base64Array);
            document.AppendFile(guidanceDoc);

            // After the append, the last page belongs to the guidance section, and its title is
            // drawn there.
            PageNo = document.Pages.Count() - 1;

            document.Pages[PageNo].Graphics.DrawString("Guidance for Recipient", titleHelvetica, customBrush, 35, 88);

            // Headers
            this.PageHeaders("Electrical Installation Condition Report", "Issued in accordance with British Standard BS 7671 - Requirements for Electrical Installations", ("Certificate Reference: " + certificate.job_no), certificate, customBrush, false);

            // DrawQRCode runs with PageNo still pointing at the last page.
            DrawQRCode();

            // Compression runs only after all drawing, including headers and the QR code, has been
            // done on every page.
            for (int i = 0; i < document.Pages.Count(); i++)
            {
                document.Pages[i].Graphics.CompressAndClose();
            }

            // Save and stream the created PDF.
            var ms = new MemoryStream();

            document.Save(ms, true);

            return ms;
        }

    }

}
