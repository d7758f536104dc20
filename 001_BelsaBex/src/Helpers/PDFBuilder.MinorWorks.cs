/*
 * Builds a minor electrical works certificate as a PDF from a certificate model. It loads a
 * Base64-encoded template, writes the certificate's fields at fixed page coordinates, appends a
 * guidance template, and returns the saved document in a new MemoryStream. Nearly every field is
 * placed by setting X, Y, Width and Height on the shared slo object and then calling a drawing
 * helper, so each call uses whatever the last assignments left, and reordering lines can move
 * text. Parts 1 and 2 go on Pages[0], parts 3 and 4 on Pages[1], and the guidance text on the last
 * page after the append. The document, sao, slo, fonts, PageNo and Watermark are members of the
 * partial class that its other helpers share, and each call replaces document.
 */
using System;
using System.IO;
using System.Reflection;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers
{
	public partial class PDFBuilder
	{
        public MemoryStream CreateMinorWorks(string path, Models.certificate certificate, PdfBrush customBrush)
        {
            string file_path = "pdf.avastinvoice.pdf";
            var assembly1 = typeof(DataService).GetTypeInfo().Assembly;
            var names1 = assembly1.GetManifestResourceNames();
            var stream1 = assembly1.GetManifestResourceStream("IxsaNiaLib."+file_path);

            // The main template is decoded from Base64 and becomes the shared document that every
            // later drawing call writes into. totalPages records the template's page count before
            // the guidance file is appended. The template must have at least two pages, because
            // parts 3 and 4 index Pages[1] directly.
            MemoryStream ms1 = new MemoryStream(Convert.FromBase64String(PDFTemplates.MinorWorksMain));
            document = new PdfFixedDocument(ms1);
            totalPages = document.Pages.Count;

            // sao carries the brush and font for the direct Graphics.DrawString calls below, which
            // pass sao and slo explicitly instead of going through the helper.
            sao.Brush = brush;
            sao.Font = helvetica;


            // Section titles are drawn at absolute coordinates with titleHelvetica and the
            // caller's customBrush. They bypass slo, so they do not disturb the layout state.
            document.Pages[0].Graphics.DrawString("Part 1 - Description of Minor Works", titleHelvetica, customBrush, 35, 88);


            // Text is anchored top-left inside each slo box. ForceLongWordsWrap lets a single long
            // word break across lines instead of overflowing the Width set for the field.
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Top;


            // First box of the installation address column: 245 wide, 10 high, one line. Later
            // rows reuse X and Width and only step Y by 10.
            slo.X = 39; slo.Y = 136; slo.Width = 245; slo.Height = 10;

            slo.ForceLongWordsWrap = true;
            
            // ClientIsInstallationBool takes precedence over any installation record. When neither
            // applies, a single N/A is written on the first address line.
            if (certificate.ClientIsInstallationBool)
            {
                DrawString("As Client");
            }
            else if(certificate.installation != null)
            {
                string s1 = certificate.installation.address1;
                DrawString(s1);

                // The remaining address goes onto three 10-point rows (146, 156, 166). Empty lines
                // are closed up so the text starts at the top. s2 joins address2 and address3. If
                // address2 is empty, the join starts with ", " and the leading separator is cut
                // off.
                slo.Y = 146;
                string s2 = "";
                string s3 = "";
                string s4 = "";
                if (!string.IsNullOrEmpty(certificate.installation.address2))
                {
                    s2 = certificate.installation.address2;
                }
                if (!string.IsNullOrEmpty(certificate.installation.address3))
                {
                    s2 = s2 + ", " + certificate.installation.address3;
                    if (s2.StartsWith(", "))
                    {
                        s2 = s2.Substring(2);
                    }
                }
                // County and postcode share the last line. If county is empty, the leading ", " is
                // stripped. For example, county "" and postcode "AB1 2CD" gives ", AB1 2CD", which
                // becomes "AB1 2CD". If both are empty, ", " becomes "", and the check below turns
                // that into a single space.
                s4 = certificate.installation.county + ", " + certificate.installation.postcode;
                if (s4.StartsWith(", "))
                {
                    s4 = s4.Substring(2);
                }

                s3 = certificate.installation.town;

                if (string.IsNullOrEmpty(s4))
                {
                    s4 = " ";
                }

                // The shifts run bottom-up so a gap moves every later line up one row. Example:
                // address2 and address3 empty, town empty, postcode "AB1 2CD". First s3 becomes
                // "AB1 2CD" and s4 becomes " ". Then s2 becomes "AB1 2CD" and s3 becomes " ". The
                // postcode lands on row 146.
                if (string.IsNullOrEmpty(s3))
                {
                    s3 = s4;
                    s4 = " ";
                }
                if (string.IsNullOrEmpty(s2))
                {
                    s2 = s3;
                    s3 = s4;
                    s4 = " ";
                }

                DrawString(s2);

                slo.Y = 156;
                DrawString(s3);

                slo.Y = 166;
                DrawString(s4);
            }
            else
            {
                DrawString("N/A");
            }


            // The client block sits in the right column at X 312. Rows run 136 for the name, 146
            // for address1, 156 for the joined address2/address3, and 166 for the locality line.
            // If client is null, nothing is written there.
            if (certificate.client != null)
            {
                slo.X = 312; slo.Y = 136; slo.Width = 245;

                DrawString(certificate.client.name);

                slo.Y = 146;
                DrawString(certificate.client.address1);

                slo.Y = 156;
                string s2 = "";
                string s3 = "";
                
                
                if (!string.IsNullOrEmpty(certificate.client.address2))
                {
                    s2 = certificate.client.address2;
                }
                if (!string.IsNullOrEmpty(certificate.client.address3))
                {
                    s2 = s2 + ", " + certificate.client.address3;
                    if (s2.StartsWith(", "))
                    {
                        s2 = s2.Substring(2);
                    }
                }
                // Unlike the installation block, county is appended to town, and the postcode is
                // always appended after another ", ". Only the address2/address3 line is stripped
                // of a leading separator.
                s3 = certificate.client.town;
                if (!string.IsNullOrEmpty(certificate.client.county))
                {
                    s3 = s3 + ", " + certificate.client.county;
                }
                
                s3 = s3 + ", " + certificate.client.postcode;

               

                if (string.IsNullOrEmpty(s3))
                {
                    s3 = " ";
                }

                // The client address has only two movable rows. An empty s2 pulls the locality
                // line up to row 156 and leaves row 166 as a space.
                if (string.IsNullOrEmpty(s2))
                {
                    s2 = s3;
                    s3 = " ";
                }

                DrawString(s2);

                slo.Y = 166;
                DrawString(s3);
            }

            // The first of four calls to DrawStringWithPossibleContinuation in this method; the
            // others are departures, exceptions and comments. Each call gets the field text, a
            // label and the box height. The three Part 1 boxes are 522 by 40 and start at Y 199,
            // 263 and 327.
            slo.X = 37; slo.Y = 199; slo.Width = 522; slo.Height = 40;

            DrawStringWithPossibleContinuation(certificate.minor_works.description, "Description", slo.Height, false);

            slo.Y = 263; slo.Height = 40;

            DrawStringWithPossibleContinuation(certificate.minor_works.details_departures, "Details of Departures", slo.Height, false);

            slo.Y = 327; slo.Height = 40;
            DrawStringWithPossibleContinuation(certificate.minor_works.details_exceptions, "Details of Permitted Exceptions", slo.Height, false);
            
            slo.X = 539; slo.Y = 385; slo.Width = 215; slo.Height = 20;
            // Exactly "Yes" draws a tick and exactly "No" draws a cross. Any other value,
            // including null or a different case, is printed as text in the 215-wide slo box. Tick
            // and cross use the absolute position (539, 381), 4 points above the text row.
            if (certificate.minor_works.risk_assessment == "Yes")
            {
                DrawTick(539, 381, 15, 15, true, false);
            }
            else if(certificate.minor_works.risk_assessment == "No")
            {
                DrawCross(539, 381, 15, 15, true, false);
            }
            else
            {
                DrawString(certificate.minor_works.risk_assessment);
            }
            
            
            // Y is still 385 from the risk assessment, so the completion date and circuit
            // reference share that row. completed is printed as dd/MM/yyyy, as on the guidance
            // page.
            slo.X = 343; slo.Height = 10; slo.Width = 50;
            // Width is narrowed to 50 and Height to 10 so the dd/MM/yyyy date fits its cell at X
            // 343. The circuit reference then reuses Y 385 at X 106 with Width 160.
            DrawString(certificate.minor_works.completed.ToString("dd/MM/yyyy"));

            slo.X = 106; slo.Width = 160;
            DrawString(certificate.minor_works.circuit_ref);


            //part 2----------------------
            // page 1

            document.Pages[0].Graphics.DrawString("Part 2 - Installation Details", titleHelvetica, customBrush, 35, 428);


            //Test Results
            slo.Height = 15;

            // The system type ticks one of three boxes: TN-C-S at x 241, TN-S at 309, TT at 366.
            // N/A is written directly into the two unticked boxes on the text row at Y 470. The Ze
            // value goes at X 490. An unrecognised type gets N/A in all three boxes and in the Ze
            // cell.
            if(certificate.minor_works.system_type == "TN-C-S")
            {
                DrawTick(241, 466, 15, 15, true, false);
                slo.X = 308; slo.Y = 470;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);

                slo.X = 366;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);

                slo.X = 490;
                DrawString(certificate.minor_works.system_type_ze);
            }
            else if(certificate.minor_works.system_type == "TN-S")
            {
                DrawTick(309, 466, 15, 15, true, false);
                slo.X = 366; slo.Y = 470;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);

                slo.X = 242;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);

                slo.X = 490;
                DrawString(certificate.minor_works.system_type_ze);
            }
            else if (certificate.minor_works.system_type == "TT")
            {
                DrawTick(366, 466, 15, 15, true, false);
                slo.X = 308; slo.Y = 470;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 242;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 490;
                DrawString(certificate.minor_works.system_type_ze);
            }
            else
            {
                slo.X = 308; slo.Y = 470;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 366;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 242;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
                slo.X = 490;
                document.Pages[0].Graphics.DrawString("N/A", sao, slo);
            }

            // Part 2 test results fill rows at Y 493, 516, 538, 561, 583 and 607. Within a row,
            // only X and Width change between fields, so each Y assignment must come before the
            // fields of its row.
            slo.X = 238; slo.Y = 493; slo.Width = 318; slo.Height = 10;
            
            DrawString(certificate.minor_works.fault_protection);

            slo.Y = 516; slo.Width = 123;
            DrawString(certificate.minor_works.ProtectiveDevice);

            slo.X = 408; slo.Width = 27;
            DrawString(certificate.minor_works.ProtectiveType);

            slo.X = 487; slo.Width = 27;
            DrawString(certificate.minor_works.ProtectiveRating);

            slo.X = 238; slo.Y = 538; slo.Width = 123;
            DrawString(certificate.minor_works.residual_device);

            slo.X = 408; slo.Width = 27;
            DrawString(certificate.minor_works.residual_type);

            slo.X = 487; slo.Width = 27;
            DrawString(certificate.minor_works.residual_rating);

            slo.X = 240; slo.Y = 561; slo.Width = 200;
            DrawString(certificate.minor_works.wiring_type);

            slo.X = 488; slo.Width = 43;
            DrawString(certificate.minor_works.ref_method);

            slo.X = 240; slo.Y = 583; slo.Width = 43;
            DrawString(certificate.minor_works.live_csa);

            slo.X = 344; slo.Width = 42;
            DrawString(certificate.minor_works.cpc_csa);

            slo.X = 240; slo.Y = 607; slo.Width = 72;
            DrawString(certificate.minor_works.MaxDisconnection);

            slo.X = 488; slo.Width = 71;
            DrawString(certificate.minor_works.MaxZs);



            // The comments box is much taller (520 by 140) than the Part 1 boxes. It goes through
            // the same continuation helper.
            slo.X = 38; slo.Y = 643; slo.Width = 520; slo.Height = 140;
            DrawStringWithPossibleContinuation(certificate.minor_works.comments, "Comments", slo.Height, false);








            //part3-----------------------
            PageNo = 1;
            // PageNo is set to 1 just above, so Part 3 and Part 4 fields written through the
            // helpers belong to the template's second page. The title itself is drawn explicitly
            // on Pages[1].
            document.Pages[1].Graphics.DrawString("Part 3 - Essential Tests", titleHelvetica, customBrush, 35, 88);

           

            // Essential test ticks appear only for the exact string "Yes". Any other value,
            // including "No" or null, draws an empty string and leaves the box blank. Each tick
            // sits about 4.5 points above the 129.5 text row.
            slo.Y = 129.5;
            slo.X = 157; slo.Width = 60; slo.Height = 20;
            if(certificate.minor_works.earth_continuity == "Yes")
            {
                DrawTick(157, 125, 15, 15, true, false);
            }
            else
            {
                DrawString("");
            }

            slo.X = 343; 
            if (certificate.minor_works.protective_bonding == "Yes")
            {
                DrawTick(343, 125, 15, 15, true, false);
            }
            else
            {
                DrawString("");
            }

            slo.X = 510;
            if (certificate.minor_works.polarity_satisfactory == "Yes")
            {
                DrawTick(510, 125, 15, 15, true, false);
            }
            else
            {
                DrawString("");
            }

            // Insulation resistance values (live-live, live-earth, test voltage) share row 152.
            // Each is 50 wide with Height 10.
            slo.Y = 152;
            slo.X = 192; slo.Height = 10; slo.Width = 50;
            DrawString(certificate.minor_works.live_live);


            slo.X = 337;
            DrawString(certificate.minor_works.live_earth);

            
            slo.X = 495;
            DrawString(certificate.minor_works.test_voltage);

            // Earth fault row at 174. Width drops to 20 for the two resistance cells at X 362 and
            // 433 and is not reset before the next row.
            slo.Y = 174;
            slo.X = 155; slo.Width = 60;
            DrawString(certificate.minor_works.earth_fault);

            slo.X = 362; slo.Width = 20;
            DrawString(certificate.minor_works.ResistanceR1R2);


            slo.X = 433;
            DrawString(certificate.minor_works.ResistanceR2);


            // The 44-wide Width set here is carried on to the RCD disconnection time cells at X
            // 326 and 500.
            slo.Y = 219;
            slo.X = 155; slo.Width = 44;
            DrawString(certificate.minor_works.rated_operating_current);


            slo.X = 326;
            DrawString(certificate.minor_works.disc_time);
            

            slo.X = 500;
            DrawString(certificate.minor_works.disc_time5);

            slo.Y = 242;
            slo.X = 102; slo.Height = 20;
            // The RCD test button tick uses the same rule as the other essential tests: exact
            // "Yes" ticks at (101, 237), and anything else leaves it blank.
            if(certificate.minor_works.test_button == "Yes")
            {
                DrawTick(101, 237, 15, 15, true, false);
            }
            else
            {
                DrawString("");
            }
            

            // Y is set to 242 again, and Height goes back to 10 after the 20 used for the tick
            // row. The ring circuit end-to-end values r1, rn and r2 fill that row at X 326, 418
            // and 500.
            slo.Y = 242;
            slo.X = 326; slo.Width = 44; slo.Height = 10;
            DrawString(certificate.minor_works.resistance_r1_r1);

            slo.X = 418;
            DrawString(certificate.minor_works.resistance_rn_rn);

            slo.X = 500;
            DrawString(certificate.minor_works.resistance_r2_r2);



            //circuits
            slo.Y = 269;
            slo.X = 271; slo.Width = 42; slo.Height = 20;
            // Unlike the essential tests, a value other than "Yes" is printed as text rather than
            // left blank.
            if(certificate.minor_works.necessary_inspections == "Yes")
            {
                DrawTick(271, 265, 15, 15, true, false);
            }
            else
            {
                DrawString(certificate.minor_works.necessary_inspections);
            }



            //method used to test
            slo.Y = 292;
            // Test instrument fields fill two 162-wide columns (X 124 and 380) on rows 292, 315
            // and 338.
            slo.X = 124; slo.Width = 162; slo.Height = 10;
            DrawString(certificate.minor_works.Multifunction);

            slo.X = 380;
            DrawString(certificate.minor_works.Continuity);


            slo.Y = 315;
            slo.X = 124;
            DrawString(certificate.minor_works.Resistance);


            slo.X = 380;
            DrawString(certificate.minor_works.EarthFault);


            slo.X = 124; slo.Y = 338;
            DrawString(certificate.minor_works.RCD);


            slo.X = 380;
            DrawString(certificate.minor_works.serial_other);


            //Page 2--------------
            //Part 4------------
            
            document.Pages[1].Graphics.DrawString("Part 4 - Declaration", titleHelvetica, customBrush, 35, 381.5);
            
            // The contractor name sits at (97, 461). The address starts at (36, 497). Governing
            // body, branch and enrolment fill a right-hand column at X 362, rows 462, 485 and 508.
            // With no contractor, each of these slots gets N/A. The first one is drawn directly on
            // Pages[1] at the name position.
            slo.Y = 461; slo.X = 97; slo.Width = 190;
            if(certificate.con_inspection != null)
            {
                

                DrawString(certificate.con_inspection.name);

                slo.X = 36; slo.Y = 497; slo.Width = 240;

                
                string s1 = certificate.con_inspection.address1;
                DrawString(s1);

                slo.Y = 507;
                string s2 = "";
                string s3 = "";
                string s4 = "";
                if (!string.IsNullOrEmpty(certificate.con_inspection.address2))
                {
                    s2 = certificate.con_inspection.address2;
                }
                if (!string.IsNullOrEmpty(certificate.con_inspection.address3))
                {
                    s2 = s2 + ", " + certificate.con_inspection.address3;
                    if (s2.StartsWith(", "))
                    {
                        s2 = s2.Substring(2);
                    }
                }
                // The same county/postcode join and bottom-up line shifting as the installation
                // address, here on rows 507, 517 and 527.
                s4 = certificate.con_inspection.county + ", " + certificate.con_inspection.postcode;
                if (s4.StartsWith(", "))
                {
                    s4 = s4.Substring(2);
                }

                s3 = certificate.con_inspection.town;

                if (string.IsNullOrEmpty(s4))
                {
                    s4 = " ";
                }

                if (string.IsNullOrEmpty(s3))
                {
                    s3 = s4;
                    s4 = " ";
                }
                if (string.IsNullOrEmpty(s2))
                {
                    s2 = s3;
                    s3 = s4;
                    s4 = " ";
                }

                DrawString(s2);

                slo.Y = 517;
                DrawString(s3);

                slo.Y = 527;
                DrawString(s4);




                slo.X = 362;
                slo.Y = 462; slo.Width = 190;
                DrawString(certificate.con_inspection.governing_body);

                slo.Y = 485;
                DrawString(certificate.con_inspection.branch_no);

                slo.Y = 508;
                DrawString(certificate.con_inspection.enrolment_no);
            }
            else
            {
                document.Pages[1].Graphics.DrawString("N/A", sao, slo);
                slo.X = 36; slo.Y = 497; slo.Width = 240;
                DrawString("N/A");
                slo.X = 362;
                slo.Y = 462; slo.Width = 187;
                DrawString("N/A");

                slo.Y = 485;
                DrawString("N/A");

                slo.Y = 508;
                DrawString("N/A");
            }

            /////-----LEFT COLUMN

            

            if (certificate.eng_inspection1 != null)
            {
                // First engineer column at X 78: name at row 568, signature at row 590, position
                // at row 636.
                slo.Y = 568; slo.X = 78; slo.Width = 195;
                DrawString(certificate.eng_inspection1.name);
                
                // A signature is drawn only when signature_url is non-empty and signature_bytes is
                // present. A URL with no bytes leaves the slot blank, while an empty URL prints
                // N/A. The bytes are tried as PNG first. If that throws, the stream is rewound,
                // because the failed read may have moved its position, and then read as JPEG. A
                // JPEG failure is not caught and leaves this method.
                if (!string.IsNullOrEmpty(certificate.eng_inspection1.signature_url))
                {
                    if (certificate.eng_inspection1.signature_bytes != null)
                    {
                        MemoryStream ms = new MemoryStream(certificate.eng_inspection1.signature_bytes);
                        try
                        {
                            PdfPngImage image1 = new PdfPngImage(ms);
                            // The image is scaled into a 190 by 32 box whose top-left matches the
                            // signature text slot.
                            document.Pages[1].Graphics.DrawImage(image1, 77, 590, 190, 32);
                        }
                        catch
                        {
                            ms.Position = 0;
                            PdfJpegImage image2 = new PdfJpegImage(ms);
                            document.Pages[1].Graphics.DrawImage(image2, 77, 590, 190, 32);
                        }
                    }
                }
                else
                {
                    slo.Y = 590; slo.X = 78;
                    DrawString("N/A");
                }
                


                slo.X = 78; slo.Y = 636; slo.Width = 195;
                DrawString(certificate.eng_inspection1.position);
            }
            else
            {
                slo.X = 78; slo.Y = 568; slo.Width = 195;
                DrawString("N/A");
                slo.Y = 590; 
                DrawString("N/A");
                slo.Y = 636;
                DrawString("N/A");
            }



            if (certificate.eng_inspection2 != null)
            {
                // Second engineer column at X 355. Each row is one point lower than in the first
                // column (569, 591, 637). The signature logic and its PNG-then-JPEG fallback are
                // the same.
                slo.Y = 569; slo.X = 355; slo.Width = 195;
                DrawString(certificate.eng_inspection2.name);

                if (!string.IsNullOrEmpty(certificate.eng_inspection2.signature_url))
                {
                    if (certificate.eng_inspection2.signature_bytes != null)
                    {
                        MemoryStream ms = new MemoryStream(certificate.eng_inspection2.signature_bytes);
                        try
                        {
                            PdfPngImage image1 = new PdfPngImage(ms);
                            document.Pages[1].Graphics.DrawImage(image1, 355, 591, 190, 32);
                        }
                        catch
                        {
                            ms.Position = 0;
                            PdfJpegImage image2 = new PdfJpegImage(ms);
                            document.Pages[1].Graphics.DrawImage(image2, 355, 591, 190, 32);
                        }
                    }
                }
                else
                {
                    slo.Y = 591; slo.X = 355;
                    DrawString("N/A");
                }

                
                slo.X = 355; slo.Y = 637; slo.Width = 195;
                DrawString(certificate.eng_inspection2.position);
            }
            else
            {
                slo.X = 355; slo.Y = 569; slo.Width = 195;
                DrawString("N/A");
                slo.Y = 591;
                DrawString("N/A");
                slo.Y = 637;
                DrawString("N/A");
            }


            // Next inspection due date from next_due_date. It is placed after both engineer blocks
            // have moved slo, so X and Y are set explicitly here.
            slo.Y = 530; slo.X = 374;
            DrawString(certificate.next_due_date.ToString("dd/MM/yyyy"));

            




            // Both inspection dates are always printed, even when the matching engineer record is
            // null and its column shows N/A. They are drawn directly on Pages[1].
            slo.Y = 659; slo.X = 77;
            document.Pages[1].Graphics.DrawString(certificate.inspection1_date.ToString("dd/MM/yyyy"), sao, slo);
            slo.Y = 660; slo.X = 355;
            document.Pages[1].Graphics.DrawString(certificate.inspection2_date.ToString("dd/MM/yyyy"), sao, slo);


            //Add Guidance Pages
            MemoryStream ms2 = new MemoryStream(Convert.FromBase64String(PDFTemplates.MinorWorksGuidance));
            // The guidance template is appended after the main pages, so its pages follow the
            // certificate pages. PageNo then points at the last page, and all remaining helper
            // text lands there.
            document.AppendFile(ms2);

            PageNo = document.Pages.Count - 1;
            document.Pages[PageNo].Graphics.DrawString("Guidance for Recipient", titleHelvetica, customBrush, 35, 88);

            // The guidance value column is at X 346 with Width 200. Completion date, next date and
            // job number go on rows 385, 407 and 427.5.
            slo.X = 346; slo.Width = 200;
            
            slo.Y = 385;
            DrawString(certificate.minor_works.completed.ToString("dd/MM/yyyy"));

            slo.Y = 407;
            // This next date comes from certificate_details.NextDate, not from next_due_date used
            // on page 2.
            DrawString(certificate.certificate_details.NextDate.ToString("dd/MM/yyyy"));
            
            slo.Y = 427.5;
            // The job number is written only when it is non-empty. Otherwise its row stays blank.
            if (!string.IsNullOrEmpty(certificate.job_no))
            {
                DrawString(certificate.job_no.ToString());
            }
            
            

            // On the guidance page, the contractor name and address run left-aligned down a box
            // from X 164 to 430 (164 + 266). With no contractor, nothing is written here.
            slo.X = 164; slo.Y = 446; slo.Width = 266;
            if(certificate.con_inspection != null)
            {
                slo.X = 164; slo.Y = 446; slo.Width = 266;
                DrawString(certificate.con_inspection.name);

                slo.Y = 456;
                string s1 = certificate.con_inspection.address1;
                DrawString(s1);

                slo.Y = 466;
                string s2 = "";
                string s3 = "";
                string s4 = "";
                if (!string.IsNullOrEmpty(certificate.con_inspection.address2))
                {
                    s2 = certificate.con_inspection.address2;
                }
                if (!string.IsNullOrEmpty(certificate.con_inspection.address3))
                {
                    s2 = s2 + ", " + certificate.con_inspection.address3;
                    if (s2.StartsWith(", "))
                    {
                        s2 = s2.Substring(2);
                    }
                }
                // The line grouping differs from Part 4: county joins the town line, and the
                // postcode is on its own line. The same bottom-up shifting then closes any gaps on
                // rows 466, 476 and 486.
                s4 = certificate.con_inspection.postcode;

                s3 = certificate.con_inspection.town;
                if (!string.IsNullOrEmpty(certificate.con_inspection.county))
                {
                    s3 = s3 + ", " + certificate.con_inspection.county;
                }

                if (string.IsNullOrEmpty(s4))
                {
                    s4 = " ";
                }

                if (string.IsNullOrEmpty(s3))
                {
                    s3 = s4;
                    s4 = " ";
                }
                if (string.IsNullOrEmpty(s2))
                {
                    s2 = s3;
                    s3 = s4;
                    s4 = " ";
                }

                DrawString(s2);

                slo.Y = 476;
                DrawString(s3);

                slo.Y = 486;
                DrawString(s4);

                // Switching to right alignment in the same box puts governing body, branch and
                // enrolment flush against X 430, so they share rows with the left-aligned address.
                // slo stays right-aligned after this block.
                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;
                slo.X = 164; slo.Y = 446; slo.Width = 266;
                
                DrawString(certificate.con_inspection.governing_body);

                slo.Y = 456;
                // The enrolment line moves down by 10 only when a branch line was printed.
                // Otherwise it takes row 456.
                if (!string.IsNullOrEmpty(certificate.con_inspection.branch_no))
                {
                    DrawString("Branch No: " + certificate.con_inspection.branch_no.ToString());
                    slo.Y = slo.Y + 10;
                }

                if (!string.IsNullOrEmpty(certificate.con_inspection.enrolment_no))
                {
                    DrawString("Enrolment No: " + certificate.con_inspection.enrolment_no);
                }
                // Governing body images are placed at X 430, the right edge of the text box above.
                DrawGoverningBodyImages(430, 477, certificate);
            }
            
                    


           
           

            // Headers are added after the guidance file is appended, so the full page set exists
            // when PageHeaders runs. The reference line is built from job_no even when it is
            // empty.
            PageHeaders("Minor Electrical Installation Works Certificate", 
                "To be used only for minor electrical work which does not include provision of a new circuit", 
                "Certificate Reference: " + certificate.job_no, certificate, customBrush, true);

            // The comparison is case-insensitive. Any casing of "no watermark" skips the
            // watermark.
            if (Watermark.ToLower() != "no watermark")
            {
                DrawWaterMark(Watermark);
            }
            DrawQRCode();
           
          

            // Every page, including the appended guidance pages, has its graphics compressed and
            // closed before the document is saved.
            for (int y1 = 0; y1 < document.Pages.Count; y1++)
            {
                document.Pages[y1].Graphics.CompressAndClose();
            }


            // The saved PDF is written into a new MemoryStream, which is returned to the caller.
            MemoryStream output = new MemoryStream();
            document.Save(output, true);
            return output;
        }


    }
}
