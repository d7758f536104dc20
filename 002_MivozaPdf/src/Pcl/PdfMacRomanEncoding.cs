using System.Text;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// MacRomanEncoding (Mac OS Roman, code page 10000).
    /// </summary>
    internal class PdfMacRomanEncoding : PdfSingleByteEncoding
    {
        private static readonly char[] macRomanTable = BuildTable();

        /// <summary>
        /// The shared instance; it must not be changed.
        /// </summary>
        internal static readonly PdfMacRomanEncoding Instance = new PdfMacRomanEncoding();

        internal PdfMacRomanEncoding() : base("/MacRomanEncoding", macRomanTable)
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

            return Encoding.GetEncoding(10000).GetChars(codes);
        }
    }
}
