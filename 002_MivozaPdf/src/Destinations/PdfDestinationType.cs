/*
 * Ways a destination is given: by page, by page number or by name.
 */
namespace Mivoza.Pdf.Destinations
{
    public enum PdfDestinationType
    {
        PageDestination,
        PageNumberDestination,
        NamedDestination
    }
}
