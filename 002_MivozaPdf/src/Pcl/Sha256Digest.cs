/*
 * Computes SHA-256 in one call: ComputeHash resets the state, feeds the input through Update, and
 * lets DoFinal pad the message, run the last block and write the eight hash words big-endian.
 * Bytes collect four at a time in wordBuffer, and ProcessWord packs each group into words. Every
 * sixteenth word runs ProcessBlock, which expands the schedule and folds 64 rounds into hash0 to
 * hash7. byteCount lets Finish append the length in bits.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// SHA-256 digest size is 256 bits (32 bytes).
    /// </summary>
    internal class Sha256Digest : MessageDigest
    {
        /// <summary>
        /// Also used as the size of the output buffer in ComputeHash and as the return value of
        /// DoFinal.
        /// </summary>
        private const int DigestLength = 32; // 32 is the byte length of the hash

        /// <summary>
        /// This is the running hash state, set by Reset and added to after each 64-byte block.
        /// </summary>
        private uint hash0, hash1, hash2, hash3, hash4, hash5, hash6, hash7;
        /// <summary>
        /// Slots 0-15 hold the current block's words, and slots 16-63 are rebuilt by every
        /// ProcessBlock.
        /// </summary>
        private uint[] words;
        private int wordOffset;
        /// <summary>
        /// Holds up to three bytes between calls until a fourth completes a word.
        /// </summary>
        private byte[] wordBuffer;
        private int wordBufferOffset;
        private long byteCount;

        internal Sha256Digest()
        {
            Reset();
        }

        /// <summary>
        /// One constant per round, indexed together with words in ProcessBlock.
        /// </summary>
        private static readonly uint[] roundConstants = new uint[]{
            0x428A2F98, 0x71374491, 0xB5C0FBCF, 0xE9B5DBA5,
            0x3956C25B, 0x59F111F1, 0x923F82A4, 0xAB1C5ED5,
            0xD807AA98, 0x12835B01, 0x243185BE, 0x550C7DC3,
            0x72BE5D74, 0x80DEB1FE, 0x9BDC06A7, 0xC19BF174,
            0xE49B69C1, 0xEFBE4786, 0x0FC19DC6, 0x240CA1CC,
            0x2DE92C6F, 0x4A7484AA, 0x5CB0A9DC, 0x76F988DA,
            0x983E5152, 0xA831C66D, 0xB00327C8, 0xBF597FC7,
            0xC6E00BF3, 0xD5A79147, 0x06CA6351, 0x14292967,
            0x27B70A85, 0x2E1B2138, 0x4D2C6DFC, 0x53380D13,
            0x650A7354, 0x766A0ABB, 0x81C2C92E, 0x92722C85,
            0xA2BFE8A1, 0xA81A664B, 0xC24B8B70, 0xC76C51A3,
            0xD192E819, 0xD6990624, 0xF40E3585, 0x106AA070,
            0x19A4C116, 0x1E376C08, 0x2748774C, 0x34B0BCB5,
            0x391C0CB3, 0x4ED8AA4A, 0x5B9CCA4F, 0x682E6FF3,
            0x748F82EE, 0x78A5636F, 0x84C87814, 0x8CC70208,
            0x90BEFFFA, 0xA4506CEB, 0xBEF9A3F7, 0xC67178F2
        };

        private void Reset()
        {
            wordBuffer = new byte[4];
            words = new uint[64];

            hash0 = 0x6A09E667;
            hash1 = 0xBB67AE85;
            hash2 = 0x3C6EF372;
            hash3 = 0xA54FF53A;
            hash4 = 0x510E527F;
            hash5 = 0x9B05688C;
            hash6 = 0x1F83D9AB;
            hash7 = 0x5BE0CD19;

            wordOffset = 0;
            wordBufferOffset = 0;
            byteCount = 0;
        }

        /// <summary>
        /// Each call starts from Reset, so it is independent of earlier calls, and the result is 32
        /// bytes.
        /// </summary>
        internal override byte[] ComputeHash(byte[] input, int offset, int count)
        {
            byte[] result = new byte[Sha256Digest.DigestLength];

            Reset();

            Update(input, offset, count);
            DoFinal(result, 0);

            return result;
        }

        private uint ReadUInt32(byte[] input, int offset)
        {
            uint n = ((uint)input[offset]) << 24;
            n |= (((uint)input[offset + 1]) & 0xff) << 16;
            n |= (((uint)input[offset + 2]) & 0xff) << 8;
            n |= (((uint)input[offset + 3]) & 0xff);
            return n;
        }

        internal void WriteUInt32(uint value, byte[] output, int offset)
        {
            output[offset] = (byte)(value >> 24);
            output[offset + 1] = (byte)(value >> 16);
            output[offset + 2] = (byte)(value >> 8);
            output[offset + 3] = (byte)(value);
        }

        /// <summary>
        /// This function adds a byte of data to the buffer.
        /// </summary>
        /// <param name="input">The byte to add.</param>
        private void Update(byte input)
        {
            // On the fourth byte the word is processed and the offset returns to zero.
            wordBuffer[wordBufferOffset++] = input;

            if (wordBufferOffset == wordBuffer.Length)
            {
                ProcessWord(wordBuffer, 0);
                wordBufferOffset = 0;
            }

            byteCount++;
        }

        /// <summary>
        /// This function adds an array of bytes of data to the buffer.
        /// </summary>
        /// <param name="input">The byte array to add.</param>
        /// <param name="offset">The index of the first byte in array to add.</param>
        /// <param name="count">The number of bytes from array to add.</param>
        private void Update(byte[] input, int offset, int count)
        {
            // A partly filled word is topped up first, so the bulk loop starts on a word boundary.
            while (wordBufferOffset != 0 && count > 0)
            {
                Update(input[offset]);
                offset++;
                count--;
            }

            // Whole words are read straight from input, and byteCount is raised here because
            // ProcessWord does not count. The test is strictly greater, so a final exact four
            // bytes take the byte loop instead.
            while (count > wordBuffer.Length)
            {
                ProcessWord(input, offset);
                offset += wordBuffer.Length;
                count -= wordBuffer.Length;
                byteCount += wordBuffer.Length;
            }

            while (count > 0)
            {
                Update(input[offset]);
                offset++;
                count--;
            }
        }

        private void Finish()
        {
            // The bit length is taken before padding, because the padding bytes go through Update
            // and raise byteCount.
            long lowBits = byteCount << 3;

            Update((byte)128);

            while (wordBufferOffset != 0)
            {
                Update((byte)0);
            }

            // Example: a 56-byte message fills 14 words, and 0x80 plus three zeros make word 15,
            // so ProcessLength runs a block first and the length goes into an otherwise zero
            // block. A 55-byte message ends with word 14 complete and fits in one block.
            ProcessLength(lowBits);
            ProcessBlock();
        }

        private void ProcessWord(byte[] input, int offset)
        {
            words[wordOffset] = ReadUInt32(input, offset);

            if (++wordOffset == 16)
                ProcessBlock();
        }

        private void ProcessLength(long bitLength)
        {
            // The length needs slots 14 and 15. When slot 14 is taken, that block runs first and
            // its cleared slots are reused.
            if (wordOffset > 14)
                ProcessBlock();

            words[14] = (uint)(((ulong)bitLength) >> 32);
            words[15] = (uint)bitLength;
        }

        /// <summary>
        /// Writes 32 bytes at offset without resetting; ComputeHash resets before each use.
        /// </summary>
        private int DoFinal(byte[] output, int offset)
        {
            Finish();

            WriteUInt32(hash0, output, offset);
            WriteUInt32(hash1, output, offset + 4);
            WriteUInt32(hash2, output, offset + 8);
            WriteUInt32(hash3, output, offset + 12);
            WriteUInt32(hash4, output, offset + 16);
            WriteUInt32(hash5, output, offset + 20);
            WriteUInt32(hash6, output, offset + 24);
            WriteUInt32(hash7, output, offset + 28);

            return Sha256Digest.DigestLength;
        }

        private void ProcessBlock()
        {
            // Each new word mixes the words 2, 7, 15 and 16 places back.
            for (int i = 16; i <= 63; ++i)
                words[i] = SmallSigma1(words[i - 2]) + words[i - 7] + SmallSigma0(words[i - 15]) + words[i - 16];

            uint a = hash0;
            uint b = hash1;
            uint c = hash2;
            uint d = hash3;
            uint e = hash4;
            uint f = hash5;
            uint g = hash6;
            uint h = hash7;

            int wordIndex = 0;

            // Eight passes of eight rounds make the 64 rounds. Rather than shifting a to h each
            // round, the code changes which variable plays which role, and the roles line up again
            // after every eighth round.
            for (int i = 0; i < 8; i++)
            {
                // eight times
                h += Sum1Choose(e, f, g) + roundConstants[wordIndex] + words[wordIndex]; ++wordIndex;
                d += h;
                h += Sum0Majority(a, b, c);
                g += Sum1Choose(d, e, f) + roundConstants[wordIndex] + words[wordIndex]; ++wordIndex;
                c += g;
                g += Sum0Majority(h, a, b);
                f += Sum1Choose(c, d, e) + roundConstants[wordIndex] + words[wordIndex]; ++wordIndex;
                b += f;
                f += Sum0Majority(g, h, a);
                e += Sum1Choose(b, c, d) + roundConstants[wordIndex] + words[wordIndex]; ++wordIndex;
                a += e;
                e += Sum0Majority(f, g, h);
                d += Sum1Choose(a, b, c) + roundConstants[wordIndex] + words[wordIndex]; ++wordIndex;
                h += d;
                d += Sum0Majority(e, f, g);
                c += Sum1Choose(h, a, b) + roundConstants[wordIndex] + words[wordIndex]; ++wordIndex;
                g += c;
                c += Sum0Majority(d, e, f);
                b += Sum1Choose(g, h, a) + roundConstants[wordIndex] + words[wordIndex]; ++wordIndex;
                f += b;
                b += Sum0Majority(c, d, e);
                a += Sum1Choose(f, g, h) + roundConstants[wordIndex] + words[wordIndex]; ++wordIndex;
                e += a;
                a += Sum0Majority(b, c, d);
            }

            // The block's result is added modulo 2^32 through uint wrap-around.
            hash0 += a;
            hash1 += b;
            hash2 += c;
            hash3 += d;
            hash4 += e;
            hash5 += f;
            hash6 += g;
            hash7 += h;

            wordOffset = 0;
            // Leaves zeros in slots 0-15, so any slots Finish skips before the length are zero.
            Array.Clear(words, 0, 16);
        }

        private static uint Sum1Choose(uint x, uint y, uint z)
        {
            // Rotations are written as shift pairs, e.g. (x >> 6) | (x << 26) rotates right by 6.
            // Their XOR is added to the choose term, where each bit of x picks the bit of y or z.
            return (((x >> 6) | (x << 26)) ^ ((x >> 11) | (x << 21)) ^ ((x >> 25) | (x << 7))) + ((x & y) ^ ((~x) & z));
        }

        private static uint Sum0Majority(uint x, uint y, uint z)
        {
            // Right rotations by 2, 13 and 22 are added to the bitwise majority of x, y and z.
            return (((x >> 2) | (x << 30)) ^ ((x >> 13) | (x << 19)) ^ ((x >> 22) | (x << 10))) + ((x & y) ^ (x & z) ^ (y & z));
        }

        private static uint SmallSigma0(uint x)
        {
            // Uses right rotations by 7 and 18 with a plain shift by 3, while SmallSigma1 uses 17,
            // 19 and 10.
            return ((x >> 7) | (x << 25)) ^ ((x >> 18) | (x << 14)) ^ (x >> 3);
        }

        private static uint SmallSigma1(uint x)
        {
            return ((x >> 17) | (x << 15)) ^ ((x >> 19) | (x << 13)) ^ (x >> 10);
        }
    }
}
