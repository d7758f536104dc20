using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A buffered AES-CBC cipher with PKCS#7 padding: Process hands out whole blocks as data comes in,
    /// Finish pads (encrypt) or strips the padding (decrypt). Hands on to the BCL's Aes.
    /// </summary>
    internal class CipherService
    {
        private const int BlockSize = 16;

        private AesCbcBlockCipher cipher;
        private bool encrypt;
        private byte[] buffer = new byte[BlockSize];
        private int bufferLength;

        internal CipherService()
        {
        }

        internal void Initialize(bool encrypt, byte[] iv, byte[] key)
        {
            this.encrypt = encrypt;
            this.cipher = new AesCbcBlockCipher();
            this.cipher.Initialize(encrypt, iv, key);
            this.bufferLength = 0;
        }

        /// <summary>
        /// Bytes that Process gives out for length more input. When decrypting, the last full block
        /// is held back, since it may carry the padding.
        /// </summary>
        internal int GetUpdateOutputSize(int length)
        {
            int total = bufferLength + length;
            int blocks = total / BlockSize;
            if (!encrypt && blocks > 0 && total % BlockSize == 0)
            {
                blocks--;
            }
            return blocks * BlockSize;
        }

        /// <summary>
        /// Bytes that Finish may give out after length more input.
        /// </summary>
        internal int GetOutputSize(int length)
        {
            int total = bufferLength + length;
            return encrypt ? (total / BlockSize + 1) * BlockSize : total;
        }

        /// <summary>
        /// Processes length bytes of input; returns the number of bytes written to output.
        /// </summary>
        internal int Process(byte[] input, int offset, int length, byte[] output, int outOffset)
        {
            int written = 0;
            for (int i = 0; i < length; i++)
            {
                if (bufferLength == BlockSize)
                {
                    cipher.ProcessBlock(buffer, 0, output, outOffset + written);
                    written += BlockSize;
                    bufferLength = 0;
                }
                buffer[bufferLength++] = input[offset + i];
            }
            if (encrypt && bufferLength == BlockSize)
            {
                cipher.ProcessBlock(buffer, 0, output, outOffset + written);
                written += BlockSize;
                bufferLength = 0;
            }
            return written;
        }

        /// <summary>
        /// Ends the data: pads and encrypts the last block, or decrypts it and strips the padding.
        /// </summary>
        internal int Finish(byte[] output, int outOffset)
        {
            int written;
            if (encrypt)
            {
                byte pad = (byte)(BlockSize - bufferLength);
                for (int i = bufferLength; i < BlockSize; i++)
                {
                    buffer[i] = pad;
                }
                cipher.ProcessBlock(buffer, 0, output, outOffset);
                written = BlockSize;
            }
            else
            {
                if (bufferLength != BlockSize)
                {
                    throw new CryptographicException("The encrypted data is not a whole number of blocks.");
                }
                byte[] block = new byte[BlockSize];
                cipher.ProcessBlock(buffer, 0, block, 0);
                int pad = block[BlockSize - 1];
                if (pad < 1 || pad > BlockSize)
                {
                    throw new CryptographicException("The padding is not valid.");
                }
                written = BlockSize - pad;
                Buffer.BlockCopy(block, 0, output, outOffset, written);
            }
            bufferLength = 0;
            return written;
        }
    }
}
