using System.Text;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// WinAnsiEncoding (Windows code page 1252), the single-byte encoding of the standard fonts and
    /// of the library's own ASCII work. The five codes that 1252 leaves unused map to the characters
    /// with the same number, so any byte string decodes and encodes back unchanged.
    /// </summary>
    internal class PdfWinAnsiEncoding : PdfSingleByteEncoding
    {
        private static readonly char[] winAnsiTable = BuildTable();

        /// <summary>
        /// The shared instance; it must not be changed.
        /// </summary>
        internal static readonly PdfWinAnsiEncoding Instance = new PdfWinAnsiEncoding();

        internal PdfWinAnsiEncoding() : base("/WinAnsiEncoding", winAnsiTable)
        {
        }

        private static char[] BuildTable()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            byte[] codes = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                codes[i] = (byte)i;
            }

            return Encoding.GetEncoding(1252).GetChars(codes);
        }
    }
}
