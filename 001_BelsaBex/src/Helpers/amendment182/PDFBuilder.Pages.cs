using BelsaBex.Models;
using Mivoza.Pdf.Graphics;

namespace BelsaBex.Helpers.amendment182;

/// <summary>
/// The members the other parts of the builder use by these names: CreateEIC lays its text out through size and
/// appearance, which are the shared slo and sao that DrawString draws with; the observation pages keep their running
/// code lists and height in fields, and hand page breaks, dividers and photo pages to the observation and image
/// sections (PDFBuilder.ObservationAndImageSections).
/// </summary>
public partial class PDFBuilder
{
    private PdfStringLayoutOptions size => slo;
    private PdfStringAppearanceOptions appearance => sao;

    // The observation numbers of each code on the current page, each prefixed with a comma, for its summary block.
    private string C1 = "", C2 = "", C3 = "", FI = "", NV = "", LIM = "";

    // The height already used on the current observation page.
    private double combinedY;

    // The certificate whose observations and images are being drawn.
    private certificate currentCertificate;

    /// <summary>Starts an observation continuation page; its code lists and height begin empty.</summary>
    private Task ShowNextPage() => CreateObservationsSection(currentCertificate);

    /// <summary>Draws the divider under an observation row and counts its height.</summary>
    private void UpdateCombinedY() => DrawObservationDivider();

    /// <summary>Ends the observations with the pages of their photographs.</summary>
    private void FinishPage() => CreateObservationPhotos(currentCertificate);

    /// <summary>Adds the pages of the certificate's associated images.</summary>
    private void DrawImages() => CreateAssociatedImagePhotos(currentCertificate);

    /// <summary>Writes a schedule item's comment beside its result.</summary>
    private void DrawScheduleItemNotes(schedule_item scheduleItem) => SSFDrawScheduleResult(scheduleItem);
}

/// <summary>The row position of the installation schedule of test results, moved on by DrawLine.</summary>
public struct SSF_1_5_5_INSTALLATION_SCHEDULE_OF_TEST_RESULT_LAYOUT
{
    public double combinedY;
}

/// <summary>The row position of the schedule of test results, moved on by DrawLine.</summary>
public struct SSF_1_3_3_TEST_RESULT_LAYOUT
{
    public double combinedY;
}

/// <summary>A box given by its left, top, width and height, as the blank forms give their rows.</summary>
public class RectD : PdfVisualRectangle
{
    public RectD(double left, double top, double width, double height) : base(left, top, width, height)
    {
    }
}

static class PdfGraphicsRectangleExtensions
{
    /// <summary>Draws the text in the box, aligned as the layout options say.</summary>
    public static void DrawString(this PdfGraphics graphics, string s, PdfFont font, PdfBrush brush, PdfVisualRectangle rectangle, PdfStringLayoutOptions layout)
    {
        var box = new PdfStringLayoutOptions(layout) { X = rectangle.Left, Y = rectangle.Top, Width = rectangle.Width, Height = rectangle.Height };
        graphics.DrawString(s, new PdfStringAppearanceOptions(font, null, brush), box);
    }
}
