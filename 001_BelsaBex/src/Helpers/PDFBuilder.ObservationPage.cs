using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using System.IO;
using Mivoza.Pdf.Graphics.Text;
using BelsaBex.Helpers;
using Mivoza.Pdf.Actions;
using Colors = Microsoft.Maui.Graphics.Colors;

using Microsoft.Maui.Controls;
using IOPath = System.IO.Path;
using System.Xml.Linq;
using static Android.Content.ClipDescription;
using BelsaBex.Models;
using static SQLite.SQLite3;
using static Android.Content.Res.Resources;
using Maui.PDFView;
using Microsoft.Maui.Platform;


#if ANDROID
using Android.Content.Res;
#endif

namespace BelsaBex.Helpers
{
    public partial class PDFBuilder
    {
        #region Observation Functions
        public void DrawObservationPage(double y, PdfBrush customBrush, certificate certificate)
        {
            PageNo = 2;
            slo.Y = 470 + 2;
            slo.X = 546;
            slo.Height = 20;


            if (certificate.observations.Count == 0)
            {
                slo.X = 543;
                slo.Y = 470 + 2;
                DrawString("N/A");
                DrawTick(362, 465 + 2, 15, 15);
            }
            else if (certificate.observations.Count > 0)
            {
                slo.X = 362;
                slo.Y = 470 + 2;
                DrawString("N/A");
                DrawTick(544, 465 + 2, 15, 15);
            }


            slo.Y = y;
            slo.Height = 10;
            double combinedY = 0;

            //GRAPHICS
            document.Pages[PageNo].Graphics.DrawString("Observations", titleHelvetica, customBrush, 35, slo.Y);



            slo.Y = 504 + 4;
            string C1 = "";
            string C2 = "";
            string C3 = "";
            string FI = "";
            string LIM = "";
            string NV = "";

            void DrawObservationImages()
            {
                double imageObservationcount = certificate.observations.Where(lhm => lhm.photo_url != null && lhm.photo_url.Length > 0 && !lhm.photo_url.Contains("camera_icon")).Count();
                if (imageObservationcount == 0){
                    return;
                }

                PageNo += 1;
                PdfPage ojbectall = document.Pages.Add();
                if (document.Pages[0].Width < 0)
                {
                    LogError($"width issue line: 7131 draw obs page function");
                }
                else ojbectall.Width = document.Pages[0].Width;
                ojbectall.Height = document.Pages[0].Height;
                document.Pages[PageNo].Graphics.DrawString($"Observation Photographs", titleHelvetica, customBrush, 35, 83 + 4);

                double pageCount = Math.Ceiling(imageObservationcount / 6);
                int count = 0;
                int x = 0;
                int y = 0;
                foreach (var item in certificate.observations.Where(lhn => lhn.photo_url != null && lhn.photo_url.Length > 0 && !lhn.photo_url.Contains("camera_icon")).ToList())
                {
                    count++;
                    if (count == 1)
                    {
                        x = 35;
                        y = 116;
                    }
                    else if (count == 2)
                    {
                        x = 313;
                        y = 116;
                    }
                    else if (count == 3)
                    {
                        x = 35;
                        y = 345;
                    }
                    else if (count == 4)
                    {
                        x = 313;
                        y = 345;
                    }
                    else if (count == 5)
                    {
                        x = 35;
                        y = 574;
                    }
                    else if (count == 6)
                    {
                        x = 313;
                        y = 574;
                    }
                    else
                    {
                        x = 35;
                        y = 116;
                        count -= 6;

                        PdfPage objectList = document.Pages.Add();
                        if (document.Pages[0].Width < 0)
                        {
                            LogError($"width issue line :7185 draw observation page");
                        }
                        else objectList.Width = document.Pages[0].Width;
                        objectList.Height = document.Pages[0].Height;

                        PageNo += 1;
                        document.Pages[PageNo].Graphics.DrawString($"Observation Photographs", titleHelvetica, customBrush, 35, 83 + 4);
                    }
                    document.Pages[PageNo].Graphics.DrawString($"Observation #{item.number} Image", titleHelvetica, customBrush, x, y);
                    var mem = new MemoryStream(item.image_bytes);
                    try
                    {
                        var img = new PdfPngImage(mem);
                        var width = img.Width / 243.0;
                        var height = img.Height / 200.0;
                        var scalingFactor = width > height ? width : height;
                        var a = (200 - (img.Height / scalingFactor)) / 2.0;
                        var b = (243 - (img.Width / scalingFactor)) / 2.0;
                        document.Pages[PageNo].Graphics.DrawImage(img, x + b, y + 20 + a, img.Width / scalingFactor, img.Height / scalingFactor);
                    }
                    catch
                    {
                        mem.Position = 0;
                        var img = new PdfJpegImage(mem);
                        var width = img.Width / 243.0;
                        var height = img.Height / 200.0;
                        var scalingFactor = width > height ? width : height;
                        var a = (200 - (img.Height / scalingFactor)) / 2.0;
                        var b = (243 - (img.Width / scalingFactor)) / 2.0;
                        document.Pages[PageNo].Graphics.DrawImage(img, x + b, y + 20 + a, img.Width / scalingFactor, img.Height / scalingFactor);
                    }
                }
            }

            void NewObservationPage()
            {
                string source = PDFTemplates.EICRObservationsContinuation;

                switch (PDF_COLOR)
                {
                    case "BLUE":
                        source = PDFTemplates.EICRObservationContinuationBlue;
                        break;
                    case "PURPLE":
                        source = PDFTemplates.EICRObservationContinuationPurple;
                        break;
                    case "RED":
                        source = PDFTemplates.EICRObservationContinuationRed;
                        break;
                }
                MemoryStream mem = new MemoryStream(Convert.FromBase64String(source));
                document.AppendFile(mem);
                if (PageNo == 2)
                {
                    slo.X = 69;
                    slo.Width = 452 + 5;
                    slo.Y = 699;
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                    DrawString("See Continuation Page(s)");
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    PageNo = document.Pages.Count() - 2;
                }
                PageNo += 1;
                C1 = "";
                C2 = "";
                C3 = "";
                FI = "";
                NV = "";
                LIM = "";
                combinedY = 0;

                //GRAPHICS
                document.Pages[PageNo].Graphics.DrawString("Observations", titleHelvetica, customBrush, 35, 86);

                slo.Y = 132;
                slo.X = 545;
                slo.Height = 20;
                //following line is to delete extra N/A in included image
                if (certificate.observations.Count > 0)
                {
                    slo.X = 362;
                    slo.Y = 131;
                    DrawString("N/A");
                    slo.X = 544;
                    DrawTick(544, 126, 15, 15);
                }
                slo.Height = 10;
                slo.X = 22;
                slo.Y = 159 + 10;
            }

            void DrawSeperationLine()
            {
                slo.Y += 5;
                document.Pages[PageNo].Graphics.DrawLine(blackPen, 21.5, slo.Y, 575, slo.Y);
                slo.Y += 3;
                combinedY += 8;
            }

            double yLimit; int observationCount = 0;
            foreach (var observation in certificate.observations)
            {
                observationCount += 1;
                slo.Width = 455;
                var comment = observation.comment;
                if (string.IsNullOrEmpty(comment))
                    comment = "N/A";
                var stringHeight = PdfTextEngine.GetStringHeight(comment!, sao.Font, slo.Width, slo.ForceLongWordsWrap);

                if (PageNo == 2)
                {
                    yLimit = 185;
                }
                else
                {
                    yLimit = 508 + 2 + 5;
                }
                combinedY += stringHeight;
                if (combinedY >= yLimit)
                {
                    slo.X = 188.2;
                    slo.Y = 749;
                    if (!string.IsNullOrEmpty(C1))
                        DrawString(C1.Substring(1));
                    else DrawString("");
                    slo.Y = 771;
                    if (!string.IsNullOrEmpty(C2))
                        DrawString(C2.Substring(1));
                    else DrawString("");
                    slo.Y = 794;
                    if (!string.IsNullOrEmpty(LIM))
                        DrawString(LIM.Substring(1));
                    else DrawString("");
                    slo.X = 460;
                    slo.Y = 749;
                    if (!string.IsNullOrEmpty(C3))
                        DrawString(C3.Substring(1));
                    else DrawString("");
                    slo.Y = 771;
                    if (!string.IsNullOrEmpty(FI))
                        DrawString(FI.Substring(1));
                    else DrawString("");
                    slo.Y = 794;
                    if (!string.IsNullOrEmpty(NV))
                        DrawString(NV.Substring(1));
                    else DrawString("");

                    NewObservationPage();
                }
                slo.X = 22;
                slo.Width = 44;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                DrawString(observation.number.ToString());
                slo.X = 70;
                slo.Width = 455;
                slo.Height = 190;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                DrawString(observation.comment);
                slo.X = 527;
                slo.Width = 45;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                if (observation.result == ScheduleResult.NotSet)
                {
                    PdfPngImage img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.NA)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                else if (observation.result == ScheduleResult.C1)
                {
                    sao.Brush = redBrush;
                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.C1)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                    C1 = C1 + "," + observation.number.ToString();
                }
                else if (observation.result == ScheduleResult.C2)
                {
                    sao.Brush = orangeBrush;

                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.C2)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                    C2 = C2 + "," + observation.number.ToString();
                }
                else if (observation.result == ScheduleResult.C3)
                {
                    sao.Brush = lightBlueBrush;

                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.C3)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                    C3 = C3 + "," + observation.number.ToString();
                }
                else if (observation.result == ScheduleResult.Fail)
                {
                    sao.Brush = redBrush;

                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.Fail)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                else if (observation.result == ScheduleResult.FI)
                {
                    sao.Brush = orangeBrush;

                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.FI)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                    FI = FI + "," + observation.number.ToString();
                }
                else if (observation.result == ScheduleResult.LIM)
                {
                    sao.Brush = darkBlueBrush;

                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.LIM)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                    LIM = LIM + "," + observation.number.ToString();
                }
                else if (observation.result == ScheduleResult.NA)
                {
                    sao.Brush = greenBrush;

                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.NA)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                else if (observation.result == ScheduleResult.NV)
                {
                    sao.Brush = darkBlueBrush;

                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.NV)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                    NV = NV + "," + observation.number.ToString();
                }
                else if (observation.result == ScheduleResult.Pass)
                {
                    sao.Brush = greenBrush;

                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.Pass)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                else
                {
                    sao.Brush = brush;
                    var img = new PdfPngImage(new MemoryStream(Convert.FromBase64String(PDFTemplates.NA)));
                    document.Pages[PageNo].Graphics.DrawImage(img, slo.X + 13, slo.Y - 1.5, 20, 12);
                }
                sao.Brush = brush;
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                if (stringHeight < 8)
                {
                    stringHeight = 8;
                }
                slo.Y = slo.Y + stringHeight;
                DrawSeperationLine();
                if (C1.Contains("..."))
                    C1 = C1.Substring(0, C1.LastIndexOf('.') + 1);
                if (C2.Contains("..."))
                    C2 = C2.Substring(0, C2.LastIndexOf('.') + 1);
                if (C3.Contains("..."))
                    C3 = C3.Substring(0, C3.LastIndexOf('.') + 1);
                if (FI.Contains("..."))
                    FI = FI.Substring(0, FI.LastIndexOf('.') + 1);
                if (LIM.Contains("..."))
                    LIM = LIM.Substring(0, LIM.LastIndexOf('.') + 1);
                if (NV.Contains("..."))
                    NV = NV.Substring(0, NV.LastIndexOf('.') + 1);
                if (C1.Length > 24 && !C1.Contains("..."))
                {
                    var indx = C1.LastIndexOf(',');
                    C1 = C1.Substring(0, indx) + "...";
                }
                if (C2.Length > 24 && !C2.Contains("..."))
                {
                    var indx = C2.LastIndexOf(',');
                    C2 = C2.Substring(0, indx) + "...";
                }
                if (C3.Length > 24 && !C3.Contains("..."))
                {
                    var indx = C3.LastIndexOf(',');
                    C3 = C3.Substring(0, indx) + "...";
                }
                if (LIM.Length > 24 && !LIM.Contains("..."))
                {
                    var indx = LIM.LastIndexOf(',');
                    LIM = LIM.Substring(0, indx) + "...";
                }
                if (FI.Length > 24 && !FI.Contains("..."))
                {
                    var indx = FI.LastIndexOf(',');
                    FI = FI.Substring(0, indx) + "...";
                }
                if (NV.Length > 24 && !NV.Contains("..."))
                {
                    var indx = NV.LastIndexOf(',');
                    NV = NV.Substring(0, indx) + "...";
                }
                if (observationCount == certificate.observations.Count() && PageNo == 2)
                {
                    slo.X = 188.2;
                    slo.Y = 749;
                    if (!string.IsNullOrEmpty(C1))
                        DrawString(C1.Substring(1));
                    else DrawString("");
                    slo.Y = 771;
                    if (!string.IsNullOrEmpty(C2))
                        DrawString(C2.Substring(1));
                    else DrawString("");
                    slo.Y = 794;
                    if (!string.IsNullOrEmpty(LIM))
                        DrawString(LIM.Substring(1));
                    else DrawString("");
                    slo.X = 460;
                    slo.Y = 749;
                    if (!string.IsNullOrEmpty(C3))
                        DrawString(C3.Substring(1));
                    else DrawString("");
                    slo.Y = 771;
                    if (!string.IsNullOrEmpty(FI))
                        DrawString(FI.Substring(1));
                    else DrawString("");
                    slo.Y = 794;
                    if (!string.IsNullOrEmpty(NV))
                        DrawString(NV.Substring(1));
                    else DrawString("");
                }
            }
            //adding left values at the end 

            slo.X = 188.2;
            slo.Y = 749;


            if (!string.IsNullOrEmpty(C1))
                DrawString(C1.Substring(1));
            else DrawString("");

            slo.Y = 771;

            if (!string.IsNullOrEmpty(C2))
                DrawString(C2.Substring(1));
            else DrawString("");

            slo.Y = 794;

            if (!string.IsNullOrEmpty(LIM))
                DrawString(LIM.Substring(1));
            else DrawString("");

            slo.X = 460;
            slo.Y = 749;

            if (!string.IsNullOrEmpty(C3))
                DrawString(C3.Substring(1));
            else DrawString("");

            slo.Y = 771;

            if (!string.IsNullOrEmpty(FI))
                DrawString(FI.Substring(1));
            else DrawString("");

            slo.Y = 794;

            if (!string.IsNullOrEmpty(NV))
                DrawString(NV.Substring(1));
            else DrawString("");
            PageNo = document.Pages.Count() - 1;
            DrawObservationImages();
        }
        #endregion
    }
}
