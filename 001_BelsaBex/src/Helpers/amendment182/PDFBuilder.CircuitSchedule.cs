/*
 * Renders the circuit-details pages of a certificate PDF. MakeCircuitPDF appends a page from the
 * CircuitDetails.pdf template, fills its header through PopulateCircuitHeaderInfo, and hands the
 * circuit list to MakeCircuitsBoard. MakeCircuitsBoard measures each row, appends more template
 * pages when the cursor would pass the page depth, and draws each row with DrawPortraitBoardsRow
 * with a grey rule under it. All drawing goes through shared state: slo holds position, size,
 * alignment and wrapping, sao holds font and brush, and PageNo picks the page that lines and
 * rectangles go to, so each method depends on the values the previous one left. DrawBoardsRow lays
 * out a wider row with test-result columns and restores that shared state when it finishes.
 */
using AutoMapper;
using BelsaBex.Models;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics;
using System.Diagnostics.Tracing;
using System.Data;

namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Draws one circuit row on a wide layout whose columns run past X 800: the reference, the
        /// designation, then the cable and protective-device columns when ShowControl is set, and
        /// the test results only when printTests is also set. Text is centred in each column, and
        /// the row's baseline is placed at y + maxRowHeight/1.5, so y 207 and height 15 give 217.
        /// </summary>
        void DrawBoardsRow(double y, circuit circuit, double maxRowHeight, bool printTests)
        {
            // The incoming y is kept so the designation can be pinned near the row top and so
            // slo.Y can be handed back unchanged at the end.
            double oldY = y;
            
            slo.Y = y;
            slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
            sao.Font = boardsSmallHelvetica;
            slo.X = 20;
            slo.Width = 25;
            slo.Y = slo.Y + (maxRowHeight/1.5);

            // A custom reference takes precedence. Otherwise the reference is the number and phase
            // joined by a slash, so 3 and "L1" give "3/L1", and a circuit whose designation is
            // "spacer" in any letter case gets no reference at all.
            if(!string.IsNullOrEmpty(circuit.custom_ref))
            {
                DrawCircuitString(circuit.custom_ref);
            }
            else if(circuit.designation?.ToLower() != "spacer")
            {
                DrawCircuitString(circuit.number.ToString()+ "/"+ circuit.phase);
            }

            slo.X = 47;
            slo.Width = 105;
            slo.Height = 30;
            // Long designations may wrap inside the 105-wide column rather than overflow it.
            slo.ForceLongWordsWrap = true;

            // textY records the baseline that every later column shares, because the designation
            // step moves slo.Y temporarily.
            double textY = slo.Y;
            if (circuit!= null)
            {
                double layoutTextY = slo.Y;
                // For rows taller than 5, the designation starts at the row top plus 3 instead of
                // at the shared baseline, so wrapped lines grow downward inside the row;
                // layoutTextY puts the baseline back afterwards.
                if (maxRowHeight > 5)
                {
                    slo.Y = oldY + 3;
                }
                // This check is case-sensitive, unlike the "spacer" check above, so only the
                // upper-case "SPACER" suppresses the designation text.
                if(circuit.designation != "SPACER")
                {
                    DrawCircuitString(circuit.designation);
                }
                slo.Y = layoutTextY;
              
            }
            else
            {
                DrawCircuitString("");
            }
            // Wrapping is switched off again so the narrow numeric columns that follow are not
            // broken mid-word.
            slo.ForceLongWordsWrap = false;

            slo.Y = textY;

            // Without ShowControl only the reference and designation are drawn. The X positions
            // below are fixed column offsets, and Width is changed only where a column is wider or
            // narrower than the one before it.
            if(circuit.ShowControl)
            {
                slo.X = 155;
                slo.Width = 18;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.wiring_type);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 175;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.ref_method);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 196;
                slo.Width = 22;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.no_points);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 220;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.csa_live);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 245;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.csa_cpc);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 269;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.max_disc);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 294;
                slo.Width = 61;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.OverCurrentDevicePrint);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 357;
                slo.Width = 18;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.ProtectiveRating);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 377;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.overcurrent_capacity);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 399;
                slo.Width = 61 ;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.RCDDevicePrint);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 443;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.operating_current);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 464;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.rcd_rating);
                }
                else
                {
                    DrawCircuitString("");
                }
                slo.X = 485;

                if (circuit != null)
                {
                    DrawCircuitString(circuit.max_zs);
                }
                else
                {
                    DrawCircuitString("");
                }

                // Test-result columns are drawn only when the caller asks for them.
                if (printTests)
                {
                    slo.X = 527;
                    slo.Width = 27;

                    if (circuit != null)
                    {
                        DrawCircuitString(circuit.circuit_r1);
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 554;

                    if (circuit != null)
                    {
                        DrawCircuitString(circuit.circuit_rn);
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 582;

                    if (circuit != null)
                    {
                        DrawCircuitString(circuit.circuit_r2);
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 609;

                    if (circuit != null)
                    {
                        DrawCircuitString(circuit.circuits_r1r2);
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 634;

                    if (circuit != null)
                    {
                        DrawCircuitString(circuit.circuits_r2);
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 661;
                    slo.Width = 23;

                    // live_live, live_earth and earth_fault share one rule: a null value draws
                    // empty text, a value equal to "FAIL" in any case is drawn in red bold, and
                    // anything else is drawn as is.
                    if (circuit != null)
                    {
                        if(circuit.live_live != null)
                        {
                            if(circuit.live_live.ToUpper() == "FAIL")
                            {
                                DrawRedBoldString(circuit.live_live);
                            }
                            else
                            {                                                                
                                DrawCircuitString(circuit.live_live);
                            }
                        } 
                        else
                        {
                            DrawCircuitString("");
                        }
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 683;

                    if (circuit != null)
                    {
                        if (circuit.live_earth != null)
                        {
                            if (circuit.live_earth.ToUpper() == "FAIL")
                            {
                                DrawRedBoldString(circuit.live_earth);
                            }
                            else
                            {                                
                                DrawCircuitString(circuit.live_earth);
                            }
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 708;

                    if (circuit != null)
                    {
                        DrawCircuitString(circuit.test_voltage);
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    // The polarity cell uses a 15-unit box, and Height is then set to 10 for the
                    // cells after it.
                    slo.X = 732;
                    slo.Width = 15;
                    slo.Height = 15;

                    if (circuit != null)
                    {
                        // "Yes" and "No" are replaced by an 8-by-8 tick or cross, placed 4 left of
                        // and 3 above the cell origin; any other polarity value is printed as
                        // text.
                        if (circuit.polarity == "Yes")
                        {
                            DrawTick(slo.X - 4, slo.Y - 3, 8, 8, true, true);
                        }
                        else if (circuit.polarity == "No")
                        {
                            DrawCross(slo.X - 4, slo.Y - 3, 8, 8, true, true);
                        }
                        else
                        {
                            DrawCircuitString(circuit.polarity);
                        }
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.Height = 10;
                    slo.X = 745;
                    slo.Width = 24;

                    if (circuit != null)
                    {
                        if (circuit.earth_fault != null)
                        {
                            if (circuit.earth_fault.ToUpper() == "FAIL")
                            {
                                DrawRedBoldString(circuit.earth_fault);
                            }
                            else
                            {                                
                                DrawCircuitString(circuit.earth_fault);
                            }
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 765;
                    slo.Width = 19;

                    if (circuit != null)
                    {
                        DrawCircuitString(circuit.disc_time);
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 785;

                    if (circuit != null)
                    {
                        // "Yes" prints PASS in the green brush, which is swapped into sao only for
                        // this one call and then replaced by the previous brush so later text
                        // keeps its colour. "No" prints a red bold FAIL, and other values are
                        // printed unchanged. The AFDD column below follows the same rule.
                        if (circuit.test_button == "Yes")
                        {                            
                            var temp = sao.Brush;
                            sao.Brush = greenBrush;
                            DrawCircuitString("PASS");
                            sao.Brush = temp;
                        }
                        else if (circuit.test_button == "No")
                        {
                            DrawRedBoldString("FAIL");
                        }
                        else
                        {
                            DrawCircuitString(circuit.test_button);
                        }
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                    slo.X = 803;
                    slo.Width = 25;

                    if (circuit != null)
                    {
                        if (circuit.afdd_test == "Yes")
                        {
                            var temp = sao.Brush;
                            sao.Brush = greenBrush;
                            DrawCircuitString("PASS");
                            sao.Brush = temp;
                        }
                        else if (circuit.afdd_test == "No")
                        {
                            DrawRedBoldString("FAIL");
                        }
                        else
                        {
                            DrawCircuitString(circuit.afdd_test);
                        }
                    }
                    else
                    {
                        DrawCircuitString("");
                    }
                }
            }
            
            // Font, alignment and Y are set back to helvetica, left alignment and the original y,
            // so the caller's cursor and text style are as they were before the row.
            sao.Font = helvetica;
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.Y = oldY;
        }

        /// <summary>
        /// Starts the circuit section: it sets the cursor, appends one template page, fills its
        /// header and draws the circuits. MakeCircuitsBoard is called with startWithContinuation
        /// and printTests both false, so the header filled here serves the first page and its rows.
        /// </summary>
        private async Task MakeCircuitPDF(List<circuit> circuits, bool printTests, certificate certificate, board board)
        {
            slo.Y = 202;
            // The template stream is disposed only after AppendFile has been called with it.
            Stream s = await TemplateManager.GetFile("CircuitDetails.pdf");
            document.AppendFile(s);
            s.Dispose();
            // The header is filled using the current PageNo, which PopulateCircuitHeaderInfo
            // stores before drawing.
            PopulateCircuitHeaderInfo(certificate, board, PageNo);
            await MakeCircuitsBoard(false, circuits, false, certificate, board);
        }

        /// <summary>
        /// Fills the header of a circuit-details page: the supply source and rating, the board
        /// location, the client and installation addresses, and then the coloured title band. It
        /// stores PageNum in PageNo first because DrawColoredRectangle draws on
        /// document.Pages[PageNo].
        /// </summary>
        private void PopulateCircuitHeaderInfo(certificate certificate, board board, int PageNum)
        {
            PageNo = PageNum;

            slo.X = 76;
            slo.Y = 50;
            slo.Width = 140;

            // Only a saved board (id above 0) with a SupplyCircuit gets real supply-source text. A
            // supply circuit on another board is looked up in the database and shown as
            // "designation, PhaseLine"; if that board is not found, the designation is null and
            // the text starts with ", ". A board_id of 0 shows the supply's custom_ref instead,
            // and a supply circuit on this same board draws nothing.
            if (board.id > 0)
            {
                if (board.SupplyCircuit != null)
                {
                    if (board.SupplyCircuit.board_id != 0)
                    {
                        if(board.SupplyCircuit.board_id != board.id)
                        {
                            var sourceboard = AppSettings.Database.Table<board>().Where(c => c.id == board.SupplyCircuit.board_id).FirstOrDefault();

                            DrawString(sourceboard?.designation + ", " + board.SupplyCircuit.PhaseLine);
                        }
                    }
                    else
                    {
                        DrawString(board.SupplyCircuit.custom_ref);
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


            // The rating is printed whenever a supply circuit exists, without the id check used
            // for the source.
            slo.X = 250;
            slo.Y = 50;
            if (board.SupplyCircuit != null)
            {
                DrawString(board.SupplyRating);
            }
            else
            {
                DrawString("N/A");
            }

            slo.X = 56;
            slo.Y = 72;
            slo.Width = 245;
            if (board.location != null)
            {
                DrawString(board.location);
            }
            else
            {
                DrawString("N/A");
            }

            // These coordinates are used only for the "N/A" fallback; a present client moves the
            // cursor to (20, 104).
            slo.X = 30;
            slo.Y = 150;
            slo.Width = 245;
            if (certificate.client != null)
            {
                slo.X = 20;
                slo.Y = 104;
                // Address parts are joined with ", ". The leading separator is trimmed only inside
                // the address3 branch: address1 empty, address2 "A" and address3 "B" give ", A,
                // B", which is trimmed to "A, B".
                string address = "";
                address = certificate.client.address1;
                if (!string.IsNullOrEmpty(certificate.client.address2))
                {
                    address += ", " + certificate.client.address2;
                }
                if (!string.IsNullOrEmpty(certificate.client.address3))
                {
                    address += ", " + certificate.client.address3;                    
                    if (address.StartsWith(", "))
                    {
                        address = address.Substring(2);
                    }
                }              
                DrawString(address);

                string towncounty = "";
                string postcode = "";                
                // A county is put in front of the postcode on the same line, so county "Kent" and
                // postcode "AB1" give "Kent, AB1".
                if (string.IsNullOrEmpty(certificate.client.county))
                {
                    postcode = certificate.client.postcode;
                }
                else
                {
                    postcode = certificate.client.county + ", " + certificate.client.postcode;
                }


                    towncounty = certificate.client.town; 
                              

                // An empty postcode line becomes a single space, so a line is still drawn.
                if (string.IsNullOrEmpty(postcode))
                {
                    postcode = " ";
                }
                if (string.IsNullOrEmpty(postcode))
                {
                    towncounty = postcode;
                    postcode = " ";
                }
                // With no town, the postcode line moves up into the town slot at Y 114 and the
                // lower line becomes a space. For example, town empty, county "Kent" and postcode
                // "AB1" print "Kent, AB1" at 114 and a space at 124.
                if (string.IsNullOrEmpty(towncounty))
                {
                    address = towncounty;
                    towncounty = postcode;
                    postcode = " ";
                }
                // The three address lines sit 10 units apart, at 104, 114 and 124.
                slo.Y = 114;
                DrawString(towncounty);
                slo.Y = 124;
                DrawString(postcode);
            }
            else
            {
                DrawString("N/A");
            }

            slo.X = 314;
            slo.Y = 104;

            // When the client is the installation, the installation box only says "As Client".
            // Otherwise the installation address is laid out with the same joining and
            // line-shifting rules as the client's, in a 200-wide box at X 314.
            if (certificate.ClientIsInstallationBool)
            {
                DrawString("As Client");
            }
            else
            {
                if (certificate.installation != null)
                {
                    slo.Width = 200;
                    string address = "";
                    address = certificate.installation.address1;
                    if (!string.IsNullOrEmpty(certificate.installation.address2))
                    {
                        address += ", " + certificate.installation.address2;
                    }
                    if (!string.IsNullOrEmpty(certificate.installation.address3))
                    {
                        address += ", " + certificate.installation.address3;
                        if (address.StartsWith(", "))
                        {
                            address = address.Substring(2);
                        }
                    }
                    DrawString(address);

                    string towncounty = "";
                    string postcode = "";
                    if (string.IsNullOrEmpty(certificate.installation.county))
                    {
                        postcode = certificate.installation.postcode;
                    }
                    else
                    {
                        postcode = certificate.installation.county + ", " + certificate.installation.postcode;
                    }


                    towncounty =  certificate.installation.town;


                    if (string.IsNullOrEmpty(postcode))
                    {
                        postcode = " ";
                    }
                    if (string.IsNullOrEmpty(postcode))
                    {
                        towncounty = postcode;
                        postcode = " ";
                    }
                    if (string.IsNullOrEmpty(towncounty))
                    {
                        address = towncounty;
                        towncounty = postcode;
                        postcode = " ";
                    }
                    slo.Y = 114;
                    DrawString(towncounty);
                    slo.Y = 124;
                    DrawString(postcode);
                }
                else
                {
                    DrawString("N/A");
                }
            }


            // The band is first filled with the default green (127, 166, 33) inside a 1-unit black
            // outline. The rectangle works out to X 16.45, Y 140.1, width 559.3 and height 26.9.
            PdfColor black = PdfRgbColor.Black;
            PdfColor PDFColor = new PdfRgbColor(System.Convert.ToByte(127), System.Convert.ToByte(166), System.Convert.ToByte(33));
            
            DrawColoredRectangle(black, PDFColor, 49.35f / 3, 420.3f / 3, 1677.9f / 3, 80.7f / 3);
            // For "BLUE", "PURPLE" or "RED", the same rectangle is drawn again in that colour over
            // the green; any other PDF_COLOR value, including null, leaves the band green.
            switch (PDF_COLOR)
            {
                case "BLUE":
                    PdfColor blueColor = new PdfRgbColor(System.Convert.ToByte(0), System.Convert.ToByte(128), System.Convert.ToByte(255));
                    DrawColoredRectangle(black, blueColor, 49.35f / 3, 420.3f / 3, 1677.9f / 3, 80.7f / 3);
                    break;
                case "PURPLE":
                    PdfColor purpleColour = new PdfRgbColor(System.Convert.ToByte(102), System.Convert.ToByte(0), System.Convert.ToByte(153));                    
                    DrawColoredRectangle(black, purpleColour, 49.35f / 3, 420.3f / 3, 1677.9f / 3, 80.7f / 3);
                    break;
                case "RED":
                    PdfColor redColour = new PdfRgbColor(System.Convert.ToByte(255), System.Convert.ToByte(0), System.Convert.ToByte(0));
                    DrawColoredRectangle(black, redColour, 49.35f / 3, 420.3f / 3, 1677.9f / 3, 80.7f / 3);
                    break;
            }

            // The title is drawn at Y 150, inside the band that spans Y 140.1 to 167.
            slo.X = 250;
            slo.Y = 150;
            DrawBoldCircuitHeader("CIRCUIT DETAILS");            

        }

        /// <summary>
        /// Lays the circuits out top to bottom from Y 207, starting a new page when the next row
        /// would pass a depth of 750. Each row's height is measured before it is drawn. A page
        /// break appends a new template page, increments PageNo, refills the header and resets the
        /// cursor to 207, and after each row a hairline is drawn beneath it on the current page.
        /// </summary>
        private async Task MakeCircuitsBoard(bool startWithContinuation, List<circuit> circuits, bool printTests, certificate certificate, board board)
        {           
                     
            int firstPageDepth = 750;
            int continuationPageDepth = 750;
            

            // isContinuation stays false while rows still fit on the starting page; once it is set
            // it is never cleared, so the second branch below handles every later row.
            // isFirstContinuationEntry marks the first row handled after a continuation begins.
            bool isContinuation = startWithContinuation;
            bool isFirstContinuationEntry = true;
            slo.Y = 207;
            foreach (var item in circuits)
            {
                // Row height is the wrapped height of the designation in the 105-wide column. When
                // the designation is empty, "Item" is measured instead, so a blank row still has
                // one line of height.
                double rowheight = PdfTextEngine.GetStringHeight(!string.IsNullOrEmpty(item.designation) ? item.designation:"Item", boardsSmallHelvetica, 105, true);
                // The starting page breaks when the row would reach the depth (>=): a cursor of
                // 740 plus a height of 12 gives 752. The row that triggers the break is drawn at
                // the top of the new page and skips the continuation branch on this pass.
                if(slo.Y + rowheight >= firstPageDepth && !isContinuation)
                {
                    isContinuation = true;
                    PageNo++;
                    Stream s = await TemplateManager.GetFile("CircuitDetails.pdf");
                    document.AppendFile(s);
                    // Alignment is reset to left and top before the header is filled, because the
                    // previous row left it centred and middle-aligned.
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    slo.VerticalAlign = PdfStringVerticalAlign.Top;
                    PopulateCircuitHeaderInfo(certificate, board, PageNo);                    
                    slo.Y = 207;
                    s.Dispose();
                }
                else if(isContinuation)
                {
                    if (isFirstContinuationEntry)
                    {
                        isFirstContinuationEntry = false;
                        // On the first continuation row, and on the first row after each
                        // continuation page break, a bare template page with no header is
                        // appended, but only while PageNo is 0.
                        if (PageNo == 0)
                        {                           
                            Stream s = await TemplateManager.GetFile("CircuitDetails.pdf");
                            document.AppendFile(s);
                            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                            slo.VerticalAlign = PdfStringVerticalAlign.Top;
                            s.Dispose();

                        }
                    }
                     
                    // Continuation pages break only when the row would go past the depth (>), so a
                    // row ending exactly at 750 still fits here but not on the starting page.
                    if(slo.Y + rowheight > continuationPageDepth && isContinuation == true)
                    {
                        // Resetting this flag makes the next row repeat the PageNo-0 check above.
                        isFirstContinuationEntry = true;
                        PageNo++;
                        Stream s = await TemplateManager.GetFile("CircuitDetails.pdf");
                        document.AppendFile(s);
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        slo.VerticalAlign = PdfStringVerticalAlign.Top;
                        PopulateCircuitHeaderInfo(certificate, board, PageNo);
                        slo.Y = 207;
                        s.Dispose();
                    }
                }
                // DrawPortraitBoardsRow leaves slo.Y at its adjusted baseline, and rowheight is
                // added to that, so the cursor moves by more than the row height. For a height of
                // 12 the row returns y + 25.67, and the next row starts at y + 37.67.
                DrawPortraitBoardsRow(slo.Y, item, rowheight, printTests);
                // The pen is created with width 1 and then narrowed to 0.5, in light grey (220,
                // 220, 220).
                PdfPen Hairline = new PdfPen(new PdfRgbColor(220, 220, 220), 1);
                Hairline.Width = 0.5f;
                slo.Y += rowheight;
                // The rule runs from X 17 to 575.2, 27 below the new cursor, on
                // document.Pages[PageNo], so PageNo must point at the page the row was drawn on.
                PdfPoint pt1 = new PdfPoint(17, slo.Y + 27);
                PdfPoint pt2 = new PdfPoint(575.2f, slo.Y + 27);
                document.Pages[PageNo].Graphics.DrawLine(Hairline, pt1, pt2);
            }
        }


        /// <summary>
        /// Draws one circuit row in the narrower layout used by MakeCircuitsBoard: the reference,
        /// the designation and, when ShowControl is set, the cable and protective-device columns,
        /// all in the large string style. printTests is accepted, but no test columns are drawn.
        /// The baseline is picked from the row-height bands below and then moved down by
        /// maxRowHeight/0.45.
        /// </summary>
        void DrawPortraitBoardsRow(double y, circuit circuit, double maxRowHeight, bool printTests)
        {
            double oldY = y;
                    
            // Every branch of the chain below replaces this value, placing the baseline relative
            // to oldY by band: 25 and over gives -31, 20 to under 25 gives -22, 15 to under 20
            // gives -10, 10 to under 15 gives -1, and under 10 gives +11.
            slo.Y = y + 9;
            if (maxRowHeight >= 25)
            {
                slo.Y = oldY - 31;
            }
            else if (maxRowHeight >= 20)
            {
                slo.Y = oldY - 22;
            }
            else if (maxRowHeight >= 15)
            {
                slo.Y = oldY - 10;
            }
            else if (maxRowHeight >= 10)
            {
                slo.Y = oldY - 1;
            }
            else
            {
                slo.Y = oldY + 11;
            }
            // The text box is 30 taller than the row, and text is centred vertically in it.
            slo.Height = maxRowHeight + 30;
            slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
            slo.VerticalAlign = PdfStringVerticalAlign.Middle;
            sao.Font = boardsSmallHelvetica;
            slo.X = 43;
            slo.Width = 25;
            // The extra offset grows with the row. A height of 12 adds about 26.67, so with the -1
            // band the baseline ends at y + 25.67; a height of 25 adds about 55.56 and lands at y
            // + 24.56.
            slo.Y = slo.Y + (maxRowHeight/0.45);

            // The reference uses the same precedence as in DrawBoardsRow: custom_ref first,
            // otherwise number/phase unless the designation is "spacer" in any case.
            if (!string.IsNullOrEmpty(circuit.custom_ref))
            {
                DrawCircuitLargeString(circuit.custom_ref);
            }
            else if (circuit.designation?.ToLower() != "spacer")
            {
                DrawCircuitLargeString(circuit.number.ToString() + "/" + circuit.phase);
            }
                        
            slo.X = 108;
            slo.Width = 110;            
            slo.ForceLongWordsWrap = true;                               

            // textY is the baseline shared by the designation and all later columns. The method
            // ends with slo.Y set to it, and that is the cursor MakeCircuitsBoard then advances.
            double textY = slo.Y;
            if (circuit != null)
            {
                double layoutTextY = slo.Y;
                if (maxRowHeight > 5)
                {
                    slo.Y = textY;
                }
                // Only the upper-case "SPACER" is skipped here, because this comparison is
                // case-sensitive.
                if (circuit.designation != "SPACER")
                {
                    DrawCircuitLargeString(circuit.designation);
                }
                slo.Y = layoutTextY;

            }
            else
            {
                DrawCircuitLargeString("");
            }
            // Wrapping is turned off before the narrow numeric columns.
            slo.ForceLongWordsWrap = false;

            slo.Y = textY;

            // The columns below use fixed X positions for this narrower layout. Width carries over
            // from one column to the next and changes only at the 61-wide device columns and where
            // narrower columns follow them. Font and both alignments are left as set here when the
            // method returns.
            if (circuit.ShowControl)
            {
                slo.X = 229.5;
                slo.Width = 18;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.wiring_type);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 249;
                                
                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.ref_method);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 267.5;
                slo.Width = 25;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.no_points);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 292.5;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.csa_live);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 317;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.csa_cpc);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 341;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.max_disc);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 367.5;
                slo.Width = 61;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.OverCurrentDevicePrint);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 430;
                slo.Width = 18;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.ProtectiveRating);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 452;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.overcurrent_capacity);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 474;
                slo.Width = 61;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.RCDDevicePrint);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 517.5;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.operating_current);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
                slo.X = 537;

                if (circuit != null)
                {
                    DrawCircuitLargeString(circuit.rcd_rating);
                }
                else
                {
                    DrawCircuitLargeString("");
                }
            }            
        }

        /// <summary>
        /// Draws a filled, outlined rectangle on the page at PageNo. The fill is drawn first, 0.5
        /// smaller in width and height, and the 1-unit outline is then drawn at full size on top of
        /// it so the fill does not cover the border.
        /// </summary>
        void DrawColoredRectangle(PdfColor outlineColor, PdfColor fillColor, float x, float y, float width, float height)
        {
            PdfPen boxPen = new PdfPen(outlineColor, 1);
            PdfBrush boxBrush = new PdfBrush(fillColor);
            document.Pages[PageNo].Graphics.DrawRectangle(boxBrush, x, y, width - 0.5, height - 0.5);
            document.Pages[PageNo].Graphics.DrawRectangle(boxPen, x, y, width, height);
        }
    }
}
