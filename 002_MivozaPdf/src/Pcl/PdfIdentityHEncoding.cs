using System.Text;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Two-byte encoding whose codes are the UTF-16 values of the characters, big-endian, as the
    /// Identity-H and the Uni*-UCS2 CMaps use them.
    /// </summary>
    internal class PdfIdentityHEncoding : PdfEncoding
    {
        /// <summary>
        /// The shared instance; it must not be changed.
        /// </summary>
        internal static readonly PdfIdentityHEncoding Instance = new PdfIdentityHEncoding();

        internal PdfIdentityHEncoding() : base("/Identity-H", null)
        {
        }

        internal override byte[] Encode(string text)
        {
            return Encoding.BigEndianUnicode.GetBytes(text);
        }

        internal override string Decode(byte[] data, int offset, int length)
        {
            return Encoding.BigEndianUnicode.GetString(data, offset, length);
        }

        internal override bool CanEncode(string text)
        {
            return true;
        }

        internal override char[] GetChars(int code)
        {
            char[] mapped = base.GetChars(code);
            return mapped ?? new char[] { (char)code };
        }
    }
}
