/*
 * Builds an Electrical Installation Certificate as a PDF in memory and returns it as a
 * MemoryStream. It opens a base64 main template and appends domestic or commercial schedule pages,
 * picking the coloured variant from PDF_COLOR. It then draws the boards and additional supply
 * pages, and fills the fixed sections page by page from 0 to the schedule pages. Most text goes
 * through DrawString, which takes only the text, so each block first sets the shared slo position,
 * size and alignment and the PageNo it relies on. Any block that changes alignment or height must
 * put it back for the blocks after it. A guidance template is appended last; headers, watermark,
 * QR code and stored continuation text follow, and every page is compressed before the save.
 */
using SQLite;
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using BelsaBex.Models;
using System.Xml.Linq;
using AutoMapper;
using System.Runtime;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;


namespace BelsaBex.Helpers

{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Builds the whole certificate in one pass. isDomestic picks the template pair and the
        /// schedule layout: three schedule pages at indexes 4 to 6 for domestic, four at 4 to 7
        /// otherwise. customBrush colours the section titles, while body text uses the shared
        /// brush.
        /// </summary>
        public MemoryStream CreateEIC(string path, certificate certificate, PdfBrush customBrush, bool isDomestic)
        {
            // The main template is decoded into the template variable, which is later reused for
            // each signature image and for the guidance file.
            MemoryStream template = new MemoryStream(Convert.FromBase64String(PDFTemplates.EICMain));

            // Replaces the builder's document field, so every later Pages index refers to this new
            // document.
            document = new PdfFixedDocument(template);

            if (isDomestic)
            {
                string file = PDFTemplates.EICDomestic;

                // PDF_COLOR is matched exactly and case-sensitively against BLUE, PURPLE and RED
                // to pick a coloured schedule file. Any other value, lower-case names included,
                // keeps the plain EICDomestic file.
                switch(PDF_COLOR)
                {

                    case "BLUE":
                        file = PDFTemplates.EICDomesticScheduleBlue;
                        break;

                    case "PURPLE":
                        file = PDFTemplates.EICDomesticSchedulePurple;
                        break;

                    case "RED":
                        file = PDFTemplates.EICDomesticScheduleRed;
                        break;

                    default:
                        break;

                }

                // The schedule file is appended after the main template pages. The fixed indexes
                // used below (4 onward for schedules) depend on this order.
                MemoryStream eicPages = new MemoryStream(Convert.FromBase64String(file));
                document.AppendFile(eicPages);

            }
            else
            {
                string file = PDFTemplates.EICCommercial;

                // Same colour choice for the commercial set; unmatched values keep EICCommercial.
                switch (PDF_COLOR)
                {
                    case "BLUE":
                        file = PDFTemplates.EICScheduleBlue;
                        break;

                    case "PURPLE":
                        file = PDFTemplates.EICSchedulePurple;
                        break;

                    case "RED":
                        file = PDFTemplates.EICScheduleRed;
                        break;

                    default:
                        break;

                }

                // Commercial schedule pages are appended the same way, after the main template
                // pages.
                MemoryStream eicPages = new MemoryStream(Convert.FromBase64String(file));
                document.AppendFile(eicPages);

                
            }
         

            // These are the base settings every block assumes: body brush and font, left and top
            // alignment. Blocks that switch to right or centre alignment later set left again
            // before ordinary text.
            sao.Brush = brush;
            sao.Font = helvetica;

            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;

            // PageNo becomes the index of the last schedule page, 6 for domestic and 7 for
            // commercial. These are the same pages that get the Schedule of Inspections title
            // below. Board drawing starts from this PageNo.
            if (isDomestic)
            {
                PageNo = 6;
            }
            else
            {
                PageNo = 7;

            }


            slo.Y = 293.0;

            // The page count is taken before board and supply drawing and taken again afterwards,
            // so totalPages reflects any pages those calls add.
            totalPages = document.Pages.Count();

            DrawBoardsPage(293.0, certificate, customBrush);

            // Each additional supply gets a 1-based index in list order. For example, three
            // supplies are passed with 1, 2 and 3.
            int sv = 1;
            foreach (supply add_supply in certificate.additional_supplies)
            {
                DrawAdditionalSupplyPage(add_supply, sv);
                sv++;
            }

            totalPages = document.Pages.Count();

            // From here the fixed front sections are drawn on page 0, after the board pages,
            // because those calls use PageNo and slo themselves.
            PageNo = 0;

            document.Pages[PageNo].Graphics.DrawString("Details of the Client", titleHelvetica, customBrush, 35.0, 86.0);

            document.Pages[PageNo].Graphics.DrawString("Installation Address", titleHelvetica, customBrush, 315.0, 86.0);

            // The installation address column is a 245-wide, 10-high box at X 315. Rows fall at Y
            // 138, 148, 158 and 168.
            slo.X = 315.0;
            slo.Y = 138.0;
            slo.Width = 245.0;
            slo.Height = 10.0;

            // When the client is the installation, only the text As Client is drawn and the
            // address rows stay empty.
            if (certificate.ClientIsInstallationBool)
            {
                DrawString("As Client");
            }
            else
            {
                // A missing installation record prints N/A on the first row instead of an address.
                if (certificate.installation != null)
                {
                    string address = certificate.installation.address1;
                    DrawString(address);

                    slo.Y = 148.0;

                    string add = "";
                    string town = "";
                    string county = "";

                    // address2 and address3 are joined with a comma, and a leading comma is
                    // trimmed when address2 is empty. For example, an empty address2 with address3
                    // Mill Lane gives ", Mill Lane" and then "Mill Lane".
                    if (!string.IsNullOrEmpty(certificate.installation.address2))
                    {
                        add = certificate.installation.address2;
                    }

                    if (!string.IsNullOrEmpty(certificate.installation.address3))
                    {
                        add = add + ", " + certificate.installation.address3;

                        if (add.StartsWith(", "))
                        {
                            add = add.Substring(2);
                        }

                    }

                    county = certificate.installation.county;
                    town = certificate.installation.town;

                    // Empty county becomes a single space, which IsNullOrEmpty treats as present.
                    // The next two checks then shift lines up: an empty town takes the county, and
                    // an empty add line takes the town. For example, with no address2 or address3,
                    // town Leeds and no county, the rows read Leeds, a blank and a blank.
                    if (string.IsNullOrEmpty(county))
                    {
                        county = " ";
                    }

                    if (string.IsNullOrEmpty(town))
                    {
                        town = county;
                        county = " ";
                    }

                    if (string.IsNullOrEmpty(add))
                    {
                        add = town;
                        town = county;
                        county = " ";

                    }

                    DrawString(add);

                    slo.Y = 158;

                    DrawString(town);

                    slo.Y = 168;

                    DrawString(county);

                    // The postcode shares the county row at Y 168, right-aligned in the same box.
                    // Alignment is set back to left because slo is shared with all later text.
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Right;

                    DrawString(certificate.installation.postcode);

                    slo.HorizontalAlign = PdfStringHorizontalAlign.Left;


                }
                else
                {
                    DrawString("N/A");
                }

            }



            // The client column sits at X 38. Name and address1 go on Y 138 and 148, the joined
            // address line on 158, and county with postcode on 168.
            if (certificate.client != null)
            {
                slo.X = 38.0;
                slo.Y = 138.0;
                slo.Width = 245.0;

                DrawString(certificate.client.name);
                slo.Y = 148.0;
                DrawString(certificate.client.address1);
                slo.Y = 158.0;

                string add = "";

                string town = "";

                string county = "";

                // Joins address2 and address3 in the same way as the installation address,
                // trimming the leading comma when address2 is empty.
                if (!string.IsNullOrEmpty(certificate.client.address2))
                {
                    add = certificate.client.address2;
                }

                if (!string.IsNullOrEmpty(certificate.client.address3))
                {
                    add = add + ", " + certificate.client.address3;

                    if (add.StartsWith(", "))
                    {
                        add = add.Substring(2);
                    }

                }

                county = certificate.client.county;

                // The town joins the add line, as the last line is rebuilt below.
                if (!string.IsNullOrEmpty(certificate.client.town))
                {
                    add = add + ", " + certificate.client.town;
                    if (add.StartsWith(", ")) { add = add.Substring(2); }
                }
                // Town is already merged into the add line, so it is set to a single space.
                town = " ";

                if (string.IsNullOrEmpty(county))
                {
                    county = " ";
                }

                if (string.IsNullOrEmpty(town))
                {
                    town = county;
                    county = " ";
                }

                // With address2, address3 and town all empty, the add line takes the single space
                // held in town.
                if (string.IsNullOrEmpty(add))
                {
                    add = town;
                    town = county;
                    county = " ";

                }

                DrawString(add);


                slo.Y = 168;


                // The last client line joins the county and the postcode, for example "Kent, AB1
                // 2CD". With no county it shows only the postcode. Whatever the shifting above
                // left in town is replaced here.
                if (!string.IsNullOrEmpty(certificate.client.county))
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

            // Section on the premises and the extent of the work, still on page 0.
            document.Pages[PageNo].Graphics.DrawString("Description and Extent of the Installation", titleHelvetica, customBrush, 35.0, 211.0);

            slo.X = 92.0;
            slo.Y = 255.5;
            slo.Width = 465.0;
            DrawString(certificate.certificate_details.premises_description);

            // The extent box is 520 wide and 40 high. DrawStringWithPossibleContinuation receives
            // the section title and this height along with the text.
            slo.X = 38.0;
            slo.Y = 290.0;
            slo.Width = 520.0;
            slo.Height = 40.0;

            DrawStringWithPossibleContinuation(certificate.certificate_details.installation_extent, "Extent of the Installation Covered By the Certificate", slo.Height);

            slo.X = 102.0;
            slo.Y = 350.0;

            DrawString(certificate.certificate_details.eic_type);

            // The LABC number sits in a narrow 60-wide box at X 500. Height goes back to 10 after
            // the 40-high extent box.
            slo.X = 500.0;
            slo.Width = 60.0;
            slo.Height = 10.0;

            DrawString(certificate.certificate_details.labc_no);


            document.Pages[PageNo].Graphics.DrawString("For Design", titleHelvetica, customBrush, 35.0, 392.0);

      

            // Amendment year and month share the row at Y 455, with the month at X 300.
            slo.X = 219.0;
            slo.Y = 455.0;

            DrawString(certificate.amended_to_year);

            slo.X = 300.0;

            DrawString(certificate.amended_to_month);

            slo.X = 38.0;
            slo.Y = 484.0;
            slo.Width = 520.0;
            slo.Height = 40.0;

            // The departures and exceptions boxes are each 40 high, at Y 484 and 548, and both can
            // spill into continuation text.
            DrawStringWithPossibleContinuation(certificate.design_departures, "Design Details of Departures", slo.Height);

            slo.Y = 548.0;
            slo.Height = 40.0;

            DrawStringWithPossibleContinuation(certificate.design_exceptions, "Design Details of Permitted Exceptions", slo.Height);

            // Only the exact value Yes draws a 15 by 15 tick at X 135, Y 595. Any other value,
            // including No or an empty value, is printed as text at Y 600.
            if(certificate.certificate_details.risk_assessment == "Yes")
            {
                slo.X = 135.0;

                slo.Y = 595.0;

                slo.Width = 215;
                slo.Height = 15.0;


                DrawTick(slo.X, slo.Y, 15, 15, true, false);


            }
            else
            {
                slo.X = 135.0;

                slo.Y = 600.0;

                slo.Width = 215;
                slo.Height = 10.0;

                DrawString(certificate.certificate_details.risk_assessment);
            }

            // Height goes back to 10, because the Yes branch left it at 15.
            slo.Height = 10.0;

            // A signature is drawn only when signature_url is non-empty, but the image comes from
            // signature_bytes. PNG is tried first; on any exception the bytes are decoded as JPEG.
            // A JPEG failure is not caught and ends CreateEIC. The image fills a 238 by 37 box at
            // X 38, Y 655.
            if (certificate.eng_design1 != null)
            {
                if(!string.IsNullOrEmpty(certificate.eng_design1.signature_url))
                {
                    template = new MemoryStream(certificate.eng_design1.signature_bytes);

                    try
                    {
                        PdfPngImage signatureImage = new PdfPngImage(template);
                        document.Pages[PageNo].Graphics.DrawImage(signatureImage, 38.0, 655.0, 238.0, 37.0);

                    }
                    catch
                    {
                        // The stream is rewound because the failed PNG read may have moved its
                        // position. Without the rewind, the JPEG decoder would start partway
                        // through the bytes.
                        template.Position = 0;
                        PdfJpegImage signatureImage = new PdfJpegImage(template);
                        document.Pages[PageNo].Graphics.DrawImage(signatureImage, 38.0, 655.0, 238.0, 37.0);

                    }

                }
                else
                {
                    slo.X = 38.0f;
                    slo.Y = 657.0;

                    DrawString("N/A");
                }

            }
            else
            {
                slo.X = 38.0f;
                slo.Y = 657.0;

                DrawString("N/A");
            }


            // The second designer uses the same PNG-then-JPEG pattern, 64 lower at Y 719, and
            // prints N/A when there is no image.
            if (certificate.eng_design2 != null)
            {
                if (!string.IsNullOrEmpty(certificate.eng_design2.signature_url))
                {
                    template = new MemoryStream(certificate.eng_design2.signature_bytes);

                    try
                    {
                        PdfPngImage signatureImage = new PdfPngImage(template);
                        document.Pages[PageNo].Graphics.DrawImage(signatureImage, 38.0, 719.0, 238.0, 37.0);

                    }
                    catch
                    {
                        template.Position = 0;
                        PdfJpegImage signatureImage = new PdfJpegImage(template);
                        document.Pages[PageNo].Graphics.DrawImage(signatureImage, 38.0, 719.0, 238.0, 37.0);

                    }

                }
                else
                {
                    slo.X = 38.0f;
                    slo.Y = 720.0;

                    DrawString("N/A");
                }

            }
            else
            {
                slo.X = 38.0f;
                slo.Y = 720.0;

                DrawString("N/A");
            }




            // The first designer's name goes at X 339, Y 659.5 and the date at Y 683 in a 55-wide
            // box. With a dd/MM/yyyy custom format, the slash is replaced by the current culture's
            // date separator.
            if (certificate.eng_design1 != null && !string.IsNullOrEmpty(certificate.eng_design1.name))
            {
                slo.X = 339.0f;
                slo.Y = 659.5f;
                slo.Width = 155.0f;

                DrawString(certificate.eng_design1.name);

                slo.Y = 683.0f;
                slo.Width = 55.0f;

                DrawString(certificate.design1_date.ToString("dd/MM/yyyy"));


            }
            else
            {
                slo.X = 339.0f;
                slo.Y = 659.5f;
                slo.Width = 155.0f;

                DrawString("");

                slo.Y = 683.0f;

                DrawString("");
            }

            // This block never sets X. It relies on X 339, which both branches above leave in
            // place.
            if (certificate.eng_design2 != null && !string.IsNullOrEmpty(certificate.eng_design2.name))
            {

                slo.Y = 723.0f;
                slo.Width = 155.0f;

                DrawString(certificate.eng_design2.name);

                slo.Y = 746.0f;
                slo.Width = 55.0f;

                DrawString(certificate.design2_date.ToString("dd/MM/yyyy"));
            }
            else
            {
                slo.Y = 723.0f;

                DrawString("");

                slo.Y = 746.0f;

                DrawString("");
            }

            // Page 1 holds construction, inspection and next inspection details.
            PageNo = 1;

            document.Pages[PageNo].Graphics.DrawString("For Construction", titleHelvetica, customBrush, 35.0, 86.0);



            // Year and month sit at X 264 and 345. These columns differ from the same fields on
            // page 0 because of the page layout.
            slo.X = 264.0;
            slo.Y = 147.0;

            DrawString(certificate.amended_to_year);

            slo.X = 345.0;

            DrawString(certificate.amended_to_month);

            slo.X = 38.0;

            slo.Y = 178.0;
            slo.Width = 520.0;
            slo.Height = 40.0;

            DrawStringWithPossibleContinuation(certificate.construction_departures, "Construction Details of Departures Continuation", slo.Height);


            // The constructor's name and date are placed at X 337. Without a constructor, empty
            // strings are drawn at the same two rows.
            if (certificate.eng_construction != null)
            {
                slo.X = 337.0;
                slo.Y = 267.0;
                slo.Width = 155.0;
                slo.Height = 10.0;

                DrawString(certificate.eng_construction.name);

                slo.Y = 290.0;
                slo.Width = 58.0;

                DrawString(certificate.construction_date.ToString("dd/MM/yyyy"));

            }
            else
            {
                slo.X = 337.0;
                slo.Y = 267.0;
                DrawString("");

                slo.Y = 290.0;

                DrawString("");
            }


            // The construction signature uses the same PNG-then-JPEG fallback, in a 238 by 37 box
            // at X 38, Y 263.
            if (certificate.eng_construction != null)
            {
                if (!string.IsNullOrEmpty(certificate.eng_construction.signature_url))
                {
                    template = new MemoryStream(certificate.eng_construction.signature_bytes);

                    try
                    {
                        PdfPngImage signatureImage = new PdfPngImage(template);
                        document.Pages[PageNo].Graphics.DrawImage(signatureImage, 38.0, 263.0, 238.0, 37.0);

                    }
                    catch
                    {
                        // The stream is rewound so the JPEG decoder reads from the first byte
                        // after the PNG attempt fails.
                        template.Position = 0;
                        PdfJpegImage signatureImage = new PdfJpegImage(template);
                        document.Pages[PageNo].Graphics.DrawImage(signatureImage, 38.0, 263.0, 238.0, 37.0);

                    }

                }
                else
                {
                    slo.X = 38.0f;
                    slo.Y = 263.0;

                    DrawString("");
                }

            }
            else
            {
                slo.X = 38.0;
                slo.Y = 263.0;

                DrawString("");
            }

            document.Pages[PageNo].Graphics.DrawString("For Inspection And Testing", titleHelvetica, customBrush, 35.0, 337.0);

            // Inspection year and month sit at X 307 and 382 on Y 393.
            slo.X = 307.0;

            slo.Y = 393.0;

            DrawString(certificate.amended_to_year);

            slo.X = 382.0;

            DrawString(certificate.amended_to_month);

            slo.X = 38.0;

            slo.Y = 435.0;
            slo.Width = 520.0;
            slo.Height = 40.0;

            DrawStringWithPossibleContinuation(certificate.inspection_departures, "Inspection Details Of Departures Continuation", slo.Height);


            // The inspector's name and date go at X 338, Y 529 and Y 552. Height is set to 10 here
            // because the departures box left it at 40.
            if (certificate.eng_inspection1 != null)
            {
                slo.X = 338.0;
                slo.Y = 529.0;
                slo.Width = 155.0;
                slo.Height = 10.0;

                DrawString(certificate.eng_inspection1.name);

                slo.Y = 552.0;
                slo.Width = 58.0;

                DrawString(certificate.inspection1_date.ToString("dd/MM/yyyy"));

            }
            else
            {
                slo.X = 337.0;
                slo.Y = 529.0;
                slo.Height = 10.0;

                DrawString("");

                slo.Y = 552.0;

                DrawString("");


            }


            // The inspection signature uses the same fallback, drawn at X 38, Y 525.
            if (certificate.eng_inspection1 != null)
            {
                if (!string.IsNullOrEmpty(certificate.eng_inspection1.signature_url))
                {

                    template = new MemoryStream(certificate.eng_inspection1.signature_bytes);

                    try
                    {
                        PdfPngImage signatureImage = new PdfPngImage(template);
                        document.Pages[PageNo].Graphics.DrawImage(signatureImage, 38.0, 525.0, 238.0, 37.0);

                    }
                    catch
                    {
                        // The stream is rewound so the JPEG decoder reads from the first byte
                        // after the PNG attempt fails.
                        template.Position = 0;
                        PdfJpegImage signatureImage = new PdfJpegImage(template);
                        document.Pages[PageNo].Graphics.DrawImage(signatureImage, 38.0, 525.0, 238.0, 37.0);

                    }



                }
                else
                {
                    slo.X = 38.0f;
                    slo.Y = 525.0;

                    DrawString("");
                }

            }
            else
            {
                slo.X = 38.0f;
                slo.Y = 525.0;

                DrawString("");
            }


            document.Pages[PageNo].Graphics.DrawString("Next Inspection", titleHelvetica, customBrush, 35.0, 600.0);

            // Next inspection text uses a 518-wide box at X 37. Height is still 10 from the
            // inspector block.
            slo.X = 37.0;
            slo.Y = 655.0;
            slo.Width = 518.0;



            DrawString(certificate.certificate_details.next_inspection);


            // Page 2 starts with the signatories block, drawn by ParticularsLayout from X 25, Y
            // 125.
            PageNo = 2;


            document.Pages[PageNo].Graphics.DrawString("Particulars of the Signatories to the Electrical Installation Certificate", titleHelvetica, customBrush, 35.0, 87.0);

            slo.X = 25;
            slo.Y = 125;

            ParticularsLayout(slo.X, slo.Y, certificate);



            document.Pages[PageNo].Graphics.DrawString("Supply Characteristics and Earthing Arrangements", titleHelvetica, customBrush, 35.0, 377.0);


            // The supply fields form a grid. The columns are X 198, 331 and 467, and the rows are
            // Y 429, 451 and 473, with each field setting only the coordinates that change.
            slo.X = 37.0;
            slo.Y = 437.0f;
            slo.Width = 57.0;

            DrawString(certificate.main_supply.system_type);

            slo.X = 198.0;
            slo.Y = 429.0f;
            slo.Width = 35.0;

            DrawString(certificate.main_supply.nom_voltage_u);

            slo.X = 331.0f;
            slo.Width = 35.0f;

            DrawString(certificate.main_supply.nom_voltage_uo);

            slo.X = 467.0;
            slo.Width = 94.0;

            DrawString(certificate.main_supply.protective_device);

            slo.X = 198.0;
            slo.Y = 451.0f;
            slo.Width = 35.0;

            DrawString(certificate.main_supply.nom_frequency);

            slo.X = 331.0f;

            DrawString(certificate.main_supply.prospective_fault);

            slo.X = 467.0;
            slo.Width = 94.0;

            DrawString(certificate.main_supply.protective_type);

            slo.X = 198.0;
            slo.Y = 473.0f;
            slo.Width = 35.0;

            DrawString(certificate.main_supply.earth_fault);

            slo.X = 331.0f;

            DrawString(certificate.main_supply.number_of_sources);

            slo.X = 466.0;
            slo.Width = 86.0;

            DrawString(certificate.main_supply.protective_rating);

            slo.X = 36.0;

            // A system value shorter than 15 characters is drawn at Y 502. A longer one starts 2
            // higher at Y 500 in a 20-high box, giving it room for a second line.
            if(certificate.main_supply.other_conductor.Length < 15)
            {
                slo.Y = 502;

            }
            else
            {
                slo.Y = 500;

            }

            slo.Width = 60.0;
            slo.Height = 20;

            DrawString(certificate.main_supply.other_conductor);

            slo.X = 198.0;
            slo.Y = 507.0;


            // Polarity has four outcomes, matched exactly. Yes draws a tick at X 199, Y 504 and No
            // draws a cross there. LIM is drawn as text through slo at X 198, Y 507, and any other
            // value draws an empty string.
            if (certificate.main_supply.polarity == "Yes")
            {
                DrawTick(199, 504, 15, 15, true, false);

            }
            else if (certificate.main_supply.polarity == "No")
            {
                DrawCross(199, 504, 15, 15, true, false);
            }
            else if (certificate.main_supply.polarity == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            // Phase rotation follows the same four-way rule in the X 329 column, still on Y 507.
            slo.X = 329.0;

            if (certificate.main_supply.phase_rotation == "Yes")
            {
                DrawTick(329, 504, 15, 15, true, false);

            }
            else if (certificate.main_supply.phase_rotation == "No")
            {
                DrawCross(329, 504, 15, 15, true, false);
            }
            else if (certificate.main_supply.phase_rotation == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }



            // The short-circuit value sits higher, at Y 495 and X 466.
            slo.X = 466.0f;
            slo.Y = 495.0;
            slo.Width = 80;

            DrawString(certificate.main_supply.short_circuit);

            document.Pages[PageNo].Graphics.DrawString("Particulars of Installation Referred to in the Certificate", titleHelvetica, customBrush, 35.0, 543.0);



            // Maximum demand and its unit share the row at Y 587, at X 236 and 298. Protective
            // measures follow at X 442 in a 115-wide box.
            slo.X = 236.0;
            slo.Y = 587.0;
            slo.Width = 54.0;



            DrawString(certificate.main_supply.maximum_demand);

            slo.X = 298.0;


            DrawString(certificate.main_supply.maximum_demand_unit);

            slo.X = 442.0;
            slo.Width = 115.0f;



            DrawString(certificate.main_supply.protective_measures);

            // A 20-high box is used for the earthing arrangement marks.
            slo.Height = 20.0f;


            // Installation earth electrode ticks the lower box at X 36, Y 660. Both the straight
            // and curly apostrophe spellings of Distributor's Facility tick the upper box at Y
            // 615. Any other value leaves both boxes unticked.
            if (certificate.main_supply.distributors_facility == "Installation earth electrode")
            {

                slo.X = 36.0f;

                slo.Y = 617.0f;
                slo.Width = 70.0f;

                DrawString("");

                slo.X = 36.0f;

                slo.Y = 660.0f;
                slo.Width = 70.0f;

                DrawTick(slo.X, slo.Y, 15, 15, true, false);


            }
            else
            {

                if (certificate.main_supply.distributors_facility == "Distributor's Facility" || certificate.main_supply.distributors_facility == "Distributor’s Facility")
                {

                    slo.X = 36.0f;

                    slo.Y = 615.0f;
                    slo.Width = 70.0f;

                    DrawTick(slo.X, slo.Y, 15, 15, true, false);

                    slo.X = 36.0f;

                    slo.Y = 664.0f;
                    slo.Width = 70.0f;

                    DrawString("");

                }

                else
                {
                    slo.X = 36.0f;

                    slo.Y = 617.0f;
                    slo.Width = 70.0f;

                    DrawString("");

                    slo.X = 36.0f;

                    slo.Y = 664.0f;
                    slo.Width = 70.0f;

                    DrawString("");
                }
            }




            // Electrode details go back to a 10-high box, starting with the type at X 226, Y 644.
            slo.X = 226.0;
            slo.Y = 644.0f;
            slo.Width = 130.0;
            slo.Height = 10.0;

            DrawString(certificate.main_supply.electrode_type);

            // The current height of 10 is saved. If the electrode location is 30 characters or
            // longer, it is drawn 4 higher in a 30-high box, and the height is then restored. Y is
            // not restored because the next field sets it.
            double tosmall = slo.Height;

            slo.X = 423.0;

            if (certificate.main_supply.electrode_location.Length >= 30)
            {
                slo.Y -= 4;
                slo.Height = 30.0;

            }

            DrawString(certificate.main_supply.electrode_location);

            slo.Height = tosmall;

            // Measurement method and resistance share the row at Y 668, at X 230 and 505.
            slo.X = 230.0f;
            slo.Y = 668.0f;
            slo.Width = 160.0f;

            DrawString(certificate.main_supply.electrode_measurement);

            slo.X = 505.0f;
            slo.Width = 37.0;

            DrawString(certificate.main_supply.electrode_resistance);





            // Page 3 covers earthing and bonding conductors, the main switch, comments and the
            // schedule counts.
            PageNo = 3;

            document.Pages[PageNo].Graphics.DrawString("Main Protective Earthing and Bonding Conductors", titleHelvetica, customBrush, 35.0, 86.0);


            // Earthing material and cross-section go at X 200 and 305 on Y 130, then the
            // verification mark goes at X 479.
            slo.X = 200.0;
            slo.Y = 130.0;
            slo.Width = 60.0;

            DrawString(certificate.main_supply.earthing_material);

            slo.X = 305.0;

            DrawString(certificate.main_supply.earthing_csa);

            slo.Height = 20.0;

            // For Yes or No, a tick or cross is drawn at X 479. LIM is drawn straight onto the
            // page in bold at X 478, Y 130, bypassing slo alignment and box size. Other values
            // draw an empty string through slo at the same point.
            if (certificate.main_supply.earthing_connection_verified == "Yes")
            {

                DrawTick(479, 126, 15, 15, true, false);
            }
            else if (certificate.main_supply.earthing_connection_verified == "No")
            {
                DrawCross(479, 125, 15, 15, true, false);

            }
            else if (certificate.main_supply.earthing_connection_verified == "LIM")
            {
                document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, 478, 130);

            }
            else
            {
                slo.X = 478;
                slo.Y = 130;

                DrawString("");
            }

            // Y, X, width and height are reset after the mark, because the fallback branch moved X
            // and every branch left the height at 20.
            slo.Y = 130.0f;
            slo.X = 503.0;
            slo.Width = 30.0;
            slo.Height = 10.0;

            DrawString(certificate.main_supply.earthing_resistance);

            // Bonding conductors repeat the earthing layout 22 lower, on Y 152.
            slo.X = 200;
            slo.Y = 152;
            slo.Width = 60;

            DrawString(certificate.main_supply.bonding_material);

            slo.X = 305;

            DrawString(certificate.main_supply.bonding_csa);

            slo.Height = 20.0;

            // Bonding verification follows the same four-way rule, with the LIM text at Y 153.
            if (certificate.main_supply.bonding_connection_verified == "Yes")
            {
                DrawTick(479, 148, 15, 15, true, false);
            }
            else if (certificate.main_supply.bonding_connection_verified == "No")
            {
                DrawCross(479, 148, 15, 15, true, false);

            }
            else if (certificate.main_supply.bonding_connection_verified == "LIM")
            {
                document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, 478, 153);

            }
            else
            {
                slo.X = 478;
                slo.Y = 153;

                DrawString("");
            }


            // Bonding services take two rows, water, gas and steel at about Y 206 to 211, then
            // lightning, oil and other at about 228 to 233. Each service gets its mark in a
            // 20-high box, then its resistance in a 10-high box just to the right.
            slo.X = 102.0;
            slo.Y = 209.0;
            slo.Height = 20.0;

            if(certificate.main_supply.water == "Yes")
            {
                DrawTick(102, 206, 15, 15, true, false);

            }
            else if (certificate.main_supply.water == "No")
            {
                DrawCross(102, 206, 15, 15, true, false);
            }
            else if (certificate.main_supply.water == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.X = 128.0;
            slo.Width = 33.0;
            slo.Height = 10.0;
            slo.Y = 211.0;

            DrawString(certificate.main_supply.water_resistance);

            slo.Height = 20.0;

            slo.X = 246.0;


            if (certificate.main_supply.gas == "Yes")
            {
                DrawTick(247, 206, 15, 15, true, false);

            }
            else if (certificate.main_supply.gas == "No")
            {
                DrawCross(247, 206, 15, 15, true, false);
            }
            else if (certificate.main_supply.gas == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.X = 272.0;
            slo.Height = 10.0;
            slo.Y = 211.0;

            DrawString(certificate.main_supply.gas_resistance);

            slo.Height = 20.0;

            slo.X = 397.0;


            if (certificate.main_supply.steel == "Yes")
            {
                DrawTick(398, 206, 15, 15, true, false);

            }
            else if (certificate.main_supply.steel == "No")
            {
                DrawCross(398, 206, 15, 15, true, false);
            }
            else if (certificate.main_supply.steel == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.X = 419.0;
            slo.Height = 10.0;
            slo.Y = 211.0;

            DrawString(certificate.main_supply.steel_resistance);

            slo.Height = 20.0;
            slo.X = 102.0;
            slo.Y = 232.0;

            if (certificate.main_supply.lightning == "Yes")
            {
                DrawTick(102, 228, 15, 15, true, false);

            }
            else if (certificate.main_supply.lightning == "No")
            {
                DrawCross(102, 228, 15, 15, true, false);
            }
            else if (certificate.main_supply.lightning == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.X = 128.0;
            slo.Height = 10.0;
            slo.Y = 233.0;

            DrawString(certificate.main_supply.lightning_resistance);

            slo.Height = 20.0;

            slo.X = 246.0;


            if (certificate.main_supply.oil == "Yes")
            {
                DrawTick(247, 228, 15, 15, true, false);

            }
            else if (certificate.main_supply.oil == "No")
            {
                DrawCross(247, 228, 15, 15, true, false);
            }
            else if (certificate.main_supply.oil == "LIM")
            {
                DrawString("LIM");
            }
            else
            {
                DrawString("");
            }

            slo.X = 272.0;
            slo.Height = 10.0;
            slo.Y = 233.0;

            DrawString(certificate.main_supply.oil_resistance);

            // The other service's description and resistance sit at X 397 and 501, with no tick or
            // cross.
            slo.X = 397.0;
            slo.Width = 90.0;

            DrawString(certificate.main_supply.other_specify);

            slo.X = 501.0;
            slo.Width = 20.0;

            DrawString(certificate.main_supply.other_resistance);


            

            document.Pages[PageNo].Graphics.DrawString("Main Switch/Switch-Fuse/Circuit-Breaker/RCD", titleHelvetica, customBrush, 35.0, 275.0);


            // Main switch fields form a grid. The columns are X 103, 249, 384 and 509, and the
            // rows are Y 320, 341, 362 and 382. Each field sets only the coordinates it changes.
            slo.X = 103.0;
            slo.Y = 320;
            slo.Width = 190.0;

            DrawString(certificate.main_supply.switch_location);

            slo.X = 384.0;
            slo.Width = 40.0;

            DrawString(certificate.main_supply.device_rating);

            slo.X = 509;
            slo.Y = 341;
            slo.Width = 20;

            DrawString(certificate.main_supply.rcd_current);

            slo.X = 103.0;
            slo.Y = 341.0;
            slo.Width = 80.0;




            DrawString(certificate.main_supply.switch_device);

            slo.X = 249.0;
            slo.Width = 42.0;




            DrawString(certificate.main_supply.no_poles);


            slo.X = 384.0;
            slo.Y = 382;



            // A test button value of Yes or No draws a mark at X 395, 5 above the row, in a
            // 15-high box, and height is then set back to 10. Other values, such as N/A, are
            // printed as text at X 384, Y 382.
            if (certificate.main_supply.test_button == "Yes")
            {
                slo.Height = 15;

                DrawTick(395, slo.Y - 5, 15, 15, true, false);

                slo.Height = 10.0;


            }
            else if (certificate.main_supply.test_button == "No")
            {
                slo.Height = 15;

                DrawCross(395, slo.Y - 5, 15, 15, true, false);

                slo.Height = 10.0;
            }
            else
            {
                slo.Y = 382;
                slo.X = 384;

                DrawString(certificate.main_supply.test_button);
            }

            slo.X = 509;
            slo.Y = 362;

            DrawString(certificate.main_supply.rcd_delay);

            slo.X = 103.0;
            slo.Y = 362.0;
            slo.Width = 47;


            DrawString(certificate.main_supply.supply_material);

            slo.X = 384.0;
            slo.Width = 40.0;


            DrawString(certificate.main_supply.current_rating);

            slo.Y = 383;
            slo.X = 103.0;

            DrawString(certificate.main_supply.supply_csa);

            slo.X = 249.0;
            slo.Y = 362.0;
            slo.Width = 42.0;

            DrawString(certificate.main_supply.voltage_rating);


            slo.X = 509;
            slo.Y = 382;

            DrawString(certificate.main_supply.rcd_operating_time);

            slo.X = 249.0;
            slo.Y = 382.0;
            slo.Width = 40.0;

            DrawString(certificate.main_supply.capacity);

            document.Pages[PageNo].Graphics.DrawString("Comments on Existing Installation", titleHelvetica, customBrush, 35.0, 430.0);


            // The comments box is 522 by 198, and its text can spill into continuation text under
            // the section title.
            slo.X = 36.0;
            slo.Y = 480.0;
            slo.Width = 522.0;
            slo.Height = 198.0;

            DrawStringWithPossibleContinuation(certificate.certificate_details.comments, "Comments on Existing Installation", slo.Height);

  
            document.Pages[PageNo].Graphics.DrawString("Schedules", titleHelvetica, customBrush, 35.0, 712.0);


            // The board count is written twice, at X 402, Y 747 and at X 35, Y 760.5. Height is
            // reset to 10 after the 198-high comments box.
            slo.X = 402.0;
            slo.Y = 747.0;
            slo.Width = 42.0;
            slo.Height = 10.0;


            DrawString(certificate.boards.Count.ToString());

            slo.X = 35.0f;
            slo.Y = 760.5f;

            DrawString(certificate.boards.Count.ToString());




            // The schedule of inspections starts at page 4, the first page appended from the
            // schedule file.
            PageNo = 4;


            // Domestic pages 4 to 6 get the title at Y 88, and commercial pages 4 to 7 get it at Y
            // 86.
            if (isDomestic)
            {
                document.Pages[4].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35.0, 88.0);
                document.Pages[5].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35.0, 88.0);
                document.Pages[6].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35.0, 88.0);
            }
            else
            {
                document.Pages[PageNo].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35.0, 86.0);
                document.Pages[PageNo + 1].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35.0, 86.0);
                document.Pages[PageNo + 2].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35.0, 86.0);
                document.Pages[PageNo + 3].Graphics.DrawString("Schedule of Inspections", titleHelvetica, customBrush, 35.0, 86.0);
            }

            if (!isDomestic)
            {
                // Each of the four commercial schedule pages gets PASS and N/A printed at the same
                // two fixed points. The loop runs i from 4 to 7.
                for (int i = PageNo; i != (PageNo + 4); i++)
                {
                    document.Pages[i].Graphics.DrawString("PASS", helvetica, brush, 110, 137);
                    document.Pages[i].Graphics.DrawString("N/A", helvetica, brush, 193, 137);
                }
            }




            // Result marks are centred on X 527. Centre alignment stays in force until a comment
            // or footer block sets left again.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Center;

            slo.X = 527.0;

            // scheditems is the 1-based count of schedule items read so far. It decides page
            // breaks, rows left blank and larger gaps.
            int scheditems = 0;

            if (isDomestic)
            {
                // Domestic rows start at Y 136.5, and every row adds 14.2. For example, item 1 is
                // on the skip list, so Y becomes 150.7 with nothing drawn; item 2 is then drawn at
                // 164.9.
                slo.Y = 136.5;


                foreach (schedule_item sici in certificate.schedules)
                {
                    scheditems++;

                    // Item 84 moves to the next page, normally page 6, and is drawn at Y 180. It
                    // then reaches the default branch, which adds 14.2 and continues without
                    // drawing it again.
                    if (scheditems == 84)
                    {
                        PageNo++;
                        slo.Y = 180.0;
                        slo.X = 527.0;
                        DrawScheduleResult(slo.X, slo.Y, sici);
                    }

                    // The first item past 84 has its result comment drawn left-aligned in a 430 by
                    // 150 box at X 70, Y 180. The loop then stops, so later items are never read.
                    if (scheditems > 84)
                    {
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

                        slo.Y = 180.0;
                        slo.X = 70.0;
                        slo.Width = 430.0;
                        slo.Height = 150.0;

                        DrawString(sici.result.comment);
                    }

                    if (scheditems > 84)
                    {
                        break;
                    }

                    // Item 46 moves to page 5 and resets Y to 135, so it is drawn at 149.2.
                    if (scheditems == 46)
                    {
                        PageNo++;
                        slo.Y = 135.0;
                    }


                    // Listed item numbers take up a row without drawing anything. For example,
                    // item 8 only moves Y down 14.2. The default branch does the same for item 83
                    // and for later items that reach it.
                    switch (scheditems)
                    {
                        case 1:
                        case 65:
                        case 71:
                        case 76:
                        case 81:
                        case 51:
                        case 8:
                        case 11:
                        case 12:
                        case 19:
                        case 20:
                        case 23:
                        case 24:
                        case 27:
                        case 28:
                        case 33:
                        case 43:
                            {
                                slo.Y = slo.Y + 14.2;
                                continue;

                            }


                        default:
                            if (scheditems > 82)
                            {
                                slo.Y = slo.Y + 14.2;
                                continue;
                            }

                            break;
                    }

                    // Items 42 and 58 get a 19 gap before them and 3 after. For example, from Y
                    // 400, the item is drawn at 419, and the next row lands at 436.2.
                    if(scheditems == 42 || scheditems == 58)
                    {
                        slo.Y = slo.Y + 19.0;

                        DrawScheduleResult(slo.X, slo.Y, sici);

                        slo.Y = slo.Y + 3.0;
                    }
                    else
                    {
                        
                        slo.Y = slo.Y + 14.2;

                        DrawScheduleResult(slo.X, slo.Y, sici);

                        
                    }
                    

                }


                // The domestic footer is drawn on whatever page PageNo reached. That is page 6
                // once item 84 was read, but page 4 if there were fewer than 46 items. Left
                // alignment is set again because the loop left centre alignment in force, or left
                // alignment if it reached item 85.
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                slo.X = 66.0;
                slo.Y = 380.0;
                slo.Width = 90.0;
                slo.Height = 10.0;

                if (certificate.certificate_details.schedule_eng != null)
                {
                    // A name longer than 20 characters gets a 20-high box starting 4 higher, so it
                    // can use two lines. Height and Y are reset for the date afterwards.
                    if(certificate.certificate_details.schedule_eng.name.Length > 20)
                    {
                        slo.Height = 20.0;
                        slo.Y = 376.0;
                    }

                    DrawString(certificate.certificate_details.schedule_eng.name);
                }
                else
                {
                    DrawString("");
                }

                slo.Height = 10.0;
                slo.Y = 380.0;
                slo.X = 214.0;
                slo.Width = 46.0;
                DrawString(certificate.certificate_details.schedule_date.ToString("dd/MM/yyyy"));


                // X 440 is used only for the N/A text. The signature image is placed separately,
                // at X 335, Y 353.5, in a 225 by 35 box.
                slo.X = 440.0;

                if(certificate.certificate_details.schedule_eng != null)
                {

                    if (!string.IsNullOrEmpty(certificate.certificate_details.schedule_eng.signature_url))
                    {
                        template = new MemoryStream(certificate.certificate_details.schedule_eng.signature_bytes);
                        try
                        {
                            PdfPngImage signatureImage = new PdfPngImage(template);
                            document.Pages[PageNo].Graphics.DrawImage(signatureImage, 335.0, 353.5, 225.0, 35.0);


                        }
                        catch
                        {
                            // The stream is rewound so the JPEG decoder reads from the first byte
                            // after the PNG attempt fails.
                            template.Position = 0;
                            PdfJpegImage signatureImage = new PdfJpegImage(template);
                            document.Pages[PageNo].Graphics.DrawImage(signatureImage, 335.0, 353.5, 225.0, 35.0);
                        }

                    }
                    else
                    {
                        DrawString("N/A");

                    }
                }
                else
                {
                    DrawString("N/A");
                }

                

                PageNo = 7;

            }
            else
            {
                // Commercial rows start at Y 170.3, with the same 14.2 row step.
                slo.Y = 170.3;

                foreach (schedule_item sici in certificate.schedules)
                {

                    scheditems++;
                    // Item 147 is drawn at X 527, Y 515 on the current page. It then reaches the
                    // default branch, which only adds 14.2 and continues.
                    if (scheditems == 147)
                    {

                        slo.X = 527.0;
                        slo.Y = 515;


                        DrawScheduleResult(slo.X, slo.Y, sici);

                    }
                      


                    // Unlike the domestic loop, this one does not stop. Every item past 147 has
                    // its comment drawn left-aligned in the same 430 by 170 box at X 70, Y 515, so
                    // each later comment is drawn over the one before.
                    if (scheditems > 147)
                    {
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        slo.Y = 515.0;
                        slo.X = 70.0;
                        slo.Width = 430.0;
                        slo.Height = 170.0;

                        DrawString(sici.result.comment);
                    }

                    // Items 41 and 125 start a new page, with Y at 170.4. Item 41 is also on the
                    // skip list, so that page's first row stays blank; item 125 is drawn at 184.6.
                    if(scheditems == 41 || scheditems == 125)
                    {
                        PageNo++;
                        slo.Y = 170.4;
                    }

                    // Item 83 starts the third commercial schedule page with Y at 169. From page
                    // 4, the breaks at 41, 83 and 125 give pages 5, 6 and 7.
                    if(scheditems == 83)
                    {
                        PageNo++;
                        slo.Y = 169;

                    }

                    // Listed item numbers only advance Y by 14.2 and draw nothing. Items past 146
                    // that were not drawn above do the same.
                    switch (scheditems)
                    {
                        case 1:
                        case 9:
                        case 88:
                        case 11:
                        case 18:
                        case 134:
                        case 138:
                        case 106:
                        case 118:
                        case 123:
                        case 126:
                        case 107:
                        case 113:
                        case 97:
                        case 74:
                        case 41:
                        case 44:
                        case 62:
                        case 32:
                        case 37:
                        case 23:
                        case 27:
                        case 17:
                        case 8:
                            {
                                slo.Y = slo.Y + 14.2;
                                continue;

                            }
                                

                        default:
                            if (scheditems > 146)
                            {
                                slo.Y = slo.Y + 14.2;
                                continue;
                            }

                            break;
                    }

                    // Items 14, 15, 73 and 87 get a 19 gap before them and 5 after. For example,
                    // from Y 300, the item is drawn at 319 and the next row lands at 338.2.
                    if(scheditems == 14 || scheditems == 15 || scheditems == 73 || scheditems == 87)
                    {
                        slo.Y = slo.Y + 19.0;

                        DrawScheduleResult(slo.X, slo.Y, sici);

                        slo.Y = slo.Y + 5.0;
                    }
                    else
                    {
                        slo.Y = slo.Y + 14.2;

                        DrawScheduleResult(slo.X, slo.Y, sici);

                    }

                }

                // The Inspected By footer goes on the page the loop reached, which is page 7 only
                // when item 125 or later exists.
                document.Pages[PageNo].Graphics.DrawString("Inspected By", titleHelvetica, customBrush, 35.0, 707.0);



                slo.X = 65.0;
                slo.Y = 773.0;
                slo.Width = 90.0;
                slo.Height = 10.0;

                // A name longer than 20 characters gets a 20-high box starting 4 higher at Y 769.
                if(certificate.certificate_details.schedule_eng != null)
                {
                    if(certificate.certificate_details.schedule_eng.name.Length > 20)
                    {
                        slo.Height = 20.0;
                        slo.Y = 769.0;

                    }

                    DrawString(certificate.certificate_details.schedule_eng.name);
                }
                else
                {


                    DrawString("");
                }


                // Y and height are reset after the possible two-line name, and the date sits at X
                // 212.
                slo.Y = 773.0;
                slo.X = 212.0;
                slo.Width = 30.0;
                slo.Height = 10.0;



                DrawString(certificate.certificate_details.schedule_date.ToString("dd/MM/yyyy"));

                // X 335 is used only for the fallback text. The signature image goes at X 333, Y
                // 744, in a 225 by 37 box.
                slo.X = 335.0;

                if(certificate.certificate_details.schedule_eng != null)
                {

                    if (!string.IsNullOrEmpty(certificate.certificate_details.schedule_eng.signature_url))
                    {
                        template = new MemoryStream(certificate.certificate_details.schedule_eng.signature_bytes);
                        try
                        {
                            PdfPngImage signatureImage = new PdfPngImage(template);
                            document.Pages[PageNo].Graphics.DrawImage(signatureImage, 333.0, 744.0, 225.0, 37.0);


                        }
                        catch
                        {
                            // The stream is rewound so the JPEG decoder reads from the first byte
                            // after the PNG attempt fails.
                            template.Position = 0;
                            PdfJpegImage signatureImage = new PdfJpegImage(template);
                            document.Pages[PageNo].Graphics.DrawImage(signatureImage, 333.0, 744.0, 225.0, 37.0);
                        }

                    }
                    else
                    {
                        DrawString("");

                    }
                }
                else
                {
                    DrawString("");
                }




                PageNo = 8;
            }

            // The guidance template is appended after every other page, including board, supply
            // and schedule pages. PageNo then points to the document's last page, so only that
            // page gets the title and the fields below.
            template = new MemoryStream(Convert.FromBase64String(PDFTemplates.EICGuidance));

            document.AppendFile(template);

            PageNo = document.Pages.Count() - 1;

            document.Pages[PageNo].Graphics.DrawString("Guidance for Recipient", titleHelvetica, customBrush, 35.0, 88.0);

            // The guidance fields share X 346 and width 200. Their rows are Y 465, 486 and 508.
            slo.X = 346.0f;
            slo.Width = 200.0f;
            slo.Y = 465.0f;

            // The date of the first board is shown only when it is later than DateTime.MinValue,
            // the value of an unset DateTime. With no boards, the row stays empty.
            if (certificate.boards.Count > 0)
            {
                if (certificate.boards[0].signed_date > DateTime.MinValue)

                {
                    DrawString(certificate.boards[0].signed_date.ToString("dd/MM/yyyy"));
                }



            }

            slo.Y = 486;

            // A set NextDate is printed as a date. Otherwise the next_inspection text is used.
            // When that text is longer than 20 characters, it goes 3 higher in a 90 by 30 box, and
            // the saved height and width are restored after it.
            if (certificate.certificate_details.NextDate > DateTime.MinValue)
            {
                slo.Y = 486;

                DrawString(certificate.certificate_details.NextDate.ToString("dd/MM/yyyy"));

            }
            else
            {
                slo.Y = 486;



                if (certificate.certificate_details.next_inspection.Length > 20)
                {
                    slo.Y = 483;
                    double currenth = slo.Height;
                    double currentw = slo.Width;
                    slo.Height = 30;
                    slo.Width = 90;

                    DrawString(certificate.certificate_details.next_inspection);

                    slo.Height = currenth;

                    slo.Width = currentw;
                }
                else
                {

                    DrawString(certificate.certificate_details.next_inspection);

                }


            }

            slo.Y = 508;

            // The job number is printed only when it is non-empty.
            if (!string.IsNullOrEmpty(certificate.job_no))
            {
                DrawString(certificate.job_no.ToString());
            }

        

            slo.X = 164f;
            slo.Y = 500f;



            slo.Width = 266f;

            // Without con_inspection, the inspector block is skipped. The left-aligned column then
            // holds name, address1, the optional joined address2 and address3, and a town line;
            // the right-aligned column holds governing body, branch and enrolment.
            if (certificate.con_inspection != null)
            {
                //Inspector
                slo.X = 164f;
                slo.Y = 528f;



                slo.Width = 266f;

                DrawString(certificate.con_inspection.name);

                slo.Y = 538;
                DrawString(certificate.con_inspection.address1);


                slo.Y = 548;

                string address = "";

                if(!string.IsNullOrEmpty(certificate.con_inspection.address2))
                {
                    address = certificate.con_inspection.address2;
                }

                if (!string.IsNullOrEmpty(certificate.con_inspection.address3))
                {
                    address = address + ", " + certificate.con_inspection.address3;

                    if(address.StartsWith(", "))
                    {
                        address = address.Substring(2);
                    }

                }

                // The joined address line is drawn, and Y moved on, only when it is non-empty.
                // When address2 and address3 are both blank, the town line moves up to Y 548.
                if (!string.IsNullOrEmpty(address))
                {
                    DrawString(address);
                    slo.Y += 10;
                }

                // The town line adds the county only when it is set, then always adds the
                // postcode. For example, town Townville, no county and postcode AB1 2CD give
                // "Townville, AB1 2CD".
                string town = certificate.con_inspection.town;

                if(!string.IsNullOrEmpty(certificate.con_inspection.county))
                {
                    town = town + ", " + certificate.con_inspection.county;
                }

                town = town + ", " + certificate.con_inspection.postcode;


                DrawString(town);

                // Right alignment in the same box from X 164, width 266, puts the second column on
                // the same rows as the first. Alignment is left as right after this block.
                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;


                slo.X = 164f;
                slo.Y = 528f;



                slo.Width = 266f;

                DrawString(certificate.con_inspection.governing_body);

                slo.Y = 538;

                // The branch number is drawn, and Y moved on, only when present. Without it, the
                // enrolment number moves up to Y 538.
                if (!string.IsNullOrEmpty(certificate.con_inspection.branch_no))
                {
                    DrawString("Branch No: " + certificate.con_inspection.branch_no.ToString());
                    slo.Y += 10;
                }

                if (!string.IsNullOrEmpty(certificate.con_inspection.enrolment_no))
                {
                    DrawString("Enrolment No: " + certificate.con_inspection.enrolment_no);
                }


                // The governing body images are placed at X 429, Y 559, after the text columns.
                DrawGoverningBodyImages(429, 559, certificate);

            }




            // Headers are drawn once every page exists, guidance included. The certificate
            // reference is built from job_no, and concatenation treats a null job_no as empty
            // text.
            PageHeaders("Electrical Installation Certificate", "[BS 7671:2018 as amended]", "Certificate Reference: " + certificate.job_no, certificate, customBrush, true);

            // The watermark is compared in lower case, so any casing of "no watermark" skips it,
            // and any other value is drawn.
            if (Watermark.ToLower() != "no watermark")
            {
                DrawWaterMark(Watermark);
            }

            DrawQRCode();

            // Each stored entry is passed as value first, then key, to AddStringToConinuationPage.
            foreach (string txt in StoredAdditionalText.Keys)
            {

                AddStringToConinuationPage(StoredAdditionalText[txt], txt);


            }

            // Every page's graphics are compressed and closed after all drawing. The page count is
            // read on each pass, so pages added by the calls above are included.
            for (int i = 0; i < document.Pages.Count(); i++)
            {
                document.Pages[i].Graphics.CompressAndClose();
            }

            // The document is saved into a new stream, which is returned without its Position
            // being reset.
            MemoryStream output = new MemoryStream();
            document.Save(output, true);

            return output;

        }
    }
}
