/*
 * Implements password-based PDF encryption. It keeps the user and owner passwords, the permission
 * bits and the key size, derives the O and U values and the document key from them, and checks a
 * supplied password when a file is opened. For writing, PrepareForWriting runs ComputeKeys, which
 * pads both passwords to 32 bytes and then derives O, then the MD5-based document key (which
 * hashes O), then U (which is RC4-encrypted with that key); CreateEncryptDictionary writes these
 * values out. For reading, CreateForDecryption builds a handler via CreateFromDictionary, tries
 * the password as the user password and then as the owner password, and throws if neither matches.
 * 256-bit keys use SHA-2 hashing and an AES-based iterated hash in place of the MD5/RC4 password
 * steps.
 */
#region Using Directives

using System;
using System.IO;
using System.Linq;
using System.Text;

using Mivoza.Pdf.Pcl;

using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;

#endregion

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// This class implements PDF Standard Security Handler.
    /// </summary>
    public abstract class PdfStandardSecurityHandler : PdfSecurityHandler
    {
        #region Password Padding

        /// <summary>
        /// Fixed 32-byte filler: PadPasswords appends it to passwords shorter than 32 bytes, and
        /// ComputeUserKey hashes or encrypts it to build U.
        /// </summary>
        private byte[] passwordPadding = new byte[]{0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56,
                                             0xFF, 0xFA, 0x01, 0x08, 0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80,
                                             0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A};

        #endregion

        #region Private Fields
        /// <summary>
        /// RC4 permutation shared by SetupRC4 and EncryptRC4; each SetupRC4 overwrites it, so every
        /// encrypt call must directly follow its own setup.
        /// </summary>
        protected byte[] stateRC4 = new byte[0x100];

        /// <summary>
        /// The 32-byte O value: computed by ComputeOwnerKey when writing, or copied from the file's
        /// dictionary when reading.
        /// </summary>
        protected byte[] ownerKey = new byte[32];
        private byte[] paddedOwnerPassword = new byte[32];

        /// <summary>
        /// The 32-byte U value built by ComputeUserKey and compared against the file's U in
        /// CheckUserPassword.
        /// </summary>
        protected byte[] userKey = new byte[32];
        private byte[] paddedUserPassword = new byte[32];

        /// <summary>
        /// (PDF 1.5) Specifies whether to encrypt the document metadata.
        /// True to encrypt document metadata, otherwise false. Default value is true.
        /// </summary>
        private bool encryptMetadata;

        /// <summary>
        /// Specifies the user password.
        /// </summary>
        private string userPassword;

        /// <summary>
        /// Specifies the owner password.
        /// </summary>
        private string ownerPassword;

        /// <summary>
        /// Specifies security handler key size in bits. 
        /// Default value is 128 bits. 
        /// Acceptable values 40, 128, and 256.
        /// </summary>
        private int keySize;

        /// <summary>
        /// R value.
        /// </summary>
        private int revision;

        /// <summary>
        /// User access permissions (P value).
        /// </summary>
        private long permissions;

        /// <summary>
        /// Document encryption key.
        /// </summary>
        private byte[] encryptionKey;

        /// <summary>
        /// Length of the per-object encryption key.
        /// </summary>
        private int objectKeyLength;

        private bool printCondition;

        /// <summary>
        /// Shared MD5 digest for all key steps; ComputeKeys and CheckOwnerPassword replace it, and
        /// GetObjectEncryptionKey needs one of them to have run first.
        /// </summary>
        internal Md5Digest md5;

        /// <summary>
        /// Stores the user password bytes.
        /// </summary>
        private byte[] userPasswordBytes;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates new instance of standard security handler.
        /// </summary>
        public PdfStandardSecurityHandler()
        {
            // The unchecked uint cast stores 0xFFFFFFFC as a positive long: every permission bit
            // is set except the two lowest, and the Enable* properties then clear single bits.
            this.permissions = unchecked((uint)0xFFFFFFFC);
            this.userPassword = null;
            this.ownerPassword = null;

            this.keySize = 128;
            this.encryptMetadata = true;
        }

        #endregion

        #region Public Properties

        public bool EncryptMetadata
        {
            get
            {
                return this.encryptMetadata;
            }
            // Turning metadata encryption on moves a 40-bit key size up to 128; turning it off
            // leaves the key size as it is.
            set
            {
                this.encryptMetadata = value;

                if (this.encryptMetadata == true)
                {
                    if (this.keySize == 40) //no metadata encryption for 40bit
                    {
                        this.keySize = 128;
                    }
                }
            }
        }

        /// <summary>
        /// Sets up user password.
        /// </summary>
        public string UserPassword
        {
            get
            {
                return this.userPassword;
            }
            set
            {
                this.userPassword = value;
                // The encoded bytes, not the string, feed PadPasswords; a null password clears
                // them so the padding alone is used.
                this.userPasswordBytes = this.userPassword != null ? Pcl.PdfWinAnsiEncoding.Instance.Encode(this.userPassword) : null; 
            }
        }

        /// <summary>
        /// Sets up owner password.
        /// </summary>
        public string OwnerPassword
        {
            get
            {
                return this.ownerPassword;
            }
            set
            {
                this.ownerPassword = value;
            }
        }

        /// <summary>
        /// Sets up security handler key size in bits. 
        /// Default value is 128 bits. 
        /// Acceptable values 40, 128, and 256.
        /// </summary>
        public virtual int KeySize
        {
            get
            {
                return this.keySize;
            }
            set
            {
                this.keySize = value;
            }
        }

        public bool EnablePrint
        {
            get
            {
                // Each Enable* getter tests one mask bit of the permissions value; here mask 0x04.
                return ((this.permissions & 0x04) == 0x04);
            }
            set
            {
                if (value == true)
                {
                    this.permissions |= 0x04;
                }
                else
                {
                    // ~0x04 is the int -5, which sign-extends to a long with every bit set except
                    // 0x04, so only that bit is cleared and the upper bits stay set.
                    this.permissions &= ~0x04;
                }
            }
        }

        public bool HighQualityPrint
        {
            get
            {
                return ((this.permissions & 0x800) == 0x800);
            }
            set
            {
                if (value == true)
                {
                    this.permissions |= 0x800;
                }
                else
                {
                    this.permissions &= ~0x800;
                }
            }
        }

        /// <summary>
        /// lets the user modify the document contents
        /// </summary>
        public bool EnableDocumentChange
        {
            get
            {
                return ((this.permissions & 0x08) == 0x08);
            }
            set
            {
                if (value == true)
                {
                    this.permissions |= 0x08;
                }
                else
                {
                    this.permissions &= ~0x08;
                }
            }
        }

        public bool EnableAnnotationsAndFieldsEdit
        {
            get
            {
                return ((this.permissions & 0x20) == 0x20);
            }
            set
            {
                if (value == true)
                {
                    this.permissions |= 0x20;
                }
                else
                {
                    this.permissions &= ~0x20;
                }
            }
        }

        public bool EnableFormsFill
        {
            get
            {

                return ((this.permissions & 0x100) == 0x100);

            }
            set
            {
                if (value == true)
                {
                    this.permissions |= 0x100;
                }
                else
                {
                    this.permissions &= ~0x100;
                }
            }
        }

        public bool EnableDocumentAssembly
        {
            get
            {
                return ((this.permissions & 0x400) == 0x400);
            }
            set
            {
                if (value == true)
                {
                    this.permissions |= 0x400;
                }
                else
                {
                    this.permissions &= ~0x400;
                }
            }
        }

        /// <summary>
        /// (Deprecated in PDF 2.0) Allows content extraction for conforming readers.
        /// </summary>
        public bool EnableContentExtraction
        {
            get
            {

                return ((this.permissions & 0x10) == 0x10);

            }
            set
            {
                if (value == true)
                {
                    this.permissions |= 0x10;
                }
                else
                {
                    this.permissions &= ~0x10;
                }
            }
        }

        /// <summary>
        /// (Deprecated in PDF 2.0) Allows content extraction for accessibility.
        /// </summary>
        public bool EnableContentExtractionForAccessibility
        {
            get
            {
                return ((this.permissions & 0x200) == 0x200);
            }
            set
            {
                if (value == true)
                {
                    this.permissions |= 0x200;
                }
                else
                {
                    this.permissions &= ~0x200;
                }
            }
        }

        internal int Revision
        {
            get { return revision; }
            set { revision = value; }
        }

        internal bool PrintCondition
        {
            get { return printCondition; }
            set { printCondition = value; }
        }

        internal long Permissions
        {
            get { return permissions; }
            set { permissions = value; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Passing null makes ComputeKeys derive O from the passwords rather than take it from a
        /// file.
        /// </summary>
        internal override void PrepareForWriting()
        {
            ComputeKeys(null);
        }

        /// <summary>
        /// The order is required: O needs both padded passwords, the document key hashes O, and U
        /// is encrypted with the document key. A non-null ownerKeyValue is the O read from a file
        /// and replaces the computed one.
        /// </summary>
        internal virtual void ComputeKeys(byte[] ownerKeyValue)
        {
            this.md5 = new Md5Digest();

            this.PadPasswords();

            this.ComputeOwnerKey(ownerKeyValue);

            this.ComputeEncryptionKey();

            this.ComputeUserKey();

            // Per-object key length is the document key length plus 5 object bytes, capped at 16:
            // 5 + 5 = 10 for 40 bits, and min(16 + 5, 16) = 16 for 128 bits.
            if (this.keySize == 128)
            {
                objectKeyLength = 16;
            }
            else
            {
                objectKeyLength = 10;
            }
        }

        /// <summary>
        /// Fills both 32-byte padded buffers: password bytes first (truncated to 32), then the
        /// start of the filler for the rest.
        /// </summary>
        private void PadPasswords()
        {
            //pad user password
            if (this.userPasswordBytes == null)
            {
                // No user password means the padded value is the filler alone.
                Array.Copy(this.passwordPadding, 0, this.paddedUserPassword, 0, 32);
            }
            else
            {
                // A 40-byte password keeps its first 32 bytes; a 5-byte password gets 27 filler
                // bytes after it.
                Array.Copy(this.userPasswordBytes, 0, this.paddedUserPassword, 0, Math.Min(this.userPasswordBytes.Length, 32));

                if (this.userPasswordBytes.Length < 32)
                {
                    Array.Copy(this.passwordPadding, 0, this.paddedUserPassword, this.userPassword.Length, 32 - this.userPasswordBytes.Length);
                }
            }

            //pad owner password
            byte[] ownerPasswordBytes = this.ownerPassword == null ? null : Pcl.PdfWinAnsiEncoding.Instance.Encode(this.ownerPassword);

            // An owner password that is null or empty pads to the filler alone.
            if (ownerPasswordBytes == null || ownerPasswordBytes.Length == 0)
            {
                Array.Copy(this.passwordPadding, 0, this.paddedOwnerPassword, 0, 32);
            }
            else
            {
                Array.Copy(ownerPasswordBytes, 0, this.paddedOwnerPassword, 0, Math.Min(ownerPasswordBytes.Length, 32));

                if (this.ownerPassword.Length < 32)
                {
                    Array.Copy(this.passwordPadding, 0, this.paddedOwnerPassword, this.ownerPassword.Length, 32 - this.ownerPassword.Length);
                }
            }
        }

        /// <summary>
        /// The key is MD5 over the padded user password, O, the 4 permission bytes, the document ID
        /// and, when metadata is not encrypted, four 0xFF bytes; the result is cut to 16 bytes for
        /// 128-bit keys, else 5.
        /// </summary>
        private void ComputeEncryptionKey()
        {
            //compute key
            encryptionKey = new byte[this.keySize == 128 ? 16 : 5];

            MemoryStream stream = new MemoryStream();
            stream.Write(this.paddedUserPassword, 0, this.paddedUserPassword.Length);
            stream.Write(this.ownerKey, 0, this.ownerKey.Length);

            byte[] permissionBytes;

            // Only the low 32 bits are written, lowest byte first; the default 0xFFFFFFFC becomes
            // FC FF FF FF.
            long permissionValue = this.Permissions;

            permissionBytes = new byte[4];
            permissionBytes[0] = (byte)(permissionValue);
            permissionBytes[1] = (byte)(permissionValue >> 8);
            permissionBytes[2] = (byte)(permissionValue >> 16);
            permissionBytes[3] = (byte)(permissionValue >> 24);

            stream.Write(permissionBytes, 0, permissionBytes.Length);

            // The document ID is hashed only when it has been set; without it the key depends on
            // the passwords, O and permissions alone.
            if (this.DocumentId != null)
            {
                stream.Write(this.DocumentId, 0, this.DocumentId.Length);
            }

            if (this.encryptMetadata == false)
            {
                stream.WriteByte(0xFF);
                stream.WriteByte(0xFF);
                stream.WriteByte(0xFF);
                stream.WriteByte(0xFF);
            }

            byte[] hash = this.md5.ComputeHash(stream.ToArray());

            Array.Copy(hash, 0, this.encryptionKey, 0, this.encryptionKey.Length);

            // For 128-bit keys or revision 3, the key is re-hashed 50 times, each round hashing
            // only the current key bytes and keeping the same length.
            if (this.keySize == 128 || this.revision == 3)
            {
                for (int index = 0; index < 50; index++)
                {
                    Array.Copy(this.md5.ComputeHash(this.encryptionKey), 0, this.encryptionKey, 0, this.encryptionKey.Length);
                    this.md5.Reset();
                }
            }
        }

        /// <summary>
        /// Builds O by encrypting the padded user password with a key taken from the MD5 hash of
        /// the padded owner password; when reading, the file's O is copied in instead.
        /// </summary>
        private void ComputeOwnerKey(byte[] ownerKeyValue)
        {
            if (ownerKeyValue == null)
            {
                // For 128-bit keys or revision 3 the hash is fed back through MD5 50 more times
                // before its first 16 or 5 bytes become the RC4 key.
                byte[] hash = this.md5.ComputeHash(this.paddedOwnerPassword);

                if (this.keySize == 128 || this.revision == 3)
                {
                    for (int i = 0; i < 50; i++)
                    {
                        hash = this.md5.ComputeHash(hash);
                    }
                }

                byte[] key = new byte[this.keySize == 128 ? 16 : 5];

                Array.Copy(hash, 0, key, 0, key.Length);

                this.SetupRC4(key, 0, key.Length);
                // First pass: the 32 padded user-password bytes are encrypted straight into
                // ownerKey.
                this.EncryptRC4(this.paddedUserPassword, 0, this.ownerKey.Length, this.ownerKey);

                // Extra passes for 128-bit or revision 3: pass i (1 to 19) re-encrypts O with each
                // key byte XORed with i. CheckOwnerPassword undoes these passes in reverse order.
                if (this.keySize == 128 || this.revision == 3)
                {
                    for (int index = 1; index < 20; index++)
                    {
                        for (int j = 0; j < key.Length; j++)
                        {
                            key[j] = (byte)(hash[j] ^ index);
                        }

                        this.SetupRC4(key, 0, key.Length);
                        this.EncryptRC4(this.ownerKey, 0, this.ownerKey.Length, this.ownerKey);
                    }

                }
            }
            else
            {
                // Reading path: the stored O takes part in the document key hash, so it must be
                // the file's exact value.
                Array.Copy(ownerKeyValue, 0, ownerKey, 0, ownerKey.Length);
            }
        }

        /// <summary>
        /// For 128-bit or revision 3, U is MD5(filler + document ID) in 16 bytes, encrypted 20
        /// times as in the O passes, followed by 16 filler bytes. Otherwise U is the filler
        /// RC4-encrypted once with the document key.
        /// </summary>
        private void ComputeUserKey()
        {
            if (this.keySize == 128 || this.revision == 3)
            {
                MemoryStream stream = new MemoryStream();
                stream.Write(this.passwordPadding, 0, this.passwordPadding.Length);

                if (this.DocumentId != null)
                {
                    stream.Write(this.DocumentId, 0, this.DocumentId.Length);
                }

                byte[] hash = this.md5.ComputeHash(stream.ToArray());

                // Only the first 16 bytes of the hash become U's checked part; CheckUserPassword
                // compares just these 16 in this case.
                Array.Copy(hash, 0, userKey, 0, 16);
                this.SetupRC4(encryptionKey, 0, encryptionKey.Length);
                this.EncryptRC4(userKey, 0, userKey.Length, userKey);

                // The hash buffer is reused to hold the XORed key; with a 5-byte revision-3 key
                // only its first 5 bytes are set and used.
                for (int i = 1; i < 20; i++)
                {
                    for (int j = 0; j < encryptionKey.Length; j++)
                    {
                        hash[j] = (byte)(encryptionKey[j] ^ i);
                    }

                    SetupRC4(hash, 0, encryptionKey.Length);
                    EncryptRC4(userKey, 0, 16, userKey);
                }

                // Bytes 16 to 31 of U are filled with arbitrary values; the password check never
                // compares them.
                Random random = new Random();

                for (int index = 16; index < 32; index++)
                {
                    userKey[index] = (byte)random.Next(256);
                }
            }
            else
            {
                // Older scheme: all 32 filler bytes are encrypted with the 5-byte key to form U.
                this.SetupRC4(this.encryptionKey, 0, this.encryptionKey.Length);
                this.EncryptRC4(this.passwordPadding, 0, this.passwordPadding.Length, this.userKey);
            }
        }

        /// <summary>
        /// Returns encryption key for given document object.
        /// </summary>
        /// <param name="objectID">PDF document object number.</param>
        /// <param name="generationNumber">PDF document object generation number.</param>
        /// <param name="salt">Optional bytes appended before hashing.</param>
        /// <returns>Returns encryption key for given document object.</returns>
        protected byte[] GetObjectEncryptionKey(int objectID, int generationNumber, byte[] salt)
        {
            // Object number contributes its low 3 bytes and generation number its low 2 bytes,
            // lowest first; object 10 generation 0 gives 0A 00 00 00 00.
            byte[] objectBytes = new byte[5];
            objectBytes[0] = (byte)(objectID);
            objectBytes[1] = (byte)(objectID >> 8);
            objectBytes[2] = (byte)(objectID >> 16);

            objectBytes[3] = (byte)(generationNumber);
            objectBytes[4] = (byte)(generationNumber >> 8);

            MemoryStream stream = new MemoryStream();
            stream.Write(this.encryptionKey, 0, this.encryptionKey.Length);
            stream.Write(objectBytes, 0, objectBytes.Length);

            if (salt != null)
            {
                stream.Write(salt, 0, salt.Length);
            }

            // MD5 of document key, object bytes and optional salt; the first objectKeyLength bytes
            // (set by ComputeKeys) are the object key.
            byte[] hash = this.md5.ComputeHash(stream.ToArray());
            byte[] objectKey = new byte[objectKeyLength];

            Array.Copy(hash, 0, objectKey, 0, objectKeyLength);

            return objectKey;
        }
        #endregion

        /// <summary>
        /// RC4 key scheduling: starts from the identity permutation, then swaps each position with
        /// one chosen from the running sum of key bytes. length must be at least 1, since the key
        /// index wraps with % length; shorter keys repeat.
        /// </summary>
        protected void SetupRC4(byte[] key, int offset, int length)
        {
            int i1 = 0;
            int i2 = 0;

            for (int index = 0; index < 256; index++)
            {
                this.stateRC4[index] = (byte)index;
            }

            for (int index = 0; index < 256; index++)
            {
                i2 = ((key[i1 + offset] + this.stateRC4[index]) + i2) & 0xff;

                byte temp = this.stateRC4[index];
                this.stateRC4[index] = this.stateRC4[i2];
                this.stateRC4[i2] = temp;

                // Cycles through the key; with a 5-byte key, byte 0 is used again at positions 5,
                // 10 and so on.
                i1 = (i1 + 1) % length;
            }
        }

        /// <summary>
        /// Generates RC4 keystream from the current state and XORs it with length bytes of dataIn
        /// from offset, writing dataOut from index 0. Encrypting and decrypting are the same
        /// operation; in-place use with offset 0 works because each byte is read before it is
        /// written.
        /// </summary>
        protected void EncryptRC4(byte[] dataIn, int offset, int length, byte[] dataOut)
        {
            // length becomes the end index, so the loop covers offset through offset + length - 1.
            length = length + offset;
            byte temp;
            int i1 = 0;
            int i2 = 0;

            for (int index = offset; index < length; index++)
            {
                i1 = (i1 + 1) & 0xff;
                i2 = (this.stateRC4[i1] + i2) & 0xff;

                temp = this.stateRC4[i1];
                this.stateRC4[i1] = this.stateRC4[i2];
                this.stateRC4[i2] = temp;

                // The output byte's index is shifted back by offset so results always start at
                // dataOut[0].
                dataOut[index - offset] = (byte)(dataIn[index] ^ (this.stateRC4[(this.stateRC4[i1] + this.stateRC4[i2]) & 0xFF]));
            }
        }

        /// <summary>
        /// Adds encryption information to encryption dictionary and returns cos object container.
        /// </summary>
        /// <returns>Cos object container that contains encryption dictionary.</returns>
        internal override PdfCosDictionaryContainer CreateEncryptDictionary()
        {
            PdfCosDictionaryContainer dictionary = new PdfCosDictionaryContainer();

            dictionary[PdfNames.Filter] = PdfNames.Standard; //Name : standard
            // Length holds the key size in bits, for example 128.
            dictionary[PdfNames.Length] = new PdfCosNumber(this.keySize);  //number : key size
            dictionary[PdfNames.O] = new PdfCosString(this.ownerKey); //string : unsigned 32 bytes length
            dictionary[PdfNames.U] = new PdfCosString(this.userKey); //string : unsigned 32 bytes length
            // The cast gives a signed 32-bit value; the default 0xFFFFFFFC is written as -4.
            dictionary[PdfNames.P] = new PdfCosNumber((int)this.Permissions); //number : user permissions

            return dictionary;
        }

        /// <summary>
        /// Returns a handler with no encryption when there is no dictionary. Otherwise the one
        /// password is tried first as user and then as owner password, and
        /// PdfInvalidPasswordException is thrown if neither matches.
        /// </summary>
        internal static PdfSecurityHandler CreateForDecryption(PdfCosDictionaryContainer encryptDictionary, byte[] documentId, string password)
        {
            if (encryptDictionary == null)
            {
                return new PdfNullSecurityHandler();
            }
            
            byte[] userKeyValue;
            byte[] ownerKeyValue;
            byte[] userEncryptionKey;
            byte[] ownerEncryptionKey;

            byte[] encryptedPermissions;

            PdfStandardSecurityHandler handler = PdfStandardSecurityHandler.CreateFromDictionary(encryptDictionary, documentId, password, out userKeyValue, out ownerKeyValue, out userEncryptionKey, out ownerEncryptionKey, out encryptedPermissions);

            // For non-256-bit keys this call also runs ComputeKeys, leaving the document key set
            // for that password.
            bool isUserPassword = handler.CheckUserPassword(userKeyValue, ownerKeyValue);
           

            if (!isUserPassword)
            {
               
                // The owner check rebuilds the user password from O and then runs
                // CheckUserPassword again, so a match also leaves the document key computed.
                bool isOwnerPassword = handler.CheckOwnerPassword(userKeyValue, ownerKeyValue);
            
                if (!isOwnerPassword)
                {
                    throw new PdfInvalidPasswordException("Can not decrypt pdf file. Invalid password.");
                }
            }          
            
           
            // For 256-bit keys the password checks only validate; the file key is then recovered
            // by the AES handler, which is told which password matched.
            if (handler.KeySize == 256)
            {
                ((PdfAesSecurityHandler)handler).RecoverFileKey(isUserPassword, userKeyValue, userEncryptionKey, ownerKeyValue, ownerEncryptionKey, encryptedPermissions);
            }
            

            return handler;
        }

        /// <summary>
        /// Validates the dictionary and creates an RC4 or AES handler set up with its permissions,
        /// revision, key size and the supplied password. U, O, UE, OE and Perms are returned
        /// through the out parameters for the password checks.
        /// </summary>
        internal static PdfStandardSecurityHandler CreateFromDictionary(PdfCosDictionaryContainer encryptDictionary, byte[] documentId, string password, out byte[] userKeyValue, out byte[] ownerKeyValue, out byte[] userEncryptionKey, out byte[] ownerEncryptionKey, out byte[] encryptedPermissions)
        {
            // The filter name string includes its leading slash, so only "/Standard" is accepted.
            string filter = encryptDictionary.GetKeyValueAsString(PdfNames.Filter, "");

            if (filter != "/Standard")
            {
                throw new PdfEncryptionException("Unknown encryption filter.");
            }

            int version = encryptDictionary.GetKeyValueAsInt(PdfNames.V, -1);
            int revisionValue = encryptDictionary.GetKeyValueAsInt(PdfNames.R, -1);

            // Accepted V/R pairs: V1 or V2 with R2 or R3, V4 with R4, and V5 with R5 or R6; any
            // other pair throws.
            if (!((version == 1 && revisionValue == 2) ||
                (version == 1 && revisionValue == 3) ||
                (version == 2 && revisionValue == 3) ||
                (version == 2 && revisionValue == 2) ||
                (version == 5 && revisionValue == 5) ||
                (version == 5 && revisionValue == 6) ||
                (version == 4 && revisionValue == 4)))
            {
                throw new PdfEncryptionException("Unknown encryption algorithm.");
            }

            // A missing P yields -1, which has every permission bit set.
            long permissionValue = (long)encryptDictionary.GetKeyValueAsNumber(PdfNames.P, -1);

            int length = encryptDictionary.GetKeyValueAsInt(PdfNames.Length, -1);

            userKeyValue = (byte[])encryptDictionary.GetKeyValueAsBytes(PdfNames.U, null);

            if (userKeyValue == null)
            {
                throw new PdfEncryptionException(PdfNames.U + " key is mising.");
            }

            ownerKeyValue = (byte[])encryptDictionary.GetKeyValueAsBytes(PdfNames.O, null);
            userEncryptionKey = (byte[])encryptDictionary.GetKeyValueAsBytes(PdfNames.UE, null);
            ownerEncryptionKey = (byte[])encryptDictionary.GetKeyValueAsBytes(PdfNames.OE, null);
            encryptedPermissions = (byte[])encryptDictionary.GetKeyValueAsBytes(PdfNames.Perms, null);

            PdfStandardSecurityHandler handler = null;

            // V4 and V5 pick the cipher from the crypt filter named by StmF inside CF; a missing
            // CF or filter entry leaves handler null and throws below.
            if (version == 4 && revisionValue == 4 || version == 5 && revisionValue == 6 || (version == 5 && revisionValue == 5))
            {
                //crypt filters
                string streamFilter = encryptDictionary.GetKeyValueAsString(PdfNames.StmF, "");
                PdfCosDictionary cryptFilters = (encryptDictionary[PdfNames.CF] as PdfCosDictionary);

                if (cryptFilters != null)
                {
                    PdfCosDictionary cryptFilter = (cryptFilters[streamFilter] as PdfCosDictionary);

                    if (cryptFilter != null)
                    {
                        string method = cryptFilter.GetKeyValueAsString(PdfNames.CFM, "");

                        // AESV2 or AESV3 gives the AES handler; revision 6 also enables its
                        // enhanced password validation.
                        if (method == PdfNames.AESV2.Value || method == PdfNames.AESV3.Value)
                        {
                            handler = new PdfAesSecurityHandler();

                            if (revisionValue == 6)
                            {
                                ((PdfAesSecurityHandler)handler).UseEnhancedPasswordValidation = true;
                            }
                        }
                        else
                        {
                            // Any other CFM value, including an empty one, falls back to RC4.
                            handler = new PdfRc4SecurityHandler();
                        }
                    }
                }

                if (handler == null)
                {
                    throw new PdfEncryptionException("Unknown encryption algorithm.");
                }

                // Metadata is encrypted unless the dictionary says otherwise; KeySize is assigned
                // afterwards, so the Length value decides the final size.
                handler.EncryptMetadata = encryptDictionary.GetKeyValueAsBool(PdfNames.EncryptMetadata, true);
            }
            else
            {
                // V1 and V2 always use RC4.
                handler = new PdfRc4SecurityHandler();
            }

            handler.Permissions = permissionValue;
            handler.Revision = revisionValue;

            // The same password goes into both fields so that both CheckUserPassword and
            // CheckOwnerPassword test it.
            handler.UserPassword = password;
            handler.OwnerPassword = password;

            handler.DocumentId = documentId;


            // V1 is fixed at 40 bits; for other versions the Length entry is taken as given, and a
            // missing Length gives -1.
            if (version == 1)
            {
                handler.KeySize = 40;
            }
            else
            {
                handler.KeySize = length;
            }

            if (handler.KeySize == 256 && !(handler is PdfAesSecurityHandler))
            {
                throw new PdfEncryptionException("Unknown encryption algorithm.");
            }

            // 256-bit U and O hold a 32-byte hash plus an 8-byte validation salt and an 8-byte key
            // salt, 48 bytes in all; older forms need 32.
            int requiredKeyLength = handler.KeySize == 256 ? 48 : 32;

            if (userKeyValue.Length < requiredKeyLength)
            {
                throw new PdfEncryptionException(PdfNames.U + " value has invalid length.");
            }

            if (ownerKeyValue == null)
            {
                throw new PdfEncryptionException(PdfNames.O + " key is mising.");
            }

            if (ownerKeyValue.Length < requiredKeyLength)
            {
                throw new PdfEncryptionException(PdfNames.O + " value has invalid length.");
            }

            return handler;
        }

        #region Protected Methods
        /// <summary>
        /// Iterated hash for revision 6. Each round repeats password + k + u 64 times, AES-encrypts
        /// the result with key and IV taken from k, and hashes it with SHA-256, SHA-384 or SHA-512,
        /// chosen by the first 16 encrypted bytes. The result is cut to 32 bytes.
        /// </summary>
        protected byte[] ComputeStrongHash(byte[] password, byte[] k, byte[] u)
        {
            var hashAlgorithms = new MessageDigest[]
            {
                new Sha256Digest(),
                new Sha512Digest(384),
                new Sha512Digest(512)
            };

            // 65536 bytes is enough for 64 copies of the inputs: a 127-byte password, a 64-byte k
            // and a 48-byte u need 239 × 64 = 15296.
            var k1 = new byte[65536];
            var aesKey = new byte[16];
            var aesIv = new byte[16];

            var round = 0;
            var dataLength = 1;
            var encrypted = new byte[65536];

            // At least 64 rounds run; after that the loop continues while the last encrypted byte
            // exceeds j - 32. Because a byte is at most 255, it stops by j = 287 at the latest.
            // Before the first round dataLength is 1, but the j < 64 part keeps the loop going.
            for (var j = 0; j < 64 || j - 32 < encrypted[dataLength - 1]; j++)
            {
                var i = 0;
                round = 0;

                // 64 copies make the total a multiple of 64 bytes, so the AES loop covers whole
                // 16-byte blocks; a 5-byte password with a 32-byte k gives 37 × 64 = 2368 bytes,
                // 148 blocks.
                for (; round < 64; ++round)
                {
                    Buffer.BlockCopy(password, 0, k1, i, password.Length);
                    i += password.Length;

                    Buffer.BlockCopy(k, 0, k1, i, k.Length);
                    i += k.Length;

                    if (u != null)
                    {
                        Buffer.BlockCopy(u, 0, k1, i, u.Length);
                        i += u.Length;
                    }

                }

                dataLength = i;

                // k is always at least 32 bytes here (the initial SHA-256 value or a later
                // digest), so bytes 0-15 form the key and 16-31 the IV.
                Buffer.BlockCopy(k, 0, aesKey, 0, 16);
                Buffer.BlockCopy(k, 16, aesIv, 0, 16);

                var c = new AesCbcBlockCipher();
                c.Initialize(true, aesIv, aesKey);

                i = 0;
                for (; i < dataLength; i += 16)
                    c.ProcessBlock(k1, i, encrypted, i);

                // The running mod-3 sum equals the sum of the first 16 encrypted bytes mod 3;
                // sixteen bytes of value 1 give 16 mod 3 = 1, selecting the second digest.
                var max_value = 0;
                for (var index = 0; index < 16; ++index)
                    max_value = max_value % 3 + encrypted[index] % 3;

                max_value %= 3;

                k = hashAlgorithms[max_value].ComputeHash(encrypted, 0, dataLength);
            }

            // SHA-384 and SHA-512 produce more than 32 bytes; only the first 32 are compared
            // against U or O.
            if (k.Length > 32)
            {
                var b = new byte[32];
                Buffer.BlockCopy(k, 0, b, 0, 32);
                k = b;
            }

            return k;
        }
        #endregion

        /// <summary>
        /// At this level data is returned exactly as passed in, with no cipher applied.
        /// </summary>
        internal override byte[] Encrypt(byte[] data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
        {
            return data;
        }

        /// <summary>
        /// Checks the user password against the U value.
        /// </summary>
        /// <param name="userKeyValue">U value of the encryption dictionary.</param>
        /// <param name="ownerKeyValue">O value of the encryption dictionary.</param>
        /// <returns>Returns true if matches, otherwise - false</returns>
        internal bool CheckUserPassword(byte[] userKeyValue, byte[] ownerKeyValue)
        {
            // 256-bit keys compare a SHA-256-based hash with the first 32 bytes of U. Older keys
            // recompute U through ComputeKeys and compare it with the stored one.
            bool matches = true;

            if (this.keySize == 256)
            {
                byte[] validationSalt = new byte[8];
                byte[] keySalt = new byte[8];

                // U layout for 256 bits: bytes 0-31 hash, 32-39 validation salt, 40-47 key salt.
                Array.Copy(userKeyValue, 32, validationSalt, 0, 8);
                Array.Copy(userKeyValue, 40, keySalt, 0, 8);

                string passwordText = this.userPassword ?? "";
                // A null password is treated as empty; the string goes through SaslPrep before
                // UTF-8 encoding.
                string preparedPassword = Pcl.SaslPrep.RebuildQueue(passwordText);

                byte[] passwordBytes = Encoding.UTF8.GetBytes(preparedPassword);
                // Only the first 127 UTF-8 bytes of the password are hashed.
                int passwordLength = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

                byte[] hashInput = new byte[passwordLength + 8];

                Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
                Array.Copy(validationSalt, 0, hashInput, passwordLength, 8);

                Sha256Digest sha256 = new Sha256Digest();

                byte[] hash = sha256.ComputeFullHash(hashInput);

                // Revision 6 runs the iterated hash, passing the same truncated password bytes
                // that went into the SHA-256 input.
                if (revision == 6)
                {
                    if (passwordLength < passwordBytes.Length)
                    {
                        byte[] truncated = new byte[passwordLength];
                        Buffer.BlockCopy(passwordBytes, 0, truncated, 0, passwordLength);
                        passwordBytes = truncated;
                    }

                    hash = ComputeStrongHash(passwordBytes, hash, null);
                }

                for (int index = 0; index < 32; index++)
                {
                    if (userKeyValue[index] != hash[index])
                    {
                        matches = false;
                        break;
                    }
                }
            }
            else
            {
                // Uses the file's O, so the document key and U are built exactly as when the file
                // was written.
                this.ComputeKeys(ownerKeyValue);

                // For 128-bit or revision 3 only 16 bytes are compared, since bytes 16-31 of U are
                // not derived from the password; otherwise all 32 are compared.
                int compareLength = this.keySize == 128 || this.revision == 3 ? 16 : 32;

                for (int index = 0; index < compareLength; index++)
                {
                    if (userKeyValue[index] != this.userKey[index])
                    {
                        matches = false;
                        break;
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// The 256-bit branch hashes the password, O's validation salt and the 48 bytes of U, then
        /// compares the result with O. The older branch decrypts O back into the padded user
        /// password and verifies that through CheckUserPassword.
        /// </summary>
        internal bool CheckOwnerPassword(byte[] userKeyValue, byte[] ownerKeyValue)
        {
            if (this.keySize == 256)
            {
                byte[] validationSalt = new byte[8];
                byte[] keySalt = new byte[8];

                // O has the same layout as U: 32 hash bytes, then validation salt, then key salt.
                Array.Copy(ownerKeyValue, 32, validationSalt, 0, 8);
                Array.Copy(ownerKeyValue, 40, keySalt, 0, 8);

                string passwordText = ownerPassword ?? "";
                string preparedPassword = Pcl.SaslPrep.RebuildQueue(passwordText);

                byte[] passwordBytes = Encoding.UTF8.GetBytes(preparedPassword);
                int passwordLength = passwordBytes.Length > 127 ? 127 : passwordBytes.Length;

                // Hash input is the password (at most 127 bytes), 8 salt bytes and exactly 48
                // bytes of U.
                byte[] hashInput = new byte[passwordLength + 8 + 48];

                Array.Copy(passwordBytes, 0, hashInput, 0, passwordLength);
                Array.Copy(validationSalt, 0, hashInput, passwordLength, 8);
                Array.Copy(userKeyValue, 0, hashInput, passwordLength + 8, 48);

                var sha256 = new Sha256Digest();

                byte[] hash = sha256.ComputeFullHash(hashInput);

                if (revision == 6)
                {
                    // Only the first 48 bytes of U go into the iterated hash, matching the bytes
                    // in the SHA-256 input.
                    if (userKeyValue.Length > 48)
                    {
                        byte[] truncated = new byte[48];
                        Buffer.BlockCopy(userKeyValue, 0, truncated, 0, 48);
                        userKeyValue = truncated;
                    }

                    if (passwordLength < passwordBytes.Length)
                    {
                        byte[] truncated = new byte[passwordLength];
                        Buffer.BlockCopy(passwordBytes, 0, truncated, 0, passwordLength);
                        passwordBytes = truncated;
                    }

                    hash = this.ComputeStrongHash(passwordBytes, hash, userKeyValue);
                }

                bool matches = true;

                for (int index = 0; index < 32; index++)
                {
                    if (ownerKeyValue[index] != hash[index])
                    {
                        matches = false;
                        break;
                    }
                }
                return matches;
            }
            else
            {
                //for rc4 and aes:
                var hasher = new Md5Digest();
                // Replaces the shared digest so the later ComputeKeys inside CheckUserPassword
                // also works on a fresh one.
                this.md5 = hasher;

                // Pads ownerPassword, which CreateFromDictionary set to the supplied password,
                // into paddedOwnerPassword.
                this.PadPasswords();
                byte[] data = hasher.ComputeHash(this.paddedOwnerPassword);

                if (this.keySize == 128 || this.revision == 3)
                {
                    for (int index = 0; index < 50; index++)
                    {
                        data = hasher.ComputeHash(data);
                    }
                }

                byte[] key = new byte[this.keySize == 128 ? 16 : 5];

                Array.Copy(data, 0, key, 0, key.Length);

                byte[] decryptedPassword = new byte[32];

                // A 40-bit key without revision 3 used a single RC4 pass, so one decrypt pass
                // restores the padded user password.
                if (this.keySize == 40 && this.revision != 3)
                {
                    this.SetupRC4(key, 0, key.Length);
                    this.EncryptRC4(ownerKeyValue, 0, decryptedPassword.Length, decryptedPassword);
                }
                else
                {
                    Array.Copy(ownerKeyValue, 0, decryptedPassword, 0, decryptedPassword.Length);

                    // Reverses ComputeOwnerKey's passes: XOR values 19 down to 1 undo the extra
                    // passes, and 0 leaves the key unchanged to undo the first pass.
                    for (int index = 19; index >= 0; index--)
                    {
                        for (int j = 0; j < key.Length; j++)
                        {
                            key[j] = (byte)(data[j] ^ index);
                        }

                        this.SetupRC4(key, 0, key.Length);
                        this.EncryptRC4(decryptedPassword, 0, decryptedPassword.Length, decryptedPassword);
                    }
                }

                // The recovered 32 bytes become the user password bytes; being exactly 32 long,
                // PadPasswords copies them with no filler, and CheckUserPassword then verifies
                // them against U. userPassword itself is left unchanged.
                this.userPasswordBytes = decryptedPassword;
                return this.CheckUserPassword(userKeyValue, ownerKeyValue);
            }
        }
    }
}
