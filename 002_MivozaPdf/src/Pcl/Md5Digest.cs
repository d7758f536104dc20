using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The MD5 digest the standard security handler derives its RC4 and AES-128 keys with; hands on
    /// to the BCL's MD5.
    /// </summary>
    internal class Md5Digest
    {
        internal Md5Digest()
        {
        }

        /// <summary>
        /// Returns the MD5 digest of data. Each call is a one-shot digest.
        /// </summary>
        internal byte[] ComputeHash(byte[] data)
        {
            return MD5.HashData(data);
        }

        /// <summary>
        /// Resets the digest. Every digest is one-shot, so nothing is carried between calls.
        /// </summary>
        internal void Reset()
        {
        }
    }
}
