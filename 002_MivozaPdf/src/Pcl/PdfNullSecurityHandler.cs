/*
 * Stands in for encryption in an unencrypted document, so every method returns or writes its input
 * unchanged. The streamed-write methods keep no state between calls, which means Begin, Write and
 * End can come in any order without effect.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The security handler of a document that is not encrypted: data passes through unchanged and no
    /// /Encrypt dictionary is written.
    /// </summary>
    internal class PdfNullSecurityHandler : PdfSecurityHandler
    {
        internal override PdfCosDictionaryContainer CreateEncryptDictionary()
        {
            return null;
        }

        internal override byte[] Encrypt(byte[] data, int objectNumber, int generationNumber)
        {
            // Returns the caller's own array rather than a copy, so later changes to the result
            // also change the input.
            return data;
        }

        internal override byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override PdfStream EncryptStream(PdfStream data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override PdfStream DecryptStream(PdfStream data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override void EncryptTo(Stream source, Stream output, int objectNumber, int generationNumber)
        {
            // Copies from the source's current position to its end.
            source.CopyTo(output);
        }

        internal override void BeginStreamData(int objectNumber, int generationNumber)
        {
        }

        internal override void WriteStreamData(byte[] data, int offset, int count, Stream output)
        {
            // Writes straight through with no buffering, so EndStreamData has nothing left to
            // flush.
            output.Write(data, offset, count);
        }

        internal override void EndStreamData(Stream output)
        {
        }
    }
}
