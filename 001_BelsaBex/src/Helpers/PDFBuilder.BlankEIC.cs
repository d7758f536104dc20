/*
 * Builds a blank Electrical Installation Certificate PDF by decoding a base64 main template and
 * appending a domestic or commercial schedule template chosen by the shared PDF_COLOR setting. It
 * then stamps section titles and the installation and client address lines at fixed coordinates.
 * Drawing relies on state shared across the partial class: the document field, the layout object
 * slo, whose X, Y, Width and Height place each DrawString call, and PageNo, which selects the
 * target page. The guidance template is appended last, and then headers, a QR code and per-page
 * compression are applied before the document is saved into a fresh stream.
 */
using System;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf;
using BelsaBex.Models;

namespace BelsaBex.Helpers
{
    public partial class PDFBuilder
    {
        #region EIC

        public MemoryStream CreateBlankEIC(string path, certificate certificate, bool IsDomestic)
        {
            // The custom brush colours only the section titles; body text such as PASS and N/A
            // uses the shared brush.
            PdfBrush customBrush = GetCustomBrush();
            sao.Brush = brush;
            sao.Font = helvetica;
            // The main template must come first, because the fixed page indices below assume its
            // pages lead the document and the schedule pages follow them.
            MemoryStream eicEmptyStream = new(Convert.FromBase64String(PDFTemplates.EICMain));
            document = new(eicEmptyStream);

            if (IsDomestic)
            {
                string EICDomesticVal;
                // The match is exact and case-sensitive, so any other value, including null, falls
                // to the default template.
                switch (PDF_COLOR)
                {
                    case "BLUE":
                        EICDomesticVal = PDFTemplates.EICDomesticScheduleBlue;
                        break;
                    case "PURPLE":
                        EICDomesticVal = PDFTemplates.EICDomesticSchedulePurple;
                        break;
                    case "RED":
                        EICDomesticVal = PDFTemplates.EICDomesticScheduleRed;
                        break;
                    default:
                        EICDomesticVal = PDFTemplates.EICDomestic;
                        break;
                }
                MemoryStream EICDomestic = new(Convert.FromBase64String(EICDomesticVal));
                document.AppendFile(EICDomestic);
            }
            else
            {
                string EICCommercialVal;
                switch (PDF_COLOR)
                {
                    case "BLUE":
                        EICCommercialVal = PDFTemplates.EICScheduleBlue;
                        break;
                    case "PURPLE":
                        EICCommercialVal = PDFTemplates.EICSchedulePurple;
                        break;
                    case "RED":
                        EICCommercialVal = PDFTemplates.EICScheduleRed;
                        break;
                    default:
                        EICCommercialVal = PDFTemplates.EICCommercial;
                        break;
                }
                MemoryStream EICCommercial = new(Convert.FromBase64String(EICCommercialVal));
                document.AppendFile(EICCommercial);
            }

            #region Title

            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;

            PageNo = 7;

            slo.Y = 293;

            // This count is taken before the guidance template is appended, so it covers only the
            // main and schedule pages.
            totalPages = document.Pages.Count();
            PageNo = 0;
            document.Pages[PageNo].Graphics.DrawString("Details of the Client", titleHelvetica, customBrush, 35, 86);
            document.Pages[PageNo].Graphics.DrawString("Installation Address", titleHelvetica, customBrush, 315, 86);
            slo.X = 315;
            slo.Y = 138;
            slo.Width = 245;
            slo.Height = 10;
            // If the client is not the installation and no installation record exists, the
            // installation block stays empty.
            if(certificate.ClientIsInstallationBool)
            {
                DrawString("As Client");
            }
            else if(certificate.installation != null)
            {
                var address1 = certificate.installation.address1;
                DrawString(address1);
                slo.Y = 148;

                var address2 = "";
                var town = "";
                var Postcode = "";

                if(!string.IsNullOrEmpty(certificate.installation.address2)) {
                    address2 = certificate.installation.address2;
                }

                if (!string.IsNullOrEmpty(certificate.installation.address3))
                {
                    address2 = address2 + ", " + certificate.installation.address3;
                    if (address2.StartsWith(", ")) { address2 = address2.Substring(2); }
                }
                
                // When county is empty this yields ", LS1", and the check below strips the two
                // leading characters to give "LS1". When both county and postcode are empty, it
                // reduces to an empty string, which is then replaced by a single space.
                Postcode = certificate.installation.county + ", " + certificate.installation.postcode;
                if (Postcode.StartsWith(",")) { Postcode = Postcode.Substring(2); }

                town = certificate.installation.town;

                if(string.IsNullOrEmpty(Postcode))
                {
                    Postcode = " ";
                }

                // These three checks pull later lines up over empty ones so no gap is printed. For
                // example, with no address2 or address3, town "Leeds" and postcode "LS1", the
                // lines drawn at Y 148, 158 and 168 read "Leeds", "LS1" and a blank.
                if(string.IsNullOrEmpty(town))
                {
                    town = Postcode;
                    Postcode = " ";
                }

                if(string.IsNullOrEmpty(address2))
                {
                    address2 = town;
                    town = Postcode;
                    Postcode = " ";
                }

                DrawString(address2);
                slo.Y = 158;
                DrawString(town);
                slo.Y = 168;
                DrawString(Postcode);
            }

            // The client block sits in the left column at the same Y positions as the installation
            // block, with the client name taking the first line.
            if (certificate.client != null)
            {
                slo.X = 38;
                slo.Y = 138;
                slo.Width = 245;
                DrawString(certificate.client.name);
                slo.Y = 148;
                DrawString(certificate.client.address1);
                slo.Y = 158;

                var address2 = "";
                var town = "";
                var Postcode = "";

                if (!string.IsNullOrEmpty(certificate.client.address2))
                {
                    address2 = certificate.client.address2;
                }

                if (!string.IsNullOrEmpty(certificate.client.address3))
                {
                    address2 = address2 + ", " + certificate.client.address3;
                    if (address2.StartsWith(", ")) { address2 = address2.Substring(2); }
                }

                // Unlike the installation block, the town is joined onto the address2 line and the
                // county and postcode stay out of this chain, because the last line is rebuilt below.
                Postcode = certificate.client.county;

                // Joining the town onto the address line keeps it at Y 158, leaving Y 168 for the
                // county and postcode line built below.
                if (!string.IsNullOrEmpty(certificate.client.town))
                {
                    address2 = address2 + ", " + certificate.client.town;
                    if (address2.StartsWith(", ")) { address2 = address2.Substring(2); }
                }
                town = " ";

                if (string.IsNullOrEmpty(Postcode))
                {
                    Postcode = " ";
                }

                if (string.IsNullOrEmpty(town))
                {
                    town = Postcode;
                    Postcode = " ";
                }

                if (string.IsNullOrEmpty(address2))
                {
                    address2 = town;
                    town = Postcode;
                    Postcode = " ";
                }

                // Only this one merged line goes at Y 158; the variables shifted above are not
                // drawn after this point.
                DrawString(address2);
                slo.Y = 168;

                // With county "Kent" and postcode "ME1" the last line reads "Kent, ME1"; with no
                // county it is just the postcode.
                if(!string.IsNullOrEmpty(certificate.client.county))
                {
                    town = certificate.client.county;

                    town = town + ", " + certificate.client.postcode;
                }
                else
                {
                    town = certificate.client.postcode;
                }

                DrawString(town);
            }

            document.Pages[PageNo].Graphics.DrawString("Description and Extent of the Installation", titleHelvetica, customBrush, 35, 211);
            document.Pages[PageNo].Graphics.DrawString("For Design", titleHelvetica, customBrush, 35, 392);
            PageNo = 1;
            document.Pages[PageNo].Graphics.DrawString("For Construction", titleHelvetica, customBrush, 35, 86);
            document.Pages[PageNo].Graphics.DrawString("For Inspection And Testing", titleHelvetica, customBrush, 35, 337);
            document.Pages[PageNo].Graphics.DrawString("Next Inspection", titleHelvetica, customBrush, 35, 600);

            PageNo = 2;
            document.Pages[PageNo].Graphics.DrawString("Particulars of the Signatories to the Electrical Installation Certificate", titleHelvetica, customBrush, 35, 87);
            document.Pages[PageNo].Graphics.DrawString("Supply Characteristics and Earthing Arrangements", titleHelvetica, customBrush, 35, 377);
            document.Pages[PageNo].Graphics.DrawString("Particulars of Installation Referred to in the Certificate", titleHelvetica, customBrush, 35, 543);
            PageNo = 3;
            document.Pages[PageNo].Graphics.DrawString("Main Protective Earthing and Bonding Conductors", titleHelvetica, customBrush, 35, 86);
            document.Pages[PageNo].Graphics.DrawString("Main Switch/Switch-Fuse/Circuit-Breaker/RCD", titleHelvetica, customBrush, 35, 275);
            document.Pages[PageNo].Graphics.DrawString("Comments on Existing Installation", titleHelvetica, customBrush, 35, 430);
            document.Pages[PageNo].Graphics.DrawString("Schedules", titleHelvetica, customBrush, 35, 712);
            PageNo = 4;
            document.Pages[PageNo].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35, 86);
            // Domestic schedules get this title on pages 4 to 6, while commercial ones also get it
            // on page 7 below, so the commercial template must supply at least eight pages before
            // guidance.
            document.Pages[PageNo + 1].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35, 86);
            document.Pages[PageNo + 2].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35, 86);
            if (!IsDomestic)
            {
                document.Pages[PageNo + 3].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35, 86);
            }

            if(!IsDomestic)
            {
                // PASS and N/A are stamped at the same spot on each of the four commercial
                // inspection pages, 4 through 7 inclusive.
                for(int i = PageNo; i <= (PageNo + 3); i++)
                {
                    document.Pages[i].Graphics.DrawString("PASS", helvetica, brush, 110, 137);
                    document.Pages[i].Graphics.DrawString("N/A", helvetica, brush, 193, 137);
                }
            }
            if(!IsDomestic)
            {
                PageNo = 7;
                document.Pages[PageNo].Graphics.DrawString("Inspected By", titleHelvetica, customBrush, 35, 707);
            }

            // The guidance pages are appended after every fixed-index write, so Count minus one
            // points at the last guidance page rather than at a schedule page.
            MemoryStream eicGuidance = new(Convert.FromBase64String(PDFTemplates.EICGuidance));
            document.AppendFile(eicGuidance);
            PageNo = document.Pages.Count() - 1;
            document.Pages[PageNo].Graphics.DrawString("Guidance for Recipient", titleHelvetica, customBrush, 35, 88);

            // Headers and the QR code are applied only after all templates are appended, so they
            // see the final set of pages.
            PageHeaders("Electrical Installation Certificate", "[BS 7671:2018 as amended]", "Certificate Reference: " + certificate.job_no, certificate, customBrush, false);
            DrawQRCode();
            // Each page's graphics are compressed and closed only once all drawing on the document
            // is done.
            for (int i = 0; i < document.Pages.Count(); i++)
            {
                document.Pages[i].Graphics.CompressAndClose();
            }
            MemoryStream memoryStream = new MemoryStream();
            document.Save(memoryStream, true);
            return memoryStream;

            #endregion
        }
        #endregion
    }
}
