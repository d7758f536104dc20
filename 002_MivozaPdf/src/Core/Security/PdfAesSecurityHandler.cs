#region Using Directives

using System;
using System.Security.Cryptography;
using System.Text;

using Mivoza.Pdf.Pcl;

using Mivoza.Pdf.Core.Cos;

#endregion

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// The standard security handler with AES encryption: 128-bit keys (V 4, R 4, AESV2) or 256-bit
    /// keys (V 5, R 5, or R 6 with enhanced password validation; AESV3). Each encrypted string or
    /// stream is a random 16-byte IV followed by the AES-CBC data with PKCS#7 padding.
    /// </summary>
    public class PdfAesSecurityHandler : PdfStandardSecurityHandler
    {
        private static readonly byte[] aesSalt = new byte[] { 0x73, 0x41, 0x6C, 0x54 }; // "sAlT"

        private bool useEnhancedPasswordValidation;

        /// <summary>
        /// The 32-byte file key of AES-256.
        /// </summary>
        private byte[] fileKey;

        private byte[] userEncryptionKey;
        private byte[] ownerEncryptionKey;
        private byte[] encryptedPermissions;

        /// <summary>
        /// Creates a new AES security handler with a 128-bit key.
        /// </summary>
        public PdfAesSecurityHandler()
        {
        }

        /// <summary>
        /// Gets or sets whether 256-bit keys use the revision 6 password hash (PDF 2.0) instead of
        /// revision 5.
        /// </summary>
        public bool UseEnhancedPasswordValidation
        {
            get { return useEnhancedPasswordValidation; }
            set { useEnhancedPasswordValidation = value; }
        }

        internal override void PrepareForWriting()
        {
            this.Revision = this.KeySize == 256 ? (useEnhancedPasswordValidation ? 6 : 5) : 4;
            base.PrepareForWriting();
        }

        internal override void ComputeKeys(byte[] ownerKeyValue)
        {
            if (this.KeySize != 256)
            {
                base.ComputeKeys(ownerKeyValue);
                return;
            }

            // AES-256: a random file key, wrapped once with a key from the user password (UE) and
            // once with a key from the owner password (OE).
            fileKey = RandomNumberGenerator.GetBytes(32);

            byte[] userPassword = PreparePassword(this.UserPassword);
            byte[] ownerPassword = PreparePassword(this.OwnerPassword ?? this.UserPassword);

            byte[] userSalts = RandomNumberGenerator.GetBytes(16);
            byte[] u = new byte[48];
            Buffer.BlockCopy(ComputeHash(userPassword, userSalts, 0, null), 0, u, 0, 32);
            Buffer.BlockCopy(userSalts, 0, u, 32, 16);
            userEncryptionKey = WrapKey(ComputeHash(userPassword, userSalts, 8, null), fileKey, true);

            byte[] ownerSalts = RandomNumberGenerator.GetBytes(16);
            byte[] o = new byte[48];
            Buffer.BlockCopy(ComputeHash(ownerPassword, ownerSalts, 0, u), 0, o, 0, 32);
            Buffer.BlockCopy(ownerSalts, 0, o, 32, 16);
            ownerEncryptionKey = WrapKey(ComputeHash(ownerPassword, ownerSalts, 8, u), fileKey, true);

            this.userKey = u;
            this.ownerKey = o;

            byte[] perms = new byte[16];
            long p = this.Permissions;
            for (int i = 0; i < 4; i++)
            {
                perms[i] = (byte)(p >> (8 * i));
            }
            perms[4] = perms[5] = perms[6] = perms[7] = 0xFF;
            perms[8] = (byte)(this.EncryptMetadata ? 'T' : 'F');
            perms[9] = (byte)'a';
            perms[10] = (byte)'d';
            perms[11] = (byte)'b';
            Buffer.BlockCopy(RandomNumberGenerator.GetBytes(4), 0, perms, 12, 4);
            using (Aes aes = Aes.Create())
            {
                aes.Key = fileKey;
                encryptedPermissions = aes.EncryptEcb(perms, PaddingMode.None);
            }
        }

        /// <summary>
        /// Recovers the AES-256 file key of a loaded document once its password has been checked:
        /// unwraps UE with the user password or OE with the owner password.
        /// </summary>
        internal void RecoverFileKey(bool isUserPassword, byte[] userKeyValue, byte[] userEncryptionKeyValue, byte[] ownerKeyValue, byte[] ownerEncryptionKeyValue, byte[] encryptedPermissionsValue)
        {
            byte[] u = new byte[48];
            Buffer.BlockCopy(userKeyValue, 0, u, 0, 48);

            byte[] intermediateKey;
            byte[] wrappedKey;
            if (isUserPassword)
            {
                intermediateKey = ComputeHash(PreparePassword(this.UserPassword), Slice(userKeyValue, 32, 16), 8, null);
                wrappedKey = userEncryptionKeyValue;
            }
            else
            {
                intermediateKey = ComputeHash(PreparePassword(this.OwnerPassword), Slice(ownerKeyValue, 32, 16), 8, u);
                wrappedKey = ownerEncryptionKeyValue;
            }

            if (wrappedKey == null || wrappedKey.Length < 32)
            {
                throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException((isUserPassword ? PdfNames.UE : PdfNames.OE) + " value has invalid length.");
            }

            fileKey = WrapKey(intermediateKey, Slice(wrappedKey, 0, 32), false);
            userEncryptionKey = userEncryptionKeyValue;
            ownerEncryptionKey = ownerEncryptionKeyValue;
            encryptedPermissions = encryptedPermissionsValue;
        }

        internal override PdfCosDictionaryContainer CreateEncryptDictionary()
        {
            PdfCosDictionaryContainer dictionary = base.CreateEncryptDictionary();
            bool aes256 = this.KeySize == 256;

            PdfCosDictionary cryptFilter = new PdfCosDictionary();
            cryptFilter[PdfNames.CFM] = aes256 ? PdfNames.AESV3 : PdfNames.AESV2;
            cryptFilter["/AuthEvent"] = new PdfCosName("/DocOpen");
            cryptFilter[PdfNames.Length] = new PdfCosNumber(aes256 ? 32 : 16);
            PdfCosDictionary cryptFilters = new PdfCosDictionary();
            cryptFilters["/StdCF"] = cryptFilter;

            dictionary[PdfNames.V] = new PdfCosNumber(aes256 ? 5 : 4);
            dictionary[PdfNames.R] = new PdfCosNumber(aes256 ? (useEnhancedPasswordValidation ? 6 : 5) : 4);
            dictionary[PdfNames.CF] = cryptFilters;
            dictionary[PdfNames.StmF] = new PdfCosName("/StdCF");
            dictionary["/StrF"] = new PdfCosName("/StdCF");
            if (!this.EncryptMetadata)
            {
                dictionary[PdfNames.EncryptMetadata] = new PdfCosBoolean(false);
            }
            if (aes256)
            {
                dictionary[PdfNames.UE] = new PdfCosString(userEncryptionKey);
                dictionary[PdfNames.OE] = new PdfCosString(ownerEncryptionKey);
                dictionary[PdfNames.Perms] = new PdfCosString(encryptedPermissions);
            }

            return dictionary;
        }

        internal override byte[] Encrypt(byte[] data, int objectNumber, int generationNumber)
        {
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            using (Aes aes = Aes.Create())
            {
                aes.Key = this.GetKey(objectNumber, generationNumber);
                byte[] encrypted = aes.EncryptCbc(data, iv, PaddingMode.PKCS7);
                byte[] result = new byte[16 + encrypted.Length];
                Buffer.BlockCopy(iv, 0, result, 0, 16);
                Buffer.BlockCopy(encrypted, 0, result, 16, encrypted.Length);
                return result;
            }
        }

        internal override byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
        {
            if (data.Length < 16)
            {
                return new byte[0];
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = this.GetKey(objectNumber, generationNumber);
                return aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), new ReadOnlySpan<byte>(data, 0, 16), PaddingMode.PKCS7);
            }
        }

        /// <summary>
        /// AES-128 keys are derived per object (with the "sAlT" suffix); AES-256 uses the file key.
        /// </summary>
        private byte[] GetKey(int objectNumber, int generationNumber)
        {
            return this.KeySize == 256 ? fileKey : this.GetObjectEncryptionKey(objectNumber, generationNumber, aesSalt);
        }

        /// <summary>
        /// The AES-256 password hash of password, 8 bytes of salts from saltOffset and, for the owner
        /// password, the 48-byte U value: SHA-256 for revision 5, the iterated hash for revision 6.
        /// </summary>
        private byte[] ComputeHash(byte[] password, byte[] salts, int saltOffset, byte[] u)
        {
            byte[] input = new byte[password.Length + 8 + (u != null ? 48 : 0)];
            Buffer.BlockCopy(password, 0, input, 0, password.Length);
            Buffer.BlockCopy(salts, saltOffset, input, password.Length, 8);
            if (u != null)
            {
                Buffer.BlockCopy(u, 0, input, password.Length + 8, 48);
            }

            byte[] hash = new Sha256Digest().ComputeFullHash(input);

            if (this.Revision == 6)
            {
                hash = this.ComputeStrongHash(password, hash, u);
            }

            return hash;
        }

        /// <summary>
        /// Wraps (encrypt) or unwraps a 32-byte key with AES-256-CBC, a zero IV and no padding.
        /// </summary>
        private static byte[] WrapKey(byte[] key, byte[] data, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                return encrypt ? aes.EncryptCbc(data, new byte[16], PaddingMode.None) : aes.DecryptCbc(data, new byte[16], PaddingMode.None);
            }
        }

        /// <summary>
        /// SASLprep of the password, as UTF-8, at most 127 bytes (as the password checks do).
        /// </summary>
        private static byte[] PreparePassword(string password)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(SaslPrep.RebuildQueue(password ?? ""));
            return bytes.Length > 127 ? Slice(bytes, 0, 127) : bytes;
        }

        private static byte[] Slice(byte[] data, int offset, int length)
        {
            byte[] result = new byte[length];
            Buffer.BlockCopy(data, offset, result, 0, length);
            return result;
        }
    }
}
