using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// AES in CBC mode, one 16-byte block at a time, with no padding: the chaining value carries over
    /// from block to block. Used by the AES-256 (revision 6) password hash. Hands on to the BCL's Aes.
    /// </summary>
    internal class AesCbcBlockCipher
    {
        private Aes aes;
        private bool encrypt;
        private byte[] chain = new byte[16];

        internal AesCbcBlockCipher()
        {
        }

        /// <summary>
        /// Sets the direction, the initial chaining value and the key (16, 24 or 32 bytes).
        /// </summary>
        internal void Initialize(bool encrypt, byte[] iv, byte[] key)
        {
            this.encrypt = encrypt;
            this.aes = Aes.Create();
            this.aes.Key = key;
            Buffer.BlockCopy(iv, 0, chain, 0, 16);
        }

        /// <summary>
        /// Processes the block at input[inOffset] into output[outOffset]; returns the block size.
        /// </summary>
        internal int ProcessBlock(byte[] input, int inOffset, byte[] output, int outOffset)
        {
            byte[] block = new byte[16];
            Buffer.BlockCopy(input, inOffset, block, 0, 16);

            if (encrypt)
            {
                for (int i = 0; i < 16; i++)
                {
                    block[i] ^= chain[i];
                }
                byte[] result = aes.EncryptEcb(block, PaddingMode.None);
                Buffer.BlockCopy(result, 0, output, outOffset, 16);
                Buffer.BlockCopy(result, 0, chain, 0, 16);
            }
            else
            {
                byte[] result = aes.DecryptEcb(block, PaddingMode.None);
                for (int i = 0; i < 16; i++)
                {
                    result[i] ^= chain[i];
                }
                Buffer.BlockCopy(block, 0, chain, 0, 16);
                Buffer.BlockCopy(result, 0, output, outOffset, 16);
            }

            return 16;
        }
    }
}
