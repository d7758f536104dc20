using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A mixed one- and two-byte encoding, as the Shift-JIS CMaps use: a lead byte of 128 or more starts a two-byte code. Text extraction tells the glyph byte width by this type; codes are mapped with
    /// SetDifference.
    /// </summary>
    internal class PdfMixedByteEncoding : PdfEncoding
    {
        internal PdfMixedByteEncoding() : base(null, null)
        {
        }
    }
}
