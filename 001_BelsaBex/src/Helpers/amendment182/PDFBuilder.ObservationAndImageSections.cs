/*
 * Builds the observation and associated-image pages of the certificate PDF held in the shared
 * document. Each section method appends a colour-matched continuation template chosen by PDF_COLOR
 * and moves PageNo onto that new page. It then draws the title and a tick marker, and leaves the
 * shared slo cursor where the next drawing on the page starts. The photo methods append photo
 * continuation pages and place each entry with a usable photo_url in a two-column, three-row grid,
 * six per page, with a fixed image height and a caption under each image. The divider helpers draw
 * a rule below slo.Y and advance slo.Y and combinedY together, so they rely on PageNo and slo
 * already pointing at the current page.
 */
using AutoMapper;
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.Controls;
using BelsaBex.Models;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        /// <summary>
        /// Appends the observations continuation template and prepares its header; PageNo must
        /// index the last page before the call, because it is only advanced by one afterwards,
        /// except in the page-2 case below.
        /// </summary>
        private async Task CreateObservationsSection(certificate certificate)
        {
            // Any PDF_COLOR other than PURPLE, RED or BLUE, including null, falls through to the
            // green template.
            if (PDF_COLOR == "PURPLE")
            {
                Stream PDF_PAGE = await TemplateManager.GetFile("EICR_Obs_Cont_Purple.pdf");
                document.AppendFile(PDF_PAGE);
                PDF_PAGE.Dispose();
            }
            else if (PDF_COLOR == "RED")
            {
                Stream PDF_PAGE = await TemplateManager.GetFile("EICR_Obs_Cont_Red.pdf");
                document.AppendFile(PDF_PAGE);
                PDF_PAGE.Dispose();
            }
            else if (PDF_COLOR == "BLUE")
            {
                Stream PDF_PAGE = await TemplateManager.GetFile("EICR_Obs_Cont_Blue.pdf");
                document.AppendFile(PDF_PAGE);
                PDF_PAGE.Dispose();
            }
            else
            {
                Stream PDF_PAGE = await TemplateManager.GetFile("EICR_Obs_Cont_Green.pdf");
                document.AppendFile(PDF_PAGE);
                PDF_PAGE.Dispose();
            }

            // When the cursor is still on page 2, a pointer to the continuation pages is written
            // near the bottom of that page. PageNo is then reset from the real page count so the
            // increment below lands on the appended page. For example, 5 pages after the append
            // gives 3, then 4, the last index.
            if (PageNo == 2)
            {           
                slo.X = 69;
                slo.Width = 457;
                slo.Y = 699;

                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                DrawString("See Continuation Page(s)");
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

                PageNo = document.Pages.Count() - 2;
            }                      

            PageNo += 1;     
            // These shared string fields are cleared to empty at the start of this section.
            C1 = ""; C2 = ""; C3 = ""; FI = "";
            NV = ""; LIM = "";

            // combinedY counts the height used on this page; it restarts at 0 for the new page and
            // each divider adds 8.
            combinedY = 0;
            ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString("N. OBSERVATIONS", titleHelvetica, customBrush, 35, 86);


            slo.Y = 132;
            slo.X = 545;
            slo.Height = 20;
                                  
            // The N/A text and the tick are drawn only when at least one observation exists; with
            // none, nothing is drawn here and only the cursor moves.
            if (certificate.observations.Count > 0)
            {
                slo.X = 362;
                slo.Y = 131;
                DrawString("N/A");

                slo.X = 544;
                DrawTick(544, 126, 15, 15, true, false);
            }


            // Leaves the cursor at X 22, Y 169 with height 10, which is where the next drawing on
            // this page starts.
            slo.Height = 10;
            slo.X = 22;
            slo.Y = 169;
        }

        /// <summary>
        /// Lays out observation photos on separate photo continuation pages, six per page, in the
        /// order the observations are stored.
        /// </summary>
        private void CreateObservationPhotos(certificate certificate)
        {
            // An entry counts only if photo_url is non-null, non-empty and does not contain
            // camera_icon; the loop below must use the same filter so the page is only added when
            // something will be drawn on it.
            double CountWithPhoto = certificate.observations.Where(e => e.photo_url != null && e.photo_url.Length > 0 && !e.photo_url.Contains("camera_icon")).Count();
            if (CountWithPhoto > 0)
            {                   

                // PageNo is advanced before the append, so it must already index the last page at
                // this point.
                PageNo = PageNo + 1;

                // The template fetch is async but this method is not, so it blocks on Result until
                // the stream is available.
                Stream PDF_PAGE_CONTINUATION = Task.Run(() => TemplateManager.GetFile("photo-continuation-page.pdf")).Result;
                document.AppendFile(PDF_PAGE_CONTINUATION);
                PDF_PAGE_CONTINUATION.Dispose();

                ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString("N. OBSERVATION PHOTOGRAPHS", titleHelvetica, customBrush, 32, 87);

                // i2 is the slot number 1 to 6 on the current page, and ix, iy are the top-left of
                // that slot: columns at x 32 and 297, rows at y 120, 349 and 578.
                int i2 = 0;
                int iy = 0;
                int ix = 0;

                foreach (observation e in certificate.observations.Where(e => e.photo_url != null && e.photo_url.Length > 0 && !e.photo_url.Contains("camera_icon")).ToList())
                {
                    i2++;
                    if (i2 == 1)
                    {
                        ix = 32;
                        iy = 120;
                    }
                    else if (i2 == 2)
                    {
                        ix = 297;
                        iy = 120;
                    }
                    else if (i2 == 3)
                    {
                        ix = 32;
                        iy = 349;
                    }
                    else if (i2 == 4)
                    {
                        ix = 297;
                        iy = 349;
                    }
                    else if (i2 == 5)
                    {
                        ix = 32;
                        iy = 578;
                    }
                    else if (i2 == 6)
                    {
                        ix = 297;
                        iy = 578;
                    }
                    else if (i2 > 6)
                    {
                        // The seventh photo opens a new page and becomes slot 1 there; for
                        // example, photos 7 to 12 fill the second photo page the same way 1 to 6
                        // fill the first.
                        ix = 32;
                        iy = 120;
                        i2 = i2 - 6;

                        Stream PDF_PAGE_CONTINUATION1 = Task.Run(() => TemplateManager.GetFile("photo-continuation-page.pdf")).Result;
                        document.AppendFile(PDF_PAGE_CONTINUATION1);
                        PDF_PAGE_CONTINUATION1.Dispose();

                        PageNo = PageNo + 1;

                        ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString("N. OBSERVATION PHOTOGRAPHS", titleHelvetica, customBrush, 32, 87);

                    }


                    ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString("Observation #" + e.number.ToString() + " Image", titleHelvetica, customBrush, ix, iy);

                    // The image bytes are read from memory; this constructor runs outside the try,
                    // so a failure here is not caught by the PNG/JPEG fallback.
                    var stream = new System.IO.MemoryStream(e.image_bytes);

                    // The box is 168 high and 267 wide, or 257 wide when the observation number is
                    // odd; the width follows the number, not the grid column.
                    var BitImageHeight = 168d;
                    var BitImageWidth = 267d;
                    if (e.number % 2 > 0) { BitImageWidth = 257; }

                    // PNG decoding is tried first, and any exception sends control to the JPEG
                    // path; if JPEG decoding also throws, the exception leaves the method.
                    try
                    {
                        double X = 0;
                        var image = new PdfPngImage(stream);
                        double Y = BitImageHeight;


                        // Height is always 168; only the width is derived. For a 4000x3000
                        // landscape image, 168 × 1.333 gives 224. For 1920x1080, the result is
                        // 298.7, which is capped to 267 (or 257) while the height stays 168.
                        if (image.Width > image.Height)
                        {
                            double WH = Convert.ToDouble(image.Width) / Convert.ToDouble(image.Height);
                            X = BitImageHeight * WH;

                            if (X > BitImageWidth)
                            {
                                X = BitImageWidth;
                            }

                        }
                        else if (image.Width == image.Height)
                        {
                            // Square images are drawn at 168 by 168.
                            X = BitImageHeight;
                        }
                        else if (image.Width < image.Height)
                        {
                            // For portrait images, the width scales by 168 / height; for example,
                            // 3000x4000 gives 3000 × 0.042 = 126.
                            double WH = BitImageHeight / Convert.ToDouble(image.Height);
                            X = Convert.ToDouble(image.Width * WH);
                        }

                        ((PdfGraphics)document.Pages[PageNo].Graphics).DrawImage(image, ix, iy + 15, X, Y);

                    }
                    catch
                    {
                        // The failed PNG attempt has moved the stream position, so it is rewound
                        // before the JPEG decoder reads the same bytes.
                        stream.Position = 0;

                        var image = new PdfJpegImage(stream);

                        double Y = BitImageHeight;

                        double X = 0;

                        if (image.Width > image.Height)
                        {
                            double WH = Convert.ToDouble(image.Width) / Convert.ToDouble(image.Height);
                            X = BitImageHeight * WH;

                            if (X > BitImageWidth)
                            {
                                X = BitImageWidth;
                            }

                        }
                        else if (image.Width == image.Height)
                        {
                            X = BitImageHeight;
                        }
                        else if (image.Width < image.Height)
                        {
                            double WH = BitImageHeight / Convert.ToDouble(image.Height);
                            X = Convert.ToDouble(image.Width * WH);
                        }

                        ((PdfGraphics)document.Pages[PageNo].Graphics).DrawImage(image, ix, iy + 15, X, Y);
                    }

                    // The caption box starts 10 points below the image: the image is drawn at iy +
                    // 15 with height 168, ending at iy + 183, and the caption starts at iy + 193.
                    var photoQuestionWisePdfRect = new PdfVisualRectangle
                    {
                        Width = 257,
                        Height = 30,
                        Left = ix,
                        Top = iy + BitImageHeight + 25
                    };

                    // The observation's comment text is the caption, wrapped into the 257 by 30
                    // box.
                    string obsNOTE = e.comment;

                    ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString(obsNOTE, observationHelvetica, new PdfBrush(), photoQuestionWisePdfRect);



                }
            }

        }

        /// <summary>
        /// Draws a full-width rule 5 points below the cursor and moves the cursor 8 points down in
        /// total, keeping combinedY in step with slo.Y.
        /// </summary>
        private void DrawObservationDivider()
        {
            slo.Y = slo.Y + 5;
            ((PdfGraphics)document.Pages[PageNo].Graphics).DrawLine(blackPen, 21.5, slo.Y, 575, slo.Y);
            slo.Y = slo.Y + 3;
            combinedY += 8;
        }


        /// <summary>
        /// Appends the associated-images continuation template the same way the observations
        /// section does, including the page-2 redirect and the PageNo increment. The shared string
        /// fields are not cleared here.
        /// </summary>
        private async Task CreateSpecificExceptionsSection(certificate certificate)
        {

            if (PDF_COLOR == "PURPLE")
            {
                Stream PDF_PAGE = await TemplateManager.GetFile("EICR_Obs_Cont_Purple.pdf");
                document.AppendFile(PDF_PAGE);
                PDF_PAGE.Dispose();
            }
            else if (PDF_COLOR == "RED")
            {
                Stream PDF_PAGE = await TemplateManager.GetFile("EICR_Obs_Cont_Red.pdf");
                document.AppendFile(PDF_PAGE);
                PDF_PAGE.Dispose();
            }
            else if (PDF_COLOR == "BLUE")
            {
                Stream PDF_PAGE = await TemplateManager.GetFile("EICR_Obs_Cont_Blue.pdf");
                document.AppendFile(PDF_PAGE);
                PDF_PAGE.Dispose();
            }
            else
            {
                Stream PDF_PAGE = await TemplateManager.GetFile("EICR_Obs_Cont_Green.pdf");
                document.AppendFile(PDF_PAGE);
                PDF_PAGE.Dispose();
            }


            // The same page-2 rule applies: the pointer text goes on page 2, and PageNo is rebased
            // on the page count so the increment reaches the appended page.
            if (PageNo == 2)
            {
                
                slo.X = 69;
                slo.Width = 457;
                slo.Y = 699;

                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                DrawString("See Continuation Page(s)");
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;

                PageNo = document.Pages.Count() - 2;
            }

            PageNo += 1;
            // combinedY restarts at 0 for the new page, as in the observations section.
            combinedY = 0;
            ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString("N. ASSOCIATED IMAGES AND PHOTOS", titleHelvetica, customBrush, 35, 86);


            slo.Y = 132;
            slo.X = 545;
            slo.Height = 20;
                       

            // The marker depends on the associated_images count; with an empty list, only the
            // cursor is repositioned.
            if (certificate.associated_images.Count > 0)
            {
                slo.X = 362;
                slo.Y = 131;
                DrawString("N/A");

                slo.X = 544;
                DrawTick(544, 126, 15, 15, true, false);
            }

            // The cursor is left at X 22, Y 169 with height 10 for the next drawing on this page.
            slo.Height = 10;
            slo.X = 22;
            slo.Y = 169;
        }

        /// <summary>
        /// Lays out associated-image photos in the same six-slot grid. Each caption is the image's
        /// note instead of a comment, and each title reads Associated Image instead of Observation.
        /// </summary>
        private void CreateAssociatedImagePhotos(certificate certificate)
        {
            // Uses the same photo_url filter as the loop below, so a photo page is appended only
            // when at least one entry will be drawn.
            double CountWithPhoto = certificate.associated_images.Where(e => e.photo_url != null && e.photo_url.Length > 0 && !e.photo_url.Contains("camera_icon")).Count();
            if (CountWithPhoto > 0)
            {                   

                PageNo = PageNo + 1;

                Stream PDF_PAGE_CONTINUATION = Task.Run(() => TemplateManager.GetFile("photo-continuation-page.pdf")).Result;
                document.AppendFile(PDF_PAGE_CONTINUATION);
                PDF_PAGE_CONTINUATION.Dispose();

                ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString("ASSOCIATED IMAGES AND PHOTOS", titleHelvetica, customBrush, 32, 87);

                // Slot positions match the observation photo grid: x 32 or 297, and y 120, 349 or
                // 578.
                int i2 = 0;
                int iy = 0;
                int ix = 0;

                foreach (AssociatedImage e in certificate.associated_images.Where(e => e.photo_url != null && e.photo_url.Length > 0 && !e.photo_url.Contains("camera_icon")).ToList())
                {
                    i2++;
                    if (i2 == 1)
                    {
                        ix = 32;
                        iy = 120;
                    }
                    else if (i2 == 2)
                    {
                        ix = 297;
                        iy = 120;
                    }
                    else if (i2 == 3)
                    {
                        ix = 32;
                        iy = 349;
                    }
                    else if (i2 == 4)
                    {
                        ix = 297;
                        iy = 349;
                    }
                    else if (i2 == 5)
                    {
                        ix = 32;
                        iy = 578;
                    }
                    else if (i2 == 6)
                    {
                        ix = 297;
                        iy = 578;
                    }
                    else if (i2 > 6)
                    {
                        // On the seventh entry a new page is appended and the slot resets to 1.
                        // This branch also moves slo to X 22, Y 50 with width 100 and sets Bold on
                        // sao's font; the grid drawing below uses ix and iy directly.
                        ix = 32;
                        iy = 120;
                        i2 = i2 - 6;

                        Stream PDF_PAGE_CONTINUATION1 = Task.Run(() => TemplateManager.GetFile("photo-continuation-page.pdf")).Result;
                        document.AppendFile(PDF_PAGE_CONTINUATION1);
                        PDF_PAGE_CONTINUATION1.Dispose();

                        PageNo = PageNo + 1;

                        ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString("ASSOCIATED IMAGES AND PHOTOS", titleHelvetica, customBrush, 32, 87);

                        slo.Width = 100;

                        slo.Y = 50;
                        slo.X = 22;                                                     
                        sao.Font.Bold = true;
                    }


                    ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString("Associated Image #" + e.number.ToString() + " Image", titleHelvetica, customBrush, ix, iy);

                    // As with observations, this stream is built outside the try, so only decoding
                    // failures reach the JPEG fallback.
                    var stream = new System.IO.MemoryStream(e.image_bytes);

                    var BitImageHeight = 168d;
                    var BitImageWidth = 267d;
                    // Odd-numbered entries get a 257-wide box and even ones 267; the height is
                    // fixed at 168.
                    if (e.number % 2 > 0) { BitImageWidth = 257; }

                    // PNG decoding is tried first; on failure the stream is rewound and decoded as
                    // JPEG.
                    try
                    {
                        double X = 0;
                        var image = new PdfPngImage(stream);
                        double Y = BitImageHeight;


                        // A landscape width is 168 times the aspect ratio, capped at the box
                        // width. For example, 1600x1200 gives 224, within both caps.
                        if (image.Width > image.Height)
                        {
                            double WH = Convert.ToDouble(image.Width) / Convert.ToDouble(image.Height);
                            X = BitImageHeight * WH;

                            if (X > BitImageWidth)
                            {
                                X = BitImageWidth;
                            }

                        }
                        else if (image.Width == image.Height)
                        {
                            X = BitImageHeight;
                        }
                        else if (image.Width < image.Height)
                        {
                            // A portrait width scales by 168 / height; for example, 900x1200 gives
                            // 126.
                            double WH = BitImageHeight / Convert.ToDouble(image.Height);
                            X = Convert.ToDouble(image.Width * WH);
                        }

                        ((PdfGraphics)document.Pages[PageNo].Graphics).DrawImage(image, ix, iy + 15, X, Y);

                    }
                    catch
                    {
                        // The stream is rewound so the JPEG decoder starts from the first byte.
                        stream.Position = 0;

                        var image = new PdfJpegImage(stream);

                        double Y = BitImageHeight;

                        double X = 0;

                        if (image.Width > image.Height)
                        {
                            double WH = Convert.ToDouble(image.Width) / Convert.ToDouble(image.Height);
                            X = BitImageHeight * WH;

                            if (X > BitImageWidth)
                            {
                                X = BitImageWidth;
                            }

                        }
                        else if (image.Width == image.Height)
                        {
                            X = BitImageHeight;
                        }
                        else if (image.Width < image.Height)
                        {
                            double WH = BitImageHeight / Convert.ToDouble(image.Height);
                            X = Convert.ToDouble(image.Width * WH);
                        }

                        ((PdfGraphics)document.Pages[PageNo].Graphics).DrawImage(image, ix, iy + 15, X, Y);
                    }

                    // The caption sits 10 points below the image bottom, in a 257 by 30 box
                    // aligned with the slot's left edge.
                    var photoQuestionWisePdfRect = new PdfVisualRectangle
                    {
                        Width = 257,
                        Height = 30,
                        Left = ix,
                        Top = iy + BitImageHeight + 25
                    };

                    // The note is drawn as the caption text.
                    string obsNOTE = e.note;

                    ((PdfGraphics)document.Pages[PageNo].Graphics).DrawString(obsNOTE, observationHelvetica, new PdfBrush(), photoQuestionWisePdfRect);



                }
               
            }

        }

        /// <summary>
        /// Behaves the same as the observation divider: the rule is drawn 5 points below the
        /// cursor, then slo.Y and combinedY each grow by 8.
        /// </summary>
        private void DrawAssociatedImageDivider()
        {
            slo.Y = slo.Y + 5;
            ((PdfGraphics)document.Pages[PageNo].Graphics).DrawLine(blackPen, 21.5, slo.Y, 575, slo.Y);
            slo.Y = slo.Y + 3;
            combinedY += 8;
        }



    }
}
