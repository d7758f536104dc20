/*
 * Fills pre-made PDF templates for an electrical installation certificate by drawing text, ticks
 * and images at fixed coordinates. CreateBlankEIC loads the main template and appends a schedule
 * template chosen by PDF_COLOR. It writes section titles and the client and installation
 * addresses, appends guidance pages, runs PageHeaders, then compresses every page and saves.
 * DrawBoardsPage appends and fills one board template per board, then passes that board's circuits
 * to MakeCircuits, which lays out rows and appends continuation templates as rows overflow. All of
 * them share document, PageNo, the fonts and slo, so PageNo and slo's X, Y, Width and Height must
 * be set before each DrawString call.
 */
#nullable disable
using BelsaBex.Models;
using System.ComponentModel.Design;
using System.IO.Compression;
using System.Xml.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Builds the certificate into a new document held in the shared document field. The result
        /// is a MemoryStream that Save has written into.
        /// </summary>
        public async Task<MemoryStream> CreateBlankEIC(certificate certificate)
        {

            // This brush is used for every section title drawn below; body text uses the shared
            // brush and fonts instead.
            PdfBrush customBrush = GetCustomBrush();
            
            
            sao.Brush = brush;
            sao.Font = helvetica;
            // Create document.
            Stream s1 = await TemplateManager.GetFile("EIC_Main.pdf");
            // The template stream is disposed straight after the document is built from it and is
            // not used again.
            document = new PdfFixedDocument(s1);
            s1.Dispose();

            Stream s2;
            // A PDF_COLOR of BLUE, PURPLE or RED picks a matching schedule template. Any other
            // value, including null, falls to the green one. The same choice is repeated in
            // DrawBoardsPage and MakeCircuits.
            switch (PDF_COLOR){
                case "BLUE":
                    s2 = await TemplateManager.GetFile("EIC_Schedule_Blue.pdf");
                    break;
                case "PURPLE":
                    s2 = await TemplateManager.GetFile("EIC_Schedule_Purple.pdf");
                    break;
                case "RED":
                    s2 = await TemplateManager.GetFile("EIC_Schedule_Red.pdf");
                    break;
                default:
                    s2 = await TemplateManager.GetFile("EIC_Schedule_Green.pdf");
                    break;
            }
            // The schedule pages follow the main template pages, so the fixed page indexes 0 to 4
            // used below cover pages from both templates.
            document.AppendFile(s2);
            s2.Dispose();

            // Top-left alignment stays in force for every DrawString call that follows in this
            // method.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;

            PageNo = 7;
            slo.Y = 293;

            // totalPages is read before the guidance file is appended, so it counts only the main
            // and schedule pages.
            totalPages = document.Pages.Count();

            PageNo = 0;
            // Section titles sit at fixed points in the template: A at X 35 and B at X 315, both
            // on Y 86.
            document.Pages[PageNo].Graphics.DrawString("A. DETAILS OF THE CLIENT", titleHelvetica, customBrush, 35, 86);
            document.Pages[PageNo].Graphics.DrawString("B. INSTALLATION ADDRESS", titleHelvetica, customBrush, 315, 86);

            // The installation block is a 245-wide column at X 315 that starts at Y 138, with one
            // line every 10 points.
            slo.X = 315;
            slo.Y = 138;
            slo.Width = 245;
            slo.Height = 10;
            // When the client is also the installation, only "As Client" is printed and no address
            // lines are drawn.
            if (certificate.ClientIsInstallationBool)
            {
                DrawString("As Client");
            }
            else if (certificate.installation != null)
            {

                // address1 is always the first line, even when it is empty.
                string add = certificate.installation.address1;

                DrawString(add);

                slo.Y += 10;

                //SHEET 1
                string add2 = "";
                string add3 = "";
                string add4 = "";


                // address2 and address3 share one line. If address2 is empty, "" becomes ", X",
                // and the StartsWith check strips the leading ", " to leave "X".
                if (!string.IsNullOrEmpty(certificate.installation.address2))
                {
                    add2 = certificate.installation.address2;
                }


                if (!string.IsNullOrEmpty(certificate.installation.address3))
                {
                    add2 += ", " + certificate.installation.address3;
                    if (add2.StartsWith(", "))
                    {
                        add2 = add2.Substring(2);
                    }
                }

                // County and postcode share the last line. An empty county with postcode "P1"
                // gives ", P1", which is cut to "P1". If both are empty, ", " is cut to "", which
                // the compaction below handles.
                add4 = certificate.installation.county + ", " + certificate.installation.postcode;
                if (add4.StartsWith(","))
                {
                    add4 = add4.Substring(2);
                }

                add3 = certificate.installation.town;


                // These three checks shift lines up so that empty lines drop to the bottom and are
                // drawn as a single space. For example, add2 "" with town "T" and add4 "C, P"
                // gives add2 "T", add3 "C, P" and add4 " ".
                if (string.IsNullOrEmpty(add4))
                {
                    add4 = " ";
                }
                if (string.IsNullOrEmpty(add3))
                {
                    add3 = add4;
                    add4 = " ";
                }
                if (string.IsNullOrEmpty(add2))
                {
                    add2 = add3;
                    add3 = add4;
                    add4 = " ";
                }


                // The three compacted lines follow address1 at 10-point steps.
                DrawString(add2);

                slo.Y += 10;
                DrawString(add3);

                slo.Y += 10;
                DrawString(add4);
            }

            // The client block runs level with the installation block at Y 138, but in the left
            // column at X 38. It is drawn whether or not ClientIsInstallationBool is set.
            if (certificate.client != null)
            {
                slo.X = 38;
                slo.Y = 138;
                slo.Width = 245;
                // The name comes first, then address1, and then one combined line and one
                // county/postcode line.
                DrawString(certificate.client.name);
                slo.Y += 10;
                DrawString(certificate.client.address1);
                slo.Y += 10;
                string add2 = "";
                string add3 = "";
                string add4 = "";

                if (!string.IsNullOrEmpty(certificate.client.address2))
                {
                    add2 = certificate.client.address2;
                }


                if (!string.IsNullOrEmpty(certificate.client.address3))
                {
                    add2 = add2 + ", " + certificate.client.address3;
                    if (add2.StartsWith(", "))
                    {
                        add2 = add2.Substring(2);
                    }
                }

                // The town is joined onto add2, because the line under it is rebuilt below.
                add4 = certificate.client.county;
                // Town is appended with the same ", " joining and trimming. For example, address2
                // "", address3 "A" and town "T" give "A, T".
                if (!string.IsNullOrEmpty(certificate.client.town))
                {
                    add2 = add2 + ", " + certificate.client.town;
                    if (add2.StartsWith(", "))
                    {
                        add2 = add2.Substring(2);
                    }
                }
                // add3 is set to a space, so in the compaction below only an empty add2 gets
                // replaced, and it becomes " ".
                add3 = " ";

                if (string.IsNullOrEmpty(add4))
                {
                    add4 = " ";
                }
                if (string.IsNullOrEmpty(add3))
                {
                    add3 = add4;
                    add4 = " ";
                }
                if (string.IsNullOrEmpty(add2))
                {
                    add2 = add3;
                    add3 = add4;
                    add4 = " ";
                }


                // Only the combined line is drawn from the compacted set; the last line is built
                // again below from county and postcode.
                DrawString(add2);

                slo.Y += 10;

                // With a county, the line reads "County, Postcode"; without one, it is the
                // postcode alone.
                if (!string.IsNullOrEmpty(certificate.client.county))
                {
                    add3 = certificate.client.county;
                    add3 = add3 + ", " + certificate.client.postcode;
                }
                else
                {
                    add3 = certificate.client.postcode;
                }
                DrawString(add3);
            }

            document.Pages[PageNo].Graphics.DrawString("C. DESCRIPTION AND EXTENT OF THE INSTALLATION", titleHelvetica, customBrush, 35, 211);

            document.Pages[PageNo].Graphics.DrawString("D. FOR DESIGN", titleHelvetica, customBrush, 35, 392);


            // Page 1 carries sections E, F and G at fixed heights down the left margin.
            PageNo = 1;

            document.Pages[PageNo].Graphics.DrawString("E. FOR CONSTRUCTION", titleHelvetica, customBrush, 35, 86);
            document.Pages[PageNo].Graphics.DrawString("F. FOR INSPECTION AND TESTING", titleHelvetica, customBrush, 35, 337);
            document.Pages[PageNo].Graphics.DrawString("G. NEXT INSPECTION", titleHelvetica, customBrush, 35, 600);


            PageNo = 2;
            PdfStandardFont psf = titleHelvetica;
            psf.Size = 12;

            // Section H's heading is drawn with psf, whose Size is set to 12 just above.
            document.Pages[PageNo].Graphics.DrawString("H. PARTICULARS OF THE SIGNATORIES TO THE ELECTRICAL INSTALLATION CERTIFICATE", psf, customBrush, 35, 87);
            document.Pages[PageNo].Graphics.DrawString("I. SUPPLY CHARACTERISTICS AND EARTHING ARRANGEMENTS", titleHelvetica, customBrush, 35, 377);
            document.Pages[PageNo].Graphics.DrawString("J. PARTICULARS OF INSTALLATION REFERRED TO IN THE CERTIFICATE", titleHelvetica, customBrush, 35, 543);

            PageNo = 3;
            document.Pages[PageNo].Graphics.DrawString("K. MAIN PROTECTIVE EARTHING AND BONDING CONDUCTORS", titleHelvetica, customBrush, 35, 86);
            document.Pages[PageNo].Graphics.DrawString("L. MAIN SWITCH/SWITCH-FUSE/CIRCUIT-BREAKER/RCD", titleHelvetica, customBrush, 35, 275);
            document.Pages[PageNo].Graphics.DrawString("M. COMMENTS ON EXISTING INSTALLATION", titleHelvetica, customBrush, 35, 430);
            document.Pages[PageNo].Graphics.DrawString("N. SCHEDULES", titleHelvetica, customBrush, 35, 712);

            PageNo = 4;
            document.Pages[PageNo].Graphics.DrawString("O. SCHEDULE OF INSPECTIONS", titleHelvetica, customBrush, 35, 95);






            // The guidance template is appended after the schedule pages, so its pages come last.
            Stream s3 = await TemplateManager.GetFile("EIC_Guidance.pdf");
            document.AppendFile(s3);

            //add the guidance notes
            //fiddle about with page number so that the page headers sorts out the total page count
            PageNo = document.Pages.Count() - 1;
            // PageNo is moved to the final page, so section P's title lands on the last guidance
            // page.
            document.Pages[PageNo].Graphics.DrawString("P. GUIDANCE FOR RECIPIENT", titleHelvetica, customBrush, 35, 88);

            // Headers are drawn only after every template has been appended, so they see the final
            // page count.
            PageHeaders("ELECTRICAL INSTALLATION CERTIFICATE", "", "", certificate, customBrush, false, true, true);
            
            // Every page's graphics are compressed and closed in this loop, so it has to come
            // after all drawing.
            for (int pagenum = 0; pagenum < document.Pages.Count(); pagenum++)
            {
                document.Pages[pagenum].Graphics.CompressAndClose();
            }

            //save document.
            MemoryStream m = new MemoryStream();
            document.Save(m);
            return m;
        }

        /// <summary>
        /// Appends and fills one board template per entry in certificate.boards, numbering the
        /// boards from 1. PageNo is advanced once per board before its template is appended. This
        /// relies on PageNo holding the index of the last existing page on entry. Because
        /// MakeCircuits can advance PageNo further, each following board lands after the previous
        /// board's continuation pages.
        /// </summary>
        public async Task DrawBoardsPage(double y, certificate certificate, PdfBrush customBrush)
        {
            // After the increment below, boardCount is 1 for the first board; it names the board
            // in the continuation title for vulnerable equipment.
            int boardCount = 0;

            foreach (board board in certificate.boards)
            {
                // PageNo is raised before the append, so it already points at the first page of
                // the template that is about to be added.
                PageNo++;
                boardCount++;
                Stream boards;
                switch (PDF_COLOR)
                {
                    case "BLUE":
                        boards = await TemplateManager.GetFile("Boards_Blue.pdf");
                        break;
                    case "PURPLE":
                        boards = await TemplateManager.GetFile("Boards_Purple.pdf");
                        break;
                    case "RED":
                        boards = await TemplateManager.GetFile("Boards_Red.pdf");
                        break;
                    default:
                        boards = await TemplateManager.GetFile("Boards_Green.pdf");
                        break;
                }

                document.AppendFile(boards);
                boards.Dispose();

                slo.Y = y;

                slo.X = 33;
                slo.Y = 49;
                slo.Width = 204;
                slo.Height = 34;
                // Location gets a 204 by 34 box at the top left, giving it more room than the
                // 10-high fields that follow.
                if (board != null) { DrawString(board.location); } else { DrawString(""); }

                slo.X = 101;
                slo.Y = 84;
                slo.Width = 130;
                slo.Height = 10;
                if (board != null) { DrawString(board.designation); } else { DrawString(""); }

                slo.X = 269;
                slo.Y = 60;
                slo.Width = 169;
                // SupplyCircuit is read only after LoadSupplyCircuit has run for this board.
                board.LoadSupplyCircuit();
                // When the supply circuit has a board_id, the text is the owning board's
                // designation plus the circuit's reference. For example, designation "DB1" with an
                // empty custom_ref, number 3 and phase "L1" gives "DB1, 3/L1". Without a board_id,
                // only custom_ref is printed.
                if (board != null && board.supply_from > 0 && board.SupplyCircuit != null && board.SupplyCircuit.board_id > 0)
                {
                    string cctId = "";
                    if (!string.IsNullOrEmpty(board.SupplyCircuit.custom_ref))
                    {
                        cctId = board.SupplyCircuit.custom_ref;
                    }
                    else
                    {
                        cctId = board.SupplyCircuit.number + "/" + board.SupplyCircuit.phase;
                    }
                    DrawString(board.SupplyCircuit.Board?.designation + ", " + cctId);
                }
                else if (board != null && board.supply_from > 0 && board.SupplyCircuit != null)
                {
                    DrawString(board.SupplyCircuit.custom_ref);
                }
                else
                {
                    DrawString("");
                }


                // Phases and nominal voltages share row Y 60, in columns at X 508 and X 617.
                slo.X = 508;
                slo.Width = 20;
                if (board != null) { DrawString(board.no_phases) ; } else { DrawString(""); }

                slo.X = 617;
                slo.Width = 40;
                if (board != null) { DrawString(board.NomVoltages); } else { DrawString(""); }

                slo.X = 445;
                slo.Y = 84;
                slo.Width = 110;
                if (board != null && !string.IsNullOrEmpty(board.supply_device)) { DrawString(board.supply_device); } else { DrawString(""); }

                slo.X = 617;
                slo.Width = 40;
                if (board != null && !string.IsNullOrEmpty(board.supply_rating)) { DrawString(board.supply_rating); } else { DrawString(""); }

                // The RCD device, poles and rating fill a column near X 721–751 at Y 40, 61 and
                // 84.
                slo.X = 721;
                slo.Y = 40;
                slo.Width = 30;
                if (board != null) { DrawString(board.rcd_device); } else { DrawString(""); }

                slo.Y = 61;
                slo.X = 751;
                if (board != null) { DrawString(board.rcd_poles); } else { DrawString(""); }

                slo.Y = 84;
                slo.Width = 40;
                if (board != null) { DrawString(board.rcd_rating); } else { DrawString(""); }



                document.Pages[PageNo].Graphics.DrawString("Circuit Details", titleHelvetica, customBrush, 35, 119);

                slo.Y = 120;

                slo.Width = 100;
                slo.X = 244;
                if (board != null) { DrawString(board.spd_details); } else { DrawString(""); }

                slo.Y = 120;
                slo.Width = 40;
                slo.X = 429;
                if (board != null) { DrawString(board.spd_confirmed); }

                slo.X = 553;
                slo.Y = 120;
                slo.Width = 250;
                //comments
                if (board != null) { DrawString(board.wiring_type_others); } else { DrawString(""); }

                // Zs and Ipf are stacked 23 points apart in a 59-wide column; disconnection times
                // use the same pattern at X 221.
                slo.X = 48;
                slo.Y = 486;
                slo.Width = 59;
                if (board != null) { DrawString(board.zs); } else { DrawString(""); }

                slo.Y += 23;
                if (board != null) { DrawString(board.ipf); } else { DrawString(""); }

                slo.X = 221;
                slo.Y = 486;
                slo.Width = 35;
                if (board != null) { DrawString(board.disc_time); } else { DrawString(""); }

                slo.Y += 23;
                if (board != null) { DrawString(board.disc_time5); } else { DrawString(""); }

                // A height of 20 is set for the tick and cross area and put back to 10 after the
                // phase sequence block.
                slo.Height = 20;
                if (board != null)
                {
                    // Matching is exact and case-sensitive: "Yes" draws a tick and "No" draws a
                    // cross. Any other value, including null, prints "N/A" at a fixed point.
                    if (board.supply_polarity == "Yes")
                    {
                        DrawTick(102, 527, 15, 15, true);
                    }
                    else if (board.supply_polarity == "No")
                    {
                        DrawCross(102, 527, 15, 15, true);
                    }
                    else
                    {
                        //na
                        document.Pages[PageNo].Graphics.DrawString("N/A", helvetica, brush, 102, 531);
                    }
                }
                else
                {
                    document.Pages[PageNo].Graphics.DrawString("N/A", helvetica, brush, 102, 531);
                }

                if (board != null)
                {
                    // Phase sequence adds a fourth case: "LIM" is printed in bold at X 235.
                    if (board.phase_sequence == "Yes")
                    {
                        DrawTick(237, 527, 15, 15, true);
                    }
                    else if (board.phase_sequence == "No")
                    {
                        DrawCross(237, 527, 15, 15, true);
                    }
                    else if (board.phase_sequence == "LIM")
                    {
                        //lim
                        document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, 235, 531);
                    }
                    else
                    {
                        //na
                        document.Pages[PageNo].Graphics.DrawString("N/A", helvetica, brush, 235, 531);
                    }
                }
                else
                {
                    //na
                    document.Pages[PageNo].Graphics.DrawString("N/A", helvetica, brush, 235, 531);
                }
                slo.Height = 10;


                // Test instrument entries fill two columns at X 340 and X 503, on rows about 21
                // points apart.
                slo.X = 340;
                slo.Y = 466;
                slo.Width = 110;
                if (board != null) { DrawString(board.Multifunction); } else { DrawString(""); }
                slo.Y = 487;
                if (board != null) { DrawString(board.EarthFault); } else { DrawString(""); }
                slo.Y = 508;
                if (board != null) { DrawString(board.Resistance); } else { DrawString(""); }

                slo.X = 503;
                slo.Y = 466;
                slo.Width = 100;
                if (board != null) { DrawString(board.Continuity); } else { DrawString(""); }
                slo.Y = 487;
                if (board != null) { DrawString(board.RCD); } else { DrawString(""); }
                slo.Y = 507;
                if (board != null) { DrawString(board.Electrode); } else { DrawString(""); }


                slo.X = 285;
                slo.Y = 536;
                slo.Width = 330;
                slo.Height = 20;

                if (board != null)
                {
                    // The vulnerable-equipment text is drawn in a 330 by 20 box. The title passed
                    // here names this board by its 1-based number.
                    DrawStringWithPossibleContinuation(board.vulnerable, $"Details of Circuits and/or Equipment Vulnerable to Damage (Board {boardCount})", 20, true);
                }
                else
                {
                    DrawString("");
                }

                //signature
                if (board.engineer != null && !string.IsNullOrEmpty(board.engineer.signature_url))
                {
                    // The signature bytes are read as PNG first. If that constructor throws, the
                    // stream is rewound and read as JPEG. If the JPEG read also throws, the
                    // exception leaves DrawBoardsPage.
                    if (board.engineer.signature_bytes != null)
                    {
                        MemoryStream ms = new MemoryStream(board.engineer.signature_bytes);
                        try
                        {
                            //try png
                            var sigImage = new PdfPngImage(ms);

                            document.Pages[PageNo].Graphics.DrawImage(sigImage, 682, 447, 135, 39);
                        }
                        catch
                        {
                            //try jpg
                            ms.Position = 0;
                            PdfJpegImage jpgimg = new PdfJpegImage(ms);

                            document.Pages[PageNo].Graphics.DrawImage(jpgimg, 682, 447, 135, 39);

                        }
                        ms.Dispose();
                    }
                    else
                    {
                        // A signature URL without loaded bytes, or no URL at all, prints "N/A"
                        // where the image would go.
                        slo.X = 682;
                        slo.Y = 450;
                        DrawString("N/A");
                    }
                }
                else
                {
                    slo.X = 682;
                    slo.Y = 450;
                    DrawString("N/A");
                }



                // The engineer's name and position go under the signature at Y 499 and Y 522. A
                // null engineer or null field leaves them blank.
                slo.X = 682;
                slo.Y = 499;
                slo.Width = 130;
                slo.Height = 10;
                if (board != null)
                {
                    if (board.engineer != null && board.engineer.name != null)
                    {
                        DrawString(board.engineer.name);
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

                slo.Y = 522;
                if (board != null)
                {
                    if (board.engineer != null && board.engineer.position != null)
                    {
                        DrawString(board.engineer.position);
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

                slo.X = 749;
                slo.Y = 546;
                slo.Width = 70;
                // The signed date is printed as day/month/year, for example 07/03/2024.
                if (board != null) { DrawString(board.signed_date.ToString("dd/MM/yyyy")); } else { DrawString(""); }


                // Circuit rows start on the board page just filled, below its header, so this call
                // must come after the header fields.
                await MakeCircuits(false, board.circuits.ToList(), printTests: true);
            }
        }




        /// <summary>
        /// Lays circuit rows down the page from the shared slo.Y, moving to a freshly appended
        /// continuation template whenever a row would pass the usable depth. Rows start at Y 202 on
        /// a board page or Y 111 on a continuation page.
        /// </summary>
        async Task MakeCircuits(bool startWithContinuation, List<circuit> circuits, bool printTests)
        {

            slo.Y = 202;
            if (startWithContinuation)
            {
                slo.Y = 111;
            }


            // The usable depth is 426 on the board page and 545 on a continuation page; both are
            // compared against slo.Y plus the row height.
            int firstPageDepth = 426;
            int continuationPageDepth = 545;


            bool isContinuation = startWithContinuation;
            bool isFirstContinuationEntry = true;



            foreach (circuit item in circuits)
            {
                // Row height is the wrapped height of the designation at width 105. "Item" stands
                // in for an empty designation, so every row is at least one line high.
                double rowheight = PdfTextEngine.GetStringHeight(string.IsNullOrEmpty(item.designation) ? "Item" : item.designation, boardsSmallHelvetica, 105, true);

                // This check applies only while still on the board page, and it uses >=. For
                // example, Y 410 plus a height of 20 gives 430, which reaches 426, so a
                // continuation page is appended and Y resets to 111.
                if (slo.Y + rowheight >= firstPageDepth && isContinuation == false)
                {
                    isContinuation = true;
                    PageNo++;
                    Stream boardscontinue;
                    switch (PDF_COLOR)
                    {
                        case "BLUE":
                            boardscontinue = await TemplateManager.GetFile("Board_Cont_Blue.pdf");
                            break;
                        case "PURPLE":
                            boardscontinue = await TemplateManager.GetFile("Board_Cont_Purple.pdf");
                            break;
                        case "RED":
                            boardscontinue = await TemplateManager.GetFile("Board_Cont_Red.pdf");
                            break;
                        default:
                            boardscontinue = await TemplateManager.GetFile("Board_Cont_Green.pdf");
                            break;
                    }
                    slo.Y = 111;
                    document.AppendFile(boardscontinue);
                    boardscontinue.Dispose();
                }
                else
                {
                    if (isContinuation == true)
                    {
                        // On the first row drawn in continuation mode, a continuation template is
                        // appended only when PageNo is 0, and PageNo is left unchanged. The flag
                        // is set again after each new page, so this check runs again on the next
                        // row.
                        if (isFirstContinuationEntry) { isFirstContinuationEntry = false; if (PageNo == 0) { Stream boardscontinue; switch (PDF_COLOR) { case "BLUE": boardscontinue = await TemplateManager.GetFile("Board_Cont_Blue.pdf"); break; case "PURPLE": boardscontinue = await TemplateManager.GetFile("Board_Cont_Purple.pdf"); break; case "RED": boardscontinue = await TemplateManager.GetFile("Board_Cont_Red.pdf"); break; default: boardscontinue = await TemplateManager.GetFile("Board_Cont_Green.pdf"); break; } document.AppendFile(boardscontinue); boardscontinue.Dispose(); } }
                        // Continuation pages break with a strict >, so a row ending exactly at 545
                        // still fits.
                        if ((slo.Y + rowheight) > continuationPageDepth && isContinuation == true)
                        {
                            isFirstContinuationEntry = true;
                            PageNo++;
                            Stream boardscontinue;
                            switch (PDF_COLOR)
                            {
                                case "BLUE":
                                    boardscontinue = await TemplateManager.GetFile("Board_Cont_Blue.pdf");
                                    break;
                                case "PURPLE":
                                    boardscontinue = await TemplateManager.GetFile("Board_Cont_Purple.pdf");
                                    break;
                                case "RED":
                                    boardscontinue = await TemplateManager.GetFile("Board_Cont_Red.pdf");
                                    break;
                                default:
                                    boardscontinue = await TemplateManager.GetFile("Board_Cont_Green.pdf");
                                    break;
                            }
                            slo.Y = 111;
                            document.AppendFile(boardscontinue);
                            boardscontinue.Dispose();
                        }

                    }

                }
                // The row is drawn 6 points below slo.Y. Y then moves down by the row height, and
                // a 0.5-wide light-grey rule at the same 6-point offset spans X 18 to 828 to close
                // off the row.
                DrawBoardsRow(slo.Y + 6, item, rowheight, printTests);
                PdfPen p22 = new PdfPen(new PdfRgbColor(Convert.ToByte(220), Convert.ToByte(220), Convert.ToByte(220)), 1);
                p22.Width = 0.5;

                slo.Y += rowheight;

                PdfPoint po1 = new PdfPoint(18, slo.Y + 6);
                PdfPoint po2 = new PdfPoint(828, slo.Y + 6);
                document.Pages[PageNo].Graphics.DrawLine(p22, po1, po2);
            }
        }


    }
}
