using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDFDocEncoding, the single-byte encoding of PDF text strings. It agrees with ISO Latin-1
    /// except for codes 18h-1Fh (spacing accents), 80h-A0h (punctuation, ligatures and a few
    /// letters) and the unused 7Fh, 9Fh and ADh, which map to the characters with the same number.
    /// </summary>
    internal class PdfPdfDocEncoding : PdfSingleByteEncoding
    {
        private static readonly char[] pdfDocTable = BuildTable();

        /// <summary>
        /// The shared instance; it must not be changed.
        /// </summary>
        internal static readonly PdfPdfDocEncoding Instance = new PdfPdfDocEncoding();

        internal PdfPdfDocEncoding() : base("/PDFDocEncoding", pdfDocTable)
        {
        }

        private static char[] BuildTable()
        {
            char[] table = new char[256];
            for (int i = 0; i < 256; i++)
            {
                table[i] = (char)i;
            }

            "\u02D8\u02C7\u02C6\u02D9\u02DD\u02DB\u02DA\u02DC".CopyTo(0, table, 0x18, 8);
            ("\u2022\u2020\u2021\u2026\u2014\u2013\u0192\u2044\u2039\u203A\u2212\u2030\u201E\u201C\u201D\u2018" +
             "\u2019\u201A\u2122\uFB01\uFB02\u0141\u0152\u0160\u0178\u017D\u0131\u0142\u0153\u0161\u017E").CopyTo(0, table, 0x80, 31);
            table[0xA0] = '\u20AC';
            return table;
        }
    }
}
