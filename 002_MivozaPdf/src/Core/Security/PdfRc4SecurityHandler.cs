#region Using Directives

using System;

using Mivoza.Pdf.Core.Cos;

#endregion

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// The standard security handler with RC4 encryption: 40-bit keys (V 1, R 2) or 128-bit keys
    /// (V 2, R 3). The keys are derived from the passwords by PdfStandardSecurityHandler.
    /// </summary>
    public class PdfRc4SecurityHandler : PdfStandardSecurityHandler
    {
        /// <summary>
        /// Creates a new RC4 security handler with a 128-bit key.
        /// </summary>
        public PdfRc4SecurityHandler()
        {
        }

        internal override void PrepareForWriting()
        {
            // A handler that is written gets the revision that matches its key size.
            this.Revision = this.KeySize == 40 ? 2 : 3;
            base.PrepareForWriting();
        }

        internal override PdfCosDictionaryContainer CreateEncryptDictionary()
        {
            PdfCosDictionaryContainer dictionary = base.CreateEncryptDictionary();

            dictionary[PdfNames.V] = new PdfCosNumber(this.KeySize == 40 ? 1 : 2);
            dictionary[PdfNames.R] = new PdfCosNumber(this.KeySize == 40 ? 2 : 3);

            return dictionary;
        }

        internal override byte[] Encrypt(byte[] data, int objectNumber, int generationNumber)
        {
            return this.ApplyRC4(data, objectNumber, generationNumber);
        }

        internal override byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
        {
            // RC4 is symmetric: decrypting runs the same key stream over the data.
            return this.ApplyRC4(data, objectNumber, generationNumber);
        }

        private byte[] ApplyRC4(byte[] data, int objectNumber, int generationNumber)
        {
            byte[] key = this.GetObjectEncryptionKey(objectNumber, generationNumber, null);
            byte[] result = new byte[data.Length];

            this.SetupRC4(key, 0, key.Length);
            this.EncryptRC4(data, 0, data.Length, result);

            return result;
        }
    }
}
