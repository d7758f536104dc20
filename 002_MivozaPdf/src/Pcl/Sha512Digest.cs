/*
 * Computes SHA-512, or SHA-384 when built with 384, as an incremental hash over 64-bit words.
 * Update gathers bytes eight at a time in wordBuffer, packs each group into words with ReadUInt64,
 * and runs ProcessBlock after every sixteenth word. DoFinal calls Finish to pad and append a
 * 128-bit bit length, writes six or eight hash words big-endian, then resets. Because the reset
 * comes after output rather than before input, any bytes passed to Update before ComputeHash
 * become part of its hash. The two sizes differ only in initial values and in how many words are
 * written.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// SHA-512 and SHA-384 digest. The digest size in bits (512 or 384) is given to the constructor.
    /// SHA-512 output is 512 bits (64 bytes), SHA-384 output is 384 bits (48 bytes).
    /// After calculating, the process is reset and ready to accept new input data.
    /// </summary>
    internal class Sha512Digest : MessageDigest
    {
        /// <summary>
        /// Holds 384 or 512. Any other value leaves the initial hash values unset in Reset.
        /// </summary>
        protected int digestBits; // digest size in bits
        private byte[] wordBuffer; // 8 bytes
        private int wordBufferOffset;
        private long byteCount1, byteCount2; // low and high parts of the byte count
        /// <summary>
        /// This is the running hash state, set by Reset and added to after each 128-byte block.
        /// </summary>
        internal ulong hash0, hash1, hash2, hash3, hash4, hash5, hash6, hash7;
        /// <summary>
        /// Counts the words stored for the current block, 0 to 15 between calls.
        /// </summary>
        private int wordOffset;
        /// <summary>
        /// Slots 0-15 take the block's words, and slots 16-79 are rebuilt by each ProcessBlock.
        /// </summary>
        private ulong[] words = new ulong[80];

        /// <summary>
        /// digestBits is stored before Reset, which reads it to pick the initial hash values.
        /// </summary>
        internal Sha512Digest(int digestBits)
        {
            this.digestBits = digestBits;
            wordBuffer = new byte[8];

            Reset();
        }

        /// <summary>
        /// One constant per round for all 80 rounds, indexed with words in ProcessBlock.
        /// </summary>
        private static readonly ulong[] roundConstants = new ulong[]{
            0x428A2F98D728AE22L, 0x7137449123EF65CDL,
            0xB5C0FBCFEC4D3B2FL, 0xE9B5DBA58189DBBCL, 0x3956C25BF348B538L,
            0x59F111F1B605D019L, 0x923F82A4AF194F9BL, 0xAB1C5ED5DA6D8118L,
            0xD807AA98A3030242L, 0x12835B0145706FBEL, 0x243185BE4EE4B28CL,
            0x550C7DC3D5FFB4E2L, 0x72BE5D74F27B896FL, 0x80DEB1FE3B1696B1L,
            0x9BDC06A725C71235L, 0xC19BF174CF692694L, 0xE49B69C19EF14AD2L,
            0xEFBE4786384F25E3L, 0x0FC19DC68B8CD5B5L, 0x240CA1CC77AC9C65L,
            0x2DE92C6F592B0275L, 0x4A7484AA6EA6E483L, 0x5CB0A9DCBD41FBD4L,
            0x76F988DA831153B5L, 0x983E5152EE66DFABL,
            0xA831C66D2DB43210L, 0xB00327C898FB213FL, 0xBF597FC7BEEF0EE4L,
            0xC6E00BF33DA88FC2L, 0xD5A79147930AA725L,
            0x06CA6351E003826FL, 0x142929670A0E6E70L, 0x27B70A8546D22FFCL,
            0x2E1B21385C26C926L, 0x4D2C6DFC5AC42AEDL,
            0x53380D139D95B3DFL, 0x650A73548BAF63DEL, 0x766A0ABB3C77B2A8L,
            0x81C2C92E47EDAEE6L, 0x92722C851482353BL,
            0xA2BFE8A14CF10364L, 0xA81A664BBC423001L, 0xC24B8B70D0F89791L,
            0xC76C51A30654BE30L, 0xD192E819D6EF5218L,
            0xD69906245565A910L, 0xF40E35855771202AL, 0x106AA07032BBD1B8L,
            0x19A4C116B8D2D0C8L, 0x1E376C085141AB53L,
            0x2748774CDF8EEB99L, 0x34B0BCB5E19B48A8L, 0x391C0CB3C5C95A63L,
            0x4ED8AA4AE3418ACBL, 0x5B9CCA4F7763E373L,
            0x682E6FF3D6B2B8A3L, 0x748F82EE5DEFB2FCL, 0x78A5636F43172F60L,
            0x84C87814A1F0AB72L, 0x8CC702081A6439ECL,
            0x90BEFFFA23631E28L, 0xA4506CEBDE82BDE9L, 0xBEF9A3F7B2C67915L,
            0xC67178F2E372532BL, 0xCA273ECEEA26619CL,
            0xD186B8C721C0C207L, 0xEADA7DD6CDE0EB1EL, 0xF57D4F7FEE6ED178L,
            0x06F067AA72176FBAL, 0x0A637DC5A2C898A6L,
            0x113F9804BEF90DAEL, 0x1B710B35131C471BL, 0x28DB77F523047D84L,
            0x32CAAB7B40C72493L, 0x3C9EBE0A15C9BEBCL,
            0x431D67C49C100D4CL, 0x4CC5D4BECB3E42B6L, 0x597F299CFC657E2AL,
            0x5FCB6FAB3AD6FAECL, 0x6C44198C4A475817L
        };

        /// <summary>
        /// The output is 64 bytes for 512 bits and 48 for 384. DoFinal resets the state
        /// afterwards, so the object can be reused.
        /// </summary>
        internal override byte[] ComputeHash(byte[] input, int offset, int count)
        {
            var result = new byte[digestBits / 8];

            Update(input, offset, count);
            DoFinal(result, 0);

            return (byte[])result;
        }

        /// <summary>
        /// Two big-endian 32-bit halves are joined, e.g. bytes 00 00 00 01 00 00 00 02 give
        /// 0x0000000100000002.
        /// </summary>
        internal ulong ReadUInt64(byte[] input, int offset)
        {
            uint hi = ((uint)input[offset]) << 24;
            hi |= (((uint)input[offset + 1]) & 0xff) << 16;
            hi |= (((uint)input[offset + 2]) & 0xff) << 8;
            hi |= (((uint)input[offset + 3]) & 0xff);

            uint lo = ((uint)input[offset + 4]) << 24;
            lo |= (((uint)input[offset + 5]) & 0xff) << 16;
            lo |= (((uint)input[offset + 6]) & 0xff) << 8;
            lo |= (((uint)input[offset + 7]) & 0xff);

            return (((ulong)hi) << 32) | (ulong)lo;
        }

        /// <summary>
        /// Writes the most significant byte first, the inverse of ReadUInt64.
        /// </summary>
        internal void WriteUInt64(ulong value, byte[] output, int offset)
        {
            output[offset] = (byte)(value >> 56);
            output[offset + 1] = (byte)(value >> 48);
            output[offset + 2] = (byte)(value >> 40);
            output[offset + 3] = (byte)(value >> 32);
            output[offset + 4] = (byte)(value >> 24);
            output[offset + 5] = (byte)(value >> 16);
            output[offset + 6] = (byte)(value >> 8);
            output[offset + 7] = (byte)(value & 0xff);
        }

        /// <summary>
        /// Works in three phases: finish a partly filled word byte by byte, read whole words
        /// straight from input while more than eight bytes remain, then buffer the last one to
        /// eight bytes. byteCount1 rises by one per byte and by eight per direct word.
        /// </summary>
        internal void Update(byte[] input, int offset, int count)
        {
            while (wordBufferOffset != 0 && count > 0)
            {
                wordBuffer[wordBufferOffset++] = input[offset];

                if (wordBufferOffset == wordBuffer.Length)
                {
                    words[wordOffset] = ReadUInt64(wordBuffer, 0);

                    if (++wordOffset == 16)
                        ProcessBlock();

                    wordBufferOffset = 0;
                }

                byteCount1++;
                offset++;
                count--;
            }

            while (count > wordBuffer.Length)
            {
                // The word is read directly, skipping wordBuffer, since the first loop left the
                // offset on a word boundary.
                words[wordOffset] = ReadUInt64(input, offset);

                if (++wordOffset == 16)
                    ProcessBlock();

                offset += wordBuffer.Length;
                count -= wordBuffer.Length;
                byteCount1 += wordBuffer.Length;
            }

            while (count > 0)
            {
                wordBuffer[wordBufferOffset++] = input[offset];
                if (wordBufferOffset == wordBuffer.Length)
                {
                    words[wordOffset] = ReadUInt64(wordBuffer, 0);

                    if (++wordOffset == 16)
                        ProcessBlock();

                    wordBufferOffset = 0;
                }

                byteCount1++;
                offset++;
                count--;
            }
        }

        internal void Finish()
        {
            // This is the same carry as in ProcessBlock, repeated because bytes may have arrived
            // since the last block. Example: byteCount1 = 2^61 + 5 becomes byteCount2 = 1 and
            // byteCount1 = 5, a total of 2^64 + 40 bits.
            if (byteCount1 > 0x1fffffffffffffffL)
            {
                byteCount2 += (byteCount1 >> 61);
                byteCount1 &= 0x1fffffffffffffffL;
            }

            // Both parts are captured before padding, because the padding below raises byteCount1.
            // tmp is already the high 64 bits of the bit length, since each unit of byteCount2
            // stands for 2^61 bytes, which is 2^64 bits.
            long bitLength = byteCount1 << 3;
            long tmp = byteCount2;

            // 0x80 marks the end of the message. The loop below zero-fills the rest of the current
            // word and processes a block if that word is the sixteenth.
            wordBuffer[wordBufferOffset++] = 0x80;

            if (wordBufferOffset == wordBuffer.Length)
            {
                words[wordOffset] = ReadUInt64(wordBuffer, 0);

                if (++wordOffset == 16)
                    ProcessBlock();

                wordBufferOffset = 0;
            }

            byteCount1++;

            while (wordBufferOffset != 0)
            {
                wordBuffer[wordBufferOffset++] = 0;

                if (wordBufferOffset == wordBuffer.Length)
                {
                    words[wordOffset] = ReadUInt64(wordBuffer, 0);

                    if (++wordOffset == 16)
                        ProcessBlock();

                    wordBufferOffset = 0;
                }

                byteCount1++;
            }

            // Example: 112 bytes fill 14 words, and 0x80 with seven zeros makes word 15, so
            // wordOffset is 15 and an extra block runs before the length goes into a cleared
            // block. With 111 bytes, word 14 completes and one block is enough.
            if (wordOffset > 14)
                ProcessBlock();

            // append the message length
            words[14] = (ulong)tmp;
            // Word 14 takes the high part and word 15 the low part, so together they hold the
            // 128-bit length big-endian.
            words[15] = (ulong)bitLength;

            // Any slots below 14 not written during padding are zero, since ProcessBlock and Reset
            // clear them.
            ProcessBlock();
        }

        internal void Reset()
        {
            // initialize
            wordOffset = 0;
            // Clears all 80 slots, unlike ProcessBlock, which clears only 0-15.
            Array.Clear(words, 0, words.Length);

            byteCount1 = byteCount2 = 0;
            wordBufferOffset = 0;
            Array.Clear(wordBuffer, 0, wordBuffer.Length);

            // initialHashValues must be set different for SHA-384 and SHA-512
            if (digestBits == 384)
            {
                hash0 = 0xcbbb9d5dc1059ed8L;
                hash1 = 0x629a292a367cd507L;
                hash2 = 0x9159015a3070dd17L;
                hash3 = 0x152fecd8f70e5939L;
                hash4 = 0x67332667ffc00b31L;
                hash5 = 0x8eb44a8768581511L;
                hash6 = 0xdb0c2e0d64f98fa7L;
                hash7 = 0x47b5481dbefa4fa4L;
            }

            if (digestBits == 512)
            {
                hash0 = 0x6a09e667f3bcc908L;
                hash1 = 0xbb67ae8584caa73bL;
                hash2 = 0x3c6ef372fe94f82bL;
                hash3 = 0xa54ff53a5f1d36f1L;
                hash4 = 0x510e527fade682d1L;
                hash5 = 0x9b05688c2b3e6c1fL;
                hash6 = 0x1f83d9abfb41bd6bL;
                hash7 = 0x5be0cd19137e2179L;
            }
        }

        private void ProcessBlock()
        {
            // Moves excess high bits of the byte count into byteCount2 so the shift by 3 in
            // Finish cannot overflow.
            if (byteCount1 > 0x1fffffffffffffffL)
            {
                byteCount2 += (byteCount1 >> 61);
                byteCount1 &= 0x1fffffffffffffffL;
            }

            // (x << 45) | (x >> 19) rotates right by 19, so the first term rotates the word 2 back
            // by 19 and 61 and shifts it by 6. The third term rotates the word 15 back by 1 and 8
            // and shifts it by 7.
            for (int i = 16; i <= 79; ++i)
                words[i] = (((words[i - 2] << 45) | (words[i - 2] >> 19)) ^ ((words[i - 2] << 3) | (words[i - 2] >> 61)) ^ (words[i - 2] >> 6))
                 + words[i - 7]
                  + (((words[i - 15] << 63) | (words[i - 15] >> 1)) ^ ((words[i - 15] << 56) | (words[i - 15] >> 8)) ^ (words[i - 15] >> 7))
                   + words[i - 16];

            ulong a = hash0;
            ulong b = hash1;
            ulong c = hash2;
            ulong d = hash3;
            ulong e = hash4;
            ulong f = hash5;
            ulong g = hash6;
            ulong h = hash7;

            int j = 0;

            // Ten passes of eight rounds make the 80 rounds. The variable receiving the new value
            // moves one place each round, so a to h never need shifting, and the pattern repeats
            // every eight rounds. Each round first adds right rotations by 14, 18 and 41 with the
            // choose term, constant and word, then adds right rotations by 28, 34 and 39 with the
            // majority term.
            for (int i = 0; i < 10; i++)
            {
                // ten times
                h += (((e << 50) | (e >> 14)) ^ ((e << 46) | (e >> 18)) ^ ((e << 23) | (e >> 41))) + ((e & f) ^ ((~e) & g)) + roundConstants[j] + words[j]; j++;
                d += h;
                h += (((a << 36) | (a >> 28)) ^ ((a << 30) | (a >> 34)) ^ ((a << 25) | (a >> 39))) + ((a & b) ^ (a & c) ^ (b & c));
                g += (((d << 50) | (d >> 14)) ^ ((d << 46) | (d >> 18)) ^ ((d << 23) | (d >> 41))) + ((d & e) ^ ((~d) & f)) + roundConstants[j] + words[j]; j++;
                c += g;
                g += (((h << 36) | (h >> 28)) ^ ((h << 30) | (h >> 34)) ^ ((h << 25) | (h >> 39))) + ((h & a) ^ (h & b) ^ (a & b));
                f += (((c << 50) | (c >> 14)) ^ ((c << 46) | (c >> 18)) ^ ((c << 23) | (c >> 41))) + ((c & d) ^ ((~c) & e)) + roundConstants[j] + words[j]; j++;
                b += f;
                f += (((g << 36) | (g >> 28)) ^ ((g << 30) | (g >> 34)) ^ ((g << 25) | (g >> 39))) + ((g & h) ^ (g & a) ^ (h & a));
                e += (((b << 50) | (b >> 14)) ^ ((b << 46) | (b >> 18)) ^ ((b << 23) | (b >> 41))) + ((b & c) ^ ((~b) & d)) + roundConstants[j] + words[j]; j++;
                a += e;
                e += (((f << 36) | (f >> 28)) ^ ((f << 30) | (f >> 34)) ^ ((f << 25) | (f >> 39))) + ((f & g) ^ (f & h) ^ (g & h));
                d += (((a << 50) | (a >> 14)) ^ ((a << 46) | (a >> 18)) ^ ((a << 23) | (a >> 41))) + ((a & b) ^ ((~a) & c)) + roundConstants[j] + words[j]; j++;
                h += d;
                d += (((e << 36) | (e >> 28)) ^ ((e << 30) | (e >> 34)) ^ ((e << 25) | (e >> 39))) + ((e & f) ^ (e & g) ^ (f & g));
                c += (((h << 50) | (h >> 14)) ^ ((h << 46) | (h >> 18)) ^ ((h << 23) | (h >> 41))) + ((h & a) ^ ((~h) & b)) + roundConstants[j] + words[j]; j++;
                g += c;
                c += (((d << 36) | (d >> 28)) ^ ((d << 30) | (d >> 34)) ^ ((d << 25) | (d >> 39))) + ((d & e) ^ (d & f) ^ (e & f));
                b += (((g << 50) | (g >> 14)) ^ ((g << 46) | (g >> 18)) ^ ((g << 23) | (g >> 41))) + ((g & h) ^ ((~g) & a)) + roundConstants[j] + words[j]; j++;
                f += b;
                b += (((c << 36) | (c >> 28)) ^ ((c << 30) | (c >> 34)) ^ ((c << 25) | (c >> 39))) + ((c & d) ^ (c & e) ^ (d & e));
                a += (((f << 50) | (f >> 14)) ^ ((f << 46) | (f >> 18)) ^ ((f << 23) | (f >> 41))) + ((f & g) ^ ((~f) & h)) + roundConstants[j] + words[j]; j++;
                e += a;
                a += (((b << 36) | (b >> 28)) ^ ((b << 30) | (b >> 34)) ^ ((b << 25) | (b >> 39))) + ((b & c) ^ (b & d) ^ (c & d));
            }

            // The block's result is added modulo 2^64 through ulong wrap-around.
            hash0 += a;
            hash1 += b;
            hash2 += c;
            hash3 += d;
            hash4 += e;
            hash5 += f;
            hash6 += g;
            hash7 += h;

            wordOffset = 0;
            // Zeros slots 0-15, so slots Finish skips before the length are zero.
            Array.Clear(words, 0, 16);
        }

        /// <summary>
        /// The output needs 48 bytes from offset for SHA-384 and 64 for SHA-512.
        /// </summary>
        internal void DoFinal(byte[] output, int offset)
        {
            Finish();

            WriteUInt64(hash0, output, offset);
            WriteUInt64(hash1, output, offset + 8);
            WriteUInt64(hash2, output, offset + 16);
            WriteUInt64(hash3, output, offset + 24);
            WriteUInt64(hash4, output, offset + 32);
            WriteUInt64(hash5, output, offset + 40);

            // SHA-384 output is the first six words only, although hash6 and hash7 still take part
            // in every block.
            if (digestBits == 512)
            {
                WriteUInt64(hash6, output, offset + 48);
                WriteUInt64(hash7, output, offset + 56);
            }

            // setting reusable fields
            Reset();
        }
    }
}
