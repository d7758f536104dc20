using System.Collections.Generic;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The encoding a ToUnicode CMap describes: each code, one or two bytes long, maps to text.
    /// Codes are added with SetDifference and their byte lengths with SetCodeLength.
    /// </summary>
    internal class PdfToUnicodeEncoding : PdfEncoding
    {
        private Dictionary<int, int> codeLengths = new Dictionary<int, int>();

        internal PdfToUnicodeEncoding() : base(null, null)
        {
        }

        /// <summary>
        /// Records that code is codeLength bytes long.
        /// </summary>
        internal void SetCodeLength(int code, int codeLength)
        {
            codeLengths[code] = codeLength;
        }

        /// <summary>
        /// Tells whether a one-byte code is mapped.
        /// </summary>
        internal bool IsOneByteCode(byte code)
        {
            int length;
            return codeLengths.TryGetValue(code, out length) && length == 1;
        }

        /// <summary>
        /// Tells whether a two-byte code is mapped.
        /// </summary>
        internal bool IsTwoByteCode(int code)
        {
            int length;
            return codeLengths.TryGetValue(code, out length) && length == 2;
        }
    }
}
