namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Base of the message digests (SHA-256 in Sha256Digest, SHA-384/512 in Sha512Digest) used by
    /// the AES-256 password hash.
    /// </summary>
    internal abstract class MessageDigest
    {
        /// <summary>
        /// Computes the digest of count bytes of input from offset.
        /// </summary>
        internal abstract byte[] ComputeHash(byte[] input, int offset, int count);

        /// <summary>
        /// Computes the digest of the whole input.
        /// </summary>
        internal byte[] ComputeFullHash(byte[] input)
        {
            return ComputeHash(input, 0, input.Length);
        }
    }
}
