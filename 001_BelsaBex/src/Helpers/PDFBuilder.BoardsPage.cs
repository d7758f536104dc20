/*
 * Renders one PDF section per board of a certificate. For each board it appends a colour-specific
 * main template page and fills in the board header, the test results, comments and signature
 * block, and the first 16 circuit rows. Any further circuits go onto continuation templates that
 * hold 31 rows each. Positions go through the shared slo box (X, Y, Width, Height, alignment,
 * wrapping) and the sao text style, so each value is drawn after setting the box it lands in.
 * Drawing targets document.Pages[PageNo], which must be advanced each time a template page starts
 * being filled, and the local DrawBoardsRow lays out a single circuit row on either kind of page.
 */
using System;
using System.IO;
using System.Linq;
using BelsaBex.Models;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Walks certificate.boards in order and produces at least one page per board. customBrush
        /// colours the "Circuit Details" headings, while the y argument is assigned to slo.Y and
        /// then replaced by fixed coordinates before anything is drawn.
        /// </summary>
        public void DrawBoardsPage(double y, certificate certificate, PdfBrush customBrush)
        {
            // One-based board counter, used only to label the vulnerable-circuits continuation
            // title, so the second board reads "(Board 2)".
            int boardIndex = 0;
            foreach (var item in certificate.boards)
            {
                // PageNo is advanced before the template is appended so that it indexes the page
                // about to be filled; every later document.Pages[PageNo] call on this board
                // depends on that.
                PageNo++;
                boardIndex++;
                // PDF_COLOR picks the template variant: "BLUE", "PURPLE" and "RED" map to their
                // own templates, and any other value, including null, keeps the default BoardMain.
                string pageUrl = PDFTemplates.BoardMain;
                switch (PDF_COLOR)
                {
                    case "BLUE":
                        pageUrl = PDFTemplates.BoardMainBlue;
                        break;
                    case "PURPLE":
                        pageUrl = PDFTemplates.BoardMainPurple;
                        break;
                    case "RED":
                        pageUrl = PDFTemplates.BoardMainRed;
                        break;
                }
                // The template is stored as Base64 text, decoded into a byte stream and appended
                // as a whole page, onto which all the following coordinates draw.
                var elecInspectionStreamForApennd = new MemoryStream(Convert.FromBase64String(pageUrl));

                document.AppendFile(elecInspectionStreamForApennd);
                slo.Y = y;

                // Board location box, 204 wide by 34 high, tall enough for wrapped text. Later
                // boxes reuse whatever slo fields they do not reset, so a Height set here stays in
                // effect until changed again.
                slo.X = 33;
                slo.Y = 49;
                slo.Width = 204;
                slo.Height = 34;
                if (item != null)
                {
                    // Blank fields are drawn through DrawString("") rather than skipped, so every
                    // slot on the template is handled the same way.
                    DrawString(item.location);
                }
                else
                {
                    DrawString("");
                }
                // Designation keeps the previous Height of 34 until it is set to 10 below.
                slo.X = 101;
                slo.Y = 84;
                slo.Width = 130;
                slo.Height = 10;
                if (item != null)
                {
                    DrawString(item.designation);
                }
                else
                {
                    DrawString("");
                }
                // Supply source box; its Height stays at 10 from the designation field.
                slo.X = 269;
                slo.Y = 60;
                slo.Width = 169;
                item.LoadSupplyCircuit();
                // Three outcomes. If the supplying circuit belongs to a board, the output is
                // "board designation, circuit ref". If the circuit exists without a board id, only
                // its custom_ref is printed. Otherwise the box is left blank. A supply_from of 0
                // or less counts as no supply source.
                if (item != null && item.supply_from > 0 && item.SupplyCircuit != null && item.SupplyCircuit.board_id > 0)
                {
                    string ref_name = "";
                    // A custom reference overrides the numbered form. Without one, circuit 3 on
                    // phase "L1" becomes "3/L1".
                    if (!string.IsNullOrEmpty(item.SupplyCircuit.custom_ref))
                    {
                        ref_name = item.SupplyCircuit.custom_ref;
                    }
                    else
                    {
                        ref_name = item.SupplyCircuit.number.ToString() + "/" + item.SupplyCircuit.phase;
                    }
                    // If Board is null the null-conditional yields null, which string
                    // concatenation treats as empty, giving ", 3/L1" instead of throwing.
                    DrawString(item.SupplyCircuit.Board?.designation + ", " + ref_name);
                }
                else if (item != null && item.supply_from > 0 && item.SupplyCircuit != null)
                {
                    DrawString(item.SupplyCircuit.custom_ref);
                }
                else
                {
                    DrawString("");
                }
                // Phase count and nominal voltage share the Y of 60 set for the supply source and
                // change only X and Width.
                slo.X = 508;
                slo.Width = 20;
                if (item != null)
                {
                    DrawString(item.no_phases);
                }
                else
                {
                    DrawString("");
                }
                slo.X = 617;
                slo.Width = 40;
                if (item != null)
                {
                    DrawString(item.NomVoltages);
                }
                else
                {
                    DrawString("");
                }
                // Supply device and rating sit on the lower header line at Y 84. An empty string
                // is routed through the same blank branch as a null item.
                slo.X = 445;
                slo.Y = 84;
                slo.Width = 110;
                if (item != null && !string.IsNullOrEmpty(item.supply_device))
                {
                    DrawString(item.supply_device);
                }
                else
                {
                    DrawString("");
                }
                slo.X = 617;
                slo.Width = 40;
                if (item != null && !string.IsNullOrEmpty(item.supply_rating))
                {
                    DrawString(item.supply_rating);
                }
                else
                {
                    DrawString("");
                }
                // The RCD fields are stacked in one column: device at Y 40 and poles at Y 61 (with
                // X moved to 751), then rating at Y 84 keeping X 751 with a wider box.
                slo.X = 721;
                slo.Y = 40;
                slo.Width = 30;
                if (item != null)
                {
                    DrawString(item.rcd_device);
                }
                else
                {
                    DrawString("");
                }
                slo.Y = 61;
                slo.X = 751;
                if (item != null)
                {
                    DrawString(item.rcd_poles);
                }
                else
                {
                    DrawString("");
                }
                slo.Y = 84;
                slo.Width = 40;
                if (item != null)
                {
                    DrawString(item.rcd_rating);
                }
                else
                {
                    DrawString("");
                }
                //Details of circuits and Equipment
                document.Pages[PageNo].Graphics.DrawString("Circuit Details", titleHelvetica, customBrush, 35, 119);

                // Free-text wiring type sits beside the "Circuit Details" heading drawn just
                // above; continuation pages repeat it at Y 30.
                slo.X = 553;
                slo.Y = 120;
                slo.Width = 250;
                if (item != null)
                {
                    DrawString(item.wiring_type_others);
                }
                else
                {
                    DrawString("");
                }


                //zs value
                slo.X = 48;
                // Zs and prospective fault current share a column, 23 points apart vertically (486
                // and 509).
                slo.Y = 486;
                slo.Width = 59;
                if (item != null)
                {
                    DrawString(item.zs);
                }
                else
                {
                    DrawString("");
                }
                slo.Y = 509;
                if (item != null)
                {
                    DrawString(item.ipf);
                }
                else
                {
                    DrawString("");
                }
                //disc time value
                slo.X = 221;
                // Disconnection time values use the same two rows as Zs and ipf, in a narrower
                // column at X 221.
                slo.Y = 486;
                slo.Width = 35;
                if (item != null)
                {
                    DrawString(item.disc_time);
                }
                else
                {
                    DrawString("");
                }
                slo.Y = 509;
                if (item != null)
                {
                    DrawString(item.disc_time5);
                }
                else
                {
                    DrawString("");
                }
                //Supply polarity Confirmed
                slo.Height = 20;
                // The Height of 20 set just above applies to the later boxes until the comments
                // section resets it to 10. "Yes" gives a tick and "No" a cross, while any other
                // text, including null, prints "N/A". The matching is case-sensitive.
                if (item != null)
                {
                    if (item.supply_polarity == "Yes")
                    {
                        // DrawTick and DrawCross take explicit coordinates and size (15 by 15 at
                        // 102, 527) instead of reading slo. The "N/A" text is drawn directly on
                        // the page 4 points lower so that it lines up visually with the symbols.
                        DrawTick(102, 527, 15, 15, true, false);
                    }
                    else if (item.supply_polarity == "No")
                    {
                        DrawCross(102, 527, 15, 15, true, false);
                    }
                    else
                    {
                        document.Pages[PageNo].Graphics.DrawString("N/A", helvetica, brush, 102, 531);
                    }
                }
                else
                {
                    document.Pages[PageNo].Graphics.DrawString("N/A", helvetica, brush, 102, 531);
                }
                //Phase Sequence Confirmed
                if (item != null)
                {
                    // Phase sequence adds a fourth outcome: "LIM" is printed literally in bold at
                    // X 235, slightly left of the tick position, and anything else falls back to
                    // "N/A".
                    if (item.phase_sequence == "Yes")
                    {
                        DrawTick(237, 527, 15, 15, true, false);
                    }
                    else if (item.phase_sequence == "No")
                    {
                        DrawCross(237, 527, 15, 15, true, false);
                    }
                    else if (item.phase_sequence == "LIM")
                    {
                        document.Pages[PageNo].Graphics.DrawString("LIM", helveticaBold, brush, 235, 531);
                    }
                    else
                    {
                        document.Pages[PageNo].Graphics.DrawString("N/A", helvetica, brush, 235, 531);
                    }
                }
                else
                {
                    document.Pages[PageNo].Graphics.DrawString("N/A", helvetica, brush, 235, 531);
                }
                //Commnets
                slo.Height = 10;
                // Two columns of comment lines at Y 466, 487 and 508, first at X 340 and then at X
                // 503 with a narrower box. The electrode entry uses Y 507.
                slo.X = 340;
                slo.Y = 466;
                slo.Width = 110;
                if (item != null)
                {
                    DrawString(item.Multifunction);
                }
                else
                {
                    DrawString("");
                }
                slo.Y = 487;
                if (item != null)
                {
                    DrawString(item.EarthFault);
                }
                else
                {
                    DrawString("");
                }
                slo.Y = 508;
                if (item != null)
                {
                    DrawString(item.Resistance);
                }
                else
                {
                    DrawString("");
                }
                slo.X = 503;
                slo.Y = 466;
                slo.Width = 100;
                if (item != null)
                {
                    DrawString(item.Continuity);
                }
                else
                {
                    DrawString("");
                }
                slo.Y = 487;
                if (item != null)
                {
                    DrawString(item.RCD);
                }
                else
                {
                    DrawString("");
                }
                slo.Y = 507;
                if (item != null)
                {
                    DrawString(item.Electrode);
                }
                else
                {
                    DrawString("");
                }

                //vulnerable circuits
                slo.X = 285;
                slo.Y = 536;
                slo.Width = 330;
                slo.Height = 20;
                if (item != null)
                {
                    // DrawStringWithPossibleContinuation receives the text, a title for any
                    // overflow with this board's number embedded, the value 20 and true. The box
                    // here is 330 wide by 20 high.
                    DrawStringWithPossibleContinuation(item.vulnerable, "Details of Circuits and/or Equipment Vulnerable to Damage (Board " + boardIndex.ToString() + ")", 20, true);
                }
                else
                {
                    DrawString("");
                }

                //signature
                if (item.engineer != null)
                {
                    // The signature image is drawn only when both a signature_url is set and
                    // signature_bytes are present. Each of the three fallback branches writes
                    // "N/A" at (682, 450) instead.
                    if (!string.IsNullOrEmpty(item.engineer.signature_url))
                    {
                        if (item.engineer.signature_bytes != null)
                        {
                            var elecsignature = new MemoryStream(item.engineer.signature_bytes);
                            try
                            {
                                // The bytes are first tried as PNG. Any exception sends them to
                                // the JPEG decoder, and the image is scaled into a fixed 135 by 39
                                // box.
                                var image = new PdfPngImage(elecsignature);
                                document.Pages[PageNo].Graphics.DrawImage(image, 682, 447, 135, 39);
                            }
                            catch
                            {
                                // The failed PNG attempt may have read from the stream, so it is
                                // rewound before the JPEG decoder reads the same bytes.
                                elecsignature.Position = 0;
                                var image = new PdfJpegImage(elecsignature);
                                document.Pages[PageNo].Graphics.DrawImage(image, 682, 447, 135, 39);
                            }
                        }
                        else
                        {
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
                }
                else
                {
                    slo.X = 682;
                    slo.Y = 450;
                    DrawString("N/A");
                }
                //Signee Name
                slo.X = 682;
                slo.Y = 499;
                slo.Width = 130;
                slo.Height = 10;
                if (item != null)
                {
                    if (item.engineer != null && item.engineer.name != null)
                    {
                        DrawString(item.engineer.name);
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
                //Signee Position
                slo.Y = 522;
                if (item != null)
                {
                    if (item.engineer != null && item.engineer.position != null)
                    {
                        DrawString(item.engineer.position);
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
                //Signed Date
                slo.X = 748;
                slo.Y = 546;
                slo.Width = 70;
                if (item != null)
                {
                    // Day/month/year with two-digit day and month, so 5 March 2024 prints as
                    // 05/03/2024.
                    DrawString(item.signed_date.ToString("dd/MM/yyyy"));
                }
                else
                {
                    DrawString("");
                }
                //all circuits
                int circuitsCount;
                // With no board item, the count falls back to 20, which the split below turns into
                // 16 rows plus one continuation page.
                if (item != null)
                {
                    circuitsCount = item.circuits.Count();
                }
                else
                {
                    circuitsCount = 20;
                }
                // Number of continuation pages needed for the circuits beyond the first 16; it
                // stays 0 when everything fits on the main page.
                double counrOfPageWithSameHeadings = 0;
                int reminingCircuitsCount = 0;
                // Starting baseline for circuit rows on the main page. Each row first adds
                // diffrenceInY, so the first row lands at 198 + 14 = 212.
                slo.Y = 198;
                // Row pitch, captured by the local function below. Because it is captured,
                // changing it to 14.2 later changes the spacing of every subsequent DrawBoardsRow
                // call.
                double diffrenceInY = 14;
                // Draws one circuit row at a baseline of y plus the current row pitch. It uses a
                // small font and centred text, and restores the font and left alignment on exit.
                // Each call in the loops passes in the current slo.Y, so each row's position
                // follows on from where the previous call left it.
                void DrawBoardsRow(double y, circuit circuit)
                {
                    slo.Y = y;
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                    sao.Font = boardsSmallHelvetica;
                    //circuit no.
                    slo.X = 20;
                    slo.Y = slo.Y + diffrenceInY;
                    slo.Width = 25;
                    // The reference column prefers custom_ref and otherwise prints number/phase.
                    // Rows whose designation is "spacer" in any letter case get no reference.
                    if (!string.IsNullOrEmpty(circuit.custom_ref))
                    {
                        DrawCircuitString(circuit.custom_ref);
                    }
                    else if (circuit.designation.ToLower() != "spacer")
                    {
                        DrawCircuitString(circuit.number.ToString() + "/" + circuit.phase);
                    }
                    //Circuit Description
                    slo.X = 47;
                    // The description box is 30 high and force-wraps long words so that a long
                    // designation breaks across lines inside the narrow 105 wide column.
                    slo.Width = 105;
                    slo.Height = 30;
                    slo.ForceLongWordsWrap = true;
                    // The Y is saved so that the upward nudge for long descriptions does not shift
                    // the rest of the row.
                    double prevYPos = slo.Y;

                    if (circuit != null)
                    {
                        // Descriptions over 38 characters are raised by 3 points so that their
                        // wrapped lines stay centred in the row, for example 212 becomes 209.
                        if (circuit.designation.Length > 38)
                        {
                            slo.Y -= 3;
                        }

                        // Only the exact uppercase "SPACER" is hidden here, whereas the reference
                        // column above matched "spacer" case-insensitively.
                        if (circuit.designation != "SPACER")
                        {
                            DrawCircuitString(circuit.designation);
                        }
                    }
                    else
                    {
                        DrawCircuitString("");
                    }

                    // Wrapping and Y are restored so that the following test columns draw at the
                    // original row baseline with normal wrapping.
                    slo.ForceLongWordsWrap = false;
                    slo.Y = prevYPos;
                    // Only show if ShowControl is true for circuit
                    if (circuit.ShowControl)
                    {
                        //wiring type
                        slo.X = 155;
                        // Narrow 18 wide cells are used for the short codes in wiring type and
                        // reference method; the Width carries over to the next column unless
                        // reset.
                        slo.Width = 18;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.wiring_type);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Ref method
                        slo.X = 175;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.ref_method);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //No of points
                        slo.X = 196;
                        // Points and both conductor sizes share a 22 wide cell, and the Width is
                        // reused by the maximum disconnection time column as well.
                        slo.Width = 22;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.no_points);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Live Csa
                        slo.X = 220;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.csa_live);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Csa Cpc
                        slo.X = 245;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.csa_cpc);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Max Disct
                        slo.X = 269;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.max_disc);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Over Current Device
                        slo.X = 294;
                        // The protective device name gets the widest cell in the row (61). Type
                        // and rating drop back to 18.
                        slo.Width = 61;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.ProtectiveDevice);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Type
                        slo.X = 357;
                        slo.Width = 18;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.ProtectiveType);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Rating
                        slo.X = 377;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.ProtectiveRating);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Load Capacity
                        slo.X = 399;
                        // Load capacity, operating current and maximum Zs share a 21 wide cell.
                        slo.Width = 21;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.overcurrent_capacity);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Operating Current
                        slo.X = 423;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.operating_current);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Max Zs
                        slo.X = 446;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.max_zs);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }

                        //r1
                        slo.X = 469;
                        // The resistance columns are 27 wide, and two X positions use half points
                        // (556.5 and 584.5) to centre within the template's grid.
                        slo.Width = 27;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.circuit_r1);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //rn
                        slo.X = 499;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.circuit_rn);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //r2
                        slo.X = 527;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.circuit_r2);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //r1+r2
                        slo.X = 556.5;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.circuits_r1r2);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //r2
                        slo.X = 584.5;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.circuits_r2);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }

                        //l-l
                        slo.X = 613;
                        slo.Width = 23;
                        if (circuit != null)
                        {
                            // An insulation value matching "FAIL" in any letter case is printed in
                            // red bold with its original text. Other values print normally, and
                            // null prints blank.
                            if (circuit.live_live != null)
                            {
                                if (circuit.live_live.ToUpper() == "FAIL")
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
                        //L_N
                        slo.X = 638;
                        if (circuit != null)
                        {
                            if (circuit.live_neutral != null)
                            {
                                if (circuit.live_neutral.ToUpper() == "FAIL")
                                {
                                    DrawRedBoldString(circuit.live_neutral);
                                }
                                else
                                {
                                    DrawCircuitString(circuit.live_neutral);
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
                        //L_e
                        slo.X = 663;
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
                        //Test voltage
                        slo.X = 688;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.test_voltage);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //polarity
                        slo.X = 713;
                        // The polarity cell grows to 15 high for the symbol. The tick or cross is
                        // 8 by 8 at 7 points right of and 2 points above the cell origin, so that
                        // it sits within the row's centred text line.
                        slo.Width = 15;
                        slo.Height = 15;
                        if (circuit != null)
                        {
                            if (circuit.polarity == "Yes")
                            {
                                DrawTick(slo.X + 7, slo.Y - 2, 8, 8, true, true);
                            }
                            else if (circuit.polarity == "No")
                            {
                                DrawCross(slo.X + 7, slo.Y - 2, 8, 8, true, true);
                            }
                            else
                            {
                                // Values other than "Yes" or "No", such as "N/A", are printed as
                                // text.
                                DrawCircuitString(circuit.polarity);
                            }
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //Ze
                        slo.Height = 10;
                        slo.X = 733;
                        slo.Width = 24;
                        if (circuit != null)
                        {
                            // The earth-fault cell applies the same case-insensitive FAIL
                            // highlighting as the insulation columns.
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
                        //Crct breaker
                        slo.X = 758;
                        slo.Width = 19;
                        if (circuit != null)
                        {
                            DrawCircuitString(circuit.disc_time);
                        }
                        else
                        {
                            DrawCircuitString("");
                        }
                        //RCD test button
                        slo.X = 780;
                        if (circuit != null)
                        {
                            // The RCD test button shows "Yes" as a green PASS and "No" as a red
                            // bold FAIL. Any other text appears unchanged.
                            if (circuit.test_button == "Yes")
                            {
                                // sao.Brush is swapped to green for one string and then put back,
                                // so later columns keep the previous text colour.
                                var tmpBrush = sao.Brush;
                                sao.Brush = greenBrush;
                                DrawCircuitString("PASS");
                                sao.Brush = tmpBrush;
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
                        //AFDD
                        slo.X = 801;
                        slo.Width = 25;
                        if (circuit != null)
                        {
                            // The AFDD result follows the same PASS/FAIL/raw-text rule as the RCD
                            // test button, in a 25 wide cell.
                            if (circuit.afdd_test == "Yes")
                            {
                                var tmpBrush = sao.Brush;
                                sao.Brush = greenBrush;
                                DrawCircuitString("PASS");
                                sao.Brush = tmpBrush;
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
                    //reste the so font for other circuit
                    sao.Font = helvetica;
                    //reste the horizontal align to left for other circuit
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                }
                // The main page holds 16 rows and each continuation page holds 31. For 50
                // circuits: 34 remain, Math.Ceiling(34 / 31.0) = 2 continuation pages, and the
                // first loop stops at 16.
                if (circuitsCount > 16)
                {
                    counrOfPageWithSameHeadings = Math.Ceiling((double)(circuitsCount - 16) / 31);
                    reminingCircuitsCount = circuitsCount - 16;
                    circuitsCount = 16;
                }

                for (int i = 0; i < circuitsCount; i++)
                {
                    // Rows 0 to 15 go on the main page. Each call is given the slo.Y left by the
                    // previous row.
                    DrawBoardsRow(slo.Y, item.circuits[i]);
                }
                //if crtificate has more circuits
                //then add new pages 
                if (counrOfPageWithSameHeadings != 0)
                {
                    slo.Y = 162.5;
                    // All continuation templates for this board are appended before any are
                    // filled, so the pages already exist when PageNo is advanced into them below.
                    for (int i = 0; i != counrOfPageWithSameHeadings; i++)
                    {
                        // Continuation pages follow the same colour selection as the main
                        // template, with their own four variants.
                        string pageUrlSAME = PDFTemplates.BoardContinuation;
                        switch (PDF_COLOR)
                        {
                            case "BLUE":
                                pageUrlSAME = PDFTemplates.BoardContinuationBlue;
                                break;
                            case "PURPLE":
                                pageUrlSAME = PDFTemplates.BoardContinuationPurple;
                                break;
                            case "RED":
                                pageUrlSAME = PDFTemplates.BoardContinuationRed;
                                break;
                        }
                        var elecInspectionStreamSAMEForApennd = new MemoryStream(Convert.FromBase64String(pageUrlSAME));

                        document.AppendFile(elecInspectionStreamSAMEForApennd);
                    }
                    // i keeps the absolute circuit index, so the rows go on from item.circuits[16]
                    // up to the last circuit.
                    for (int i = 16; i < reminingCircuitsCount + 16; i++)
                    {
                        // A new page starts at every 31st leftover row. For 50 circuits, i = 16
                        // opens the first continuation page and i = 47 (31 past 16) opens the
                        // second, which holds rows 47 to 49.
                        if ((i - 16) % 31 == 0) // 31 circuits per continuation page, each with the same heading
                        {
                            // Moves drawing onto the next appended continuation page; this must
                            // happen before the heading below is drawn.
                            PageNo++;
                            // The heading and wiring-type text repeat near the top of each
                            // continuation page, at Y 29 and 30 instead of 119 and 120 on the main
                            // page.
                            document.Pages[PageNo].Graphics.DrawString("Circuit Details", titleHelvetica, customBrush, 35, 29);

                            slo.X = 553;
                            slo.Y = 30;
                            slo.Width = 250;
                            if (item != null)
                            {
                                DrawString(item.wiring_type_others);
                            }
                            else
                            {
                                DrawString("");
                            }
                            // Continuation rows start from a baseline of 108, so the first row
                            // lands at 108 + 14.2 = 122.2.
                            slo.Y = 108;

                            // The wider 14.2 pitch applies from here on for this board's rows,
                            // through the captured variable. The next board's pitch is 14 again
                            // because the variable is declared again for each board.
                            diffrenceInY = 14.2;
                        }
                        // Each leftover circuit is drawn with the same row layout as the main
                        // page, under whichever continuation page PageNo currently points to.
                        DrawBoardsRow(slo.Y, item.circuits[i]);
                    }
                }
            }
        }
    }
}
