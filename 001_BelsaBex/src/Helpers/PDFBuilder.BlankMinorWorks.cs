/*
 * Builds a blank Minor Works certificate PDF in memory from Base64 templates held in PDFTemplates.
 * The main template is loaded into the shared document field, and section titles are stamped on
 * it. The installation and client addresses are then written by moving the shared slo layout
 * before each DrawString call. A guidance template is appended, page headers and a QR code are
 * added, each page's graphics are compressed, and the result is saved to a new stream.
 */
using BelsaBex.Models;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers;

public partial class PDFBuilder
{
    public MemoryStream CreateBlankMinorWorks(string path, certificate certificate)
    {
        PdfBrush brush = GetCustomBrush();
        sao.Brush = this.brush;
        sao.Font = helvetica;

        byte[] bytes = Convert.FromBase64String(PDFTemplates.MinorWorksMain);
        MemoryStream file = new MemoryStream(bytes);
        // Replaces any document held in the shared field, so every later page index refers to this
        // template.
        document = new PdfFixedDocument(file);
        totalPages = document.Pages.Count;

        document.Pages[0].Graphics.DrawString("Part 1 - Description of Minor Works", titleHelvetica, brush, 35, 88);

        // Installation address lines start at X 39 and drop 10 points per line from Y 136, in a
        // 245-wide box that wraps long words.
        slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
        slo.VerticalAlign = PdfStringVerticalAlign.Top;
        slo.X = 39.0;
        slo.Y = 136.0;
        slo.Width = 245;
        slo.Height = 10;
        slo.ForceLongWordsWrap = true;

        // When the flag is set, only "As Client" is drawn here. If the flag is not set and
        // installation is null, this column stays empty.
        if (certificate.ClientIsInstallationBool == true)
        {
            DrawString("As Client");
        }
        else if (certificate.installation != null)
        {
            string borneString = certificate.installation.address1;
            DrawString(borneString);
            slo.Y = 146.0;

            string address2 = "";
            string address3 = "";
            string town = "";

            if (!string.IsNullOrEmpty(certificate.installation.address2))
            {
                address2 = certificate.installation.address2;
            }
            if (!string.IsNullOrEmpty(certificate.installation.address3))
            {
                // If address2 was empty, joining gives ", X", so the leading separator is removed.
                address2 = address2 + ", " + certificate.installation.address3;
                if (address2.StartsWith(", "))
                {
                    address2 = address2.Substring(2);
                }
            }

            town = certificate.installation.county + ", " + certificate.installation.postcode;
            // An empty county gives ", LS1", which is trimmed to "LS1". If county and postcode are
            // both empty, the result is "", which becomes " " below.
            if (town.StartsWith(","))
            {
                town = town.Substring(2);
            }

            address3 = certificate.installation.town;

            if (string.IsNullOrEmpty(town))
            {
                town = " ";
            }

            // Empty lines are shifted upward. For example, with no address2, town "Leeds" and
            // postcode "LS1", the three lines become "Leeds", "LS1", " ".
            if (string.IsNullOrEmpty(address3))
            {
                address3 = town;
                town = " ";
            }

            if (string.IsNullOrEmpty(address2))
            {
                address2 = address3;
                address3 = town;
                town = " ";
            }

            DrawString(address2);
            slo.Y = 156.0;
            DrawString(address3);
            slo.Y = 166.0;
            DrawString(town);
        }

        if (certificate.client != null)
        {
            // Client details use a second column at X 312, starting at the same Y 136.
            slo.X = 312;
            slo.Y = 136;
            slo.Width = 245;
            DrawString(certificate.client.name);
            slo.Y = 146;
            DrawString(certificate.client.address1);
            slo.Y = 156;
            string town = "";
            string address2 = "";
            if (!string.IsNullOrEmpty(certificate.client.address2))
            {
                address2 = certificate.client.address2;
            }
            if (!string.IsNullOrEmpty(certificate.client.address3))
            {
                address2 = address2 + ", " + certificate.client.address3;
                if (address2.StartsWith(", "))
                {
                    address2 = address2.Substring(2);
                }
            }

            town = certificate.client.town;
            if (!string.IsNullOrEmpty(certificate.client.county))
            {
                town = town + ", " + certificate.client.county;
            }
            town = town + ", " + certificate.client.postcode;

            if (string.IsNullOrEmpty(town))
            {
                town = " ";
            }

            // With no address2, the town line moves up into its slot and a blank is drawn below
            // it.
            if (string.IsNullOrEmpty(address2))
            {
                address2 = town;
                town = " ";
            }

            DrawString(address2);
            slo.Y = 166;
            DrawString(town);
        }

        document.Pages[0].Graphics.DrawString("Part 2 - Installation Details", titleHelvetica, brush, 35, 428);
        PageNo = 1;
        document.Pages[1].Graphics.DrawString("Part 3 - Essential Tests", titleHelvetica, brush, 35, 88);
        document.Pages[1].Graphics.DrawString("Part 4 - Declaration", titleHelvetica, brush, 35, 381.5);

        byte[] byteArray = Convert.FromBase64String(PDFTemplates.MinorWorksGuidance);
        MemoryStream file2 = new MemoryStream(byteArray);
        document.AppendFile(file2);
        // Points PageNo at the final page, which is the last page of the appended guidance
        // template.
        PageNo = document.Pages.Count() - 1;
        document.Pages[PageNo].Graphics.DrawString("Guidance for Recipient", titleHelvetica, brush, 35, 88);

        PageHeaders("Minor Electrical Installation Works Certificate", "To be used only for minor electrical work which does not include provision of a new circuit", "Certificate Reference: " + certificate.job_no, certificate, brush, false);
        DrawQRCode();

        // Compression runs only after all drawing, including headers and the QR code, is finished.
        for (int i = 0; i < document.Pages.Count(); i++)
        {
            document.Pages[i].Graphics.CompressAndClose();
        }

        MemoryStream stream = new MemoryStream();
        document.Save(stream, true);

        return stream;
    }

}
