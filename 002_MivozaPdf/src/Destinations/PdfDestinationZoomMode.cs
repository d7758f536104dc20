/*
 * Destination view modes; XYZ is 0, so it is the default value.
 */
namespace Mivoza.Pdf.Destinations
{
    public enum PdfDestinationZoomMode
    {
        XYZ,
        Fit,
        FitH,
        FitV,
        FitR,
        FitB,
        FitBH,
        FitBV
    }
}
