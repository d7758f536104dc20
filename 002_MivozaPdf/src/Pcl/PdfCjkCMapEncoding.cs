using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A two-byte encoding of a predefined CJK CMap other than the UCS2 and Identity ones. Text extraction tells the glyph byte width by this type; codes are mapped with
    /// SetDifference.
    /// </summary>
    internal class PdfCjkCMapEncoding : PdfEncoding
    {
        internal PdfCjkCMapEncoding() : base(null, null)
        {
        }
    }
}
