/*
 * Builds a blank minor works certificate as a PDF. It loads the main template, writes the part
 * titles and the installation and client addresses onto the first page, then writes the titles on
 * the second page. It then appends the guidance template, adds headers and footers, and saves the
 * finished document to a new memory stream. Shared builder state (document, PageNo, totalPages,
 * slo, sao) is changed as it goes: slo's position is set before each DrawString call, and PageNo
 * follows the page being written.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf;
using BelsaBex.Models;

namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        public async Task<MemoryStream> CreateBlankMinorWorks(certificate certificate) {
            PageNo = 0;

            var customBrush = GetCustomBrush();

            sao.Brush = brush;
            sao.Font = helvetica;

            var mainStream = await TemplateManager.GetFile("MW_Main.pdf");
            document = new PdfFixedDocument(mainStream);
            mainStream.Dispose();
            // totalPages is taken before the guidance file is appended, so it counts only the main
            // template's pages.
            totalPages = document.Pages.Count;

            //PART1
            document.Pages[0].Graphics.DrawString("PART 1 - DESCRIPTION OF MINOR WORKS", titleHelvetica, customBrush, 35, 88);

            // Address lines use a left-aligned box 245 wide and 10 high; each next line moves Y
            // down by 10 (136, 146, 156, 166).
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;
            slo.X = 39;
            slo.Y = 136;
            slo.Width = 245;
            slo.Height = 10;
            slo.ForceLongWordsWrap = true;

            // When the client is the installation, only "As Client" is written and the other
            // installation rows stay empty.
            if (certificate.ClientIsInstallationBool) {
                DrawString("As Client");
            }
            else if (certificate.installation != null) {
                string str = certificate.installation.address1;
                DrawString(str);

                slo.Y = 146;

                string address2 = "";
                string town = "";
                string countyPostcode = "";

                if (!string.IsNullOrEmpty(certificate.installation.address2)) {
                    address2 = certificate.installation.address2;
                }
                // Joins address3 onto address2 with a comma; if address2 was empty, the leading ",
                // " is trimmed, so "" and "Mill Lane" give "Mill Lane".
                if (!string.IsNullOrEmpty(certificate.installation.address3)) {
                    address2 = address2 + ", " + certificate.installation.address3;
                    if (address2.StartsWith(", ")) {
                        address2 = address2.Substring(2);
                    }
                }

                // An empty county gives ", PC", which is trimmed to "PC"; if both are empty, ", "
                // trims to "", which then becomes a single space.
                countyPostcode = certificate.installation.county + ", " + certificate.installation.postcode;
                if (countyPostcode.StartsWith(",")) {
                    countyPostcode = countyPostcode.Substring(2);
                }

                town = certificate.installation.town;

                if (string.IsNullOrEmpty(countyPostcode)) {
                    countyPostcode = " ";
                }

                // Empty lines are closed up by shifting later lines upward, e.g. empty address2
                // with town "Leeds" and "County, PC" prints "Leeds", "County, PC", " ".
                if (string.IsNullOrEmpty(town)) {
                    town = countyPostcode;
                    countyPostcode = " ";
                }

                if (string.IsNullOrEmpty(address2)) {
                    address2 = town;
                    town = countyPostcode;
                    countyPostcode = " ";
                }

                DrawString(address2);
                slo.Y = 156;
                DrawString(town);
                slo.Y = 166;
                DrawString(countyPostcode);

            }

            // Client details go in the right-hand column at X 312, on the same rows as the
            // installation address.
            if(certificate.client != null) {
                slo.X = 312;
                slo.Y = 136;
                slo.Width = 245;

                DrawString(certificate.client.name);
                slo.Y = 146;
                DrawString(certificate.client.address1);
                slo.Y = 156;

                string address2 = "";
                string town = "";

                if (!string.IsNullOrEmpty(certificate.client.address2)) {
                    address2 = certificate.client.address2;
                }
                if (!string.IsNullOrEmpty(certificate.client.address3)) {
                    address2 = address2 + ", " + certificate.client.address3;
                    if (address2.StartsWith(", ")) {
                        address2 = address2.Substring(2);
                    }
                }

                // Town, county (only when present) and postcode share one line, e.g. "Town,
                // County, PC" or "Town, PC".
                town = certificate.client.town;

                if (!string.IsNullOrEmpty(certificate.client.county)) {
                    town = town + ", " + certificate.client.county;
                }
                town = town + ", " + certificate.client.postcode;

                if (string.IsNullOrEmpty(town)) {
                    town = " ";
                }

                // With no second address line, the town line moves up one row and the last row is
                // left blank.
                if (string.IsNullOrEmpty(address2)) {
                    address2 = town;
                    town = " ";
                }

                DrawString(address2);
                slo.Y = 166;
                DrawString(town);
            }

            document.Pages[0].Graphics.DrawString("PART 2 - INSTALLATION DETAILS", titleHelvetica, customBrush, 35, 453);


            //PART 3, PART 4 & GUIDANCE
            PageNo = 1;
            
            document.Pages[1].Graphics.DrawString("PART 3 - ESSENTIAL TESTS", titleHelvetica, customBrush, 35, 88);
            document.Pages[1].Graphics.DrawString("PART 4 - DECLARATION", titleHelvetica, customBrush, 35, 381.5);

            var GuidanceStream = await TemplateManager.GetFile("MW_Guidance.pdf");
            document.AppendFile(GuidanceStream);
            GuidanceStream.Dispose();

            // After appending, the last page belongs to the guidance template, so its title is
            // drawn there.
            PageNo = document.Pages.Count() - 1;
            document.Pages[PageNo].Graphics.DrawString("Guidance for Recipient", titleHelvetica, customBrush, 35, 88);

            // Headers and Footers
            PageHeaders("MINOR ELECTRICAL INSTALLATION WORKS CERTIFICATE","",certificate.job_no, certificate, customBrush,true,true,true, null);

            // Every page, appended ones included, has its graphics compressed and closed before
            // saving.
            for (var i = 0; i < document.Pages.Count(); i++) {
                document.Pages[i].Graphics.CompressAndClose();
            }

            // The caller receives and owns this stream.
            var stream = new MemoryStream();
            document.Save(stream, true);

            return stream;
        }
    }
}
