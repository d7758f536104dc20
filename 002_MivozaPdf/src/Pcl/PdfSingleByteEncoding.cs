using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A single-byte encoding: the named ones (WinAnsi, PDFDoc, MacRoman) derive from it, as does one built into a font
    /// program (a symbolic font's own code map). Text extraction tells the glyph byte width by this type; codes are mapped
    /// with SetDifference.
    /// </summary>
    internal class PdfSingleByteEncoding : PdfEncoding
    {
        internal PdfSingleByteEncoding() : base(null, null)
        {
        }

        internal PdfSingleByteEncoding(string name, char[] table) : base(name, table)
        {
        }
    }
}
