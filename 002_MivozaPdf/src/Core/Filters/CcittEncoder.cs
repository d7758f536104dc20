using System;
using System.IO;

namespace Mivoza.Pdf.Core.Filters
{
    /// <summary>
    /// CCITT Group 4 (T.6) encoder for 1-bit images, as the CCITTFaxDecode filter reads them with
    /// K -1 and BlackIs1 false: rows of packed bits, a 0 bit is black, each row starts on a byte.
    /// </summary>
    internal class CcittEncoder
    {
        // Modified Huffman codes (ITU-T T.4), as { code, bit length }: terminating codes for runs
        // 0-63, make-up codes for 64-1728 in steps of 64, and the extended make-up codes 1792-2560.
        private static readonly int[,] whiteTerminating = {
            {0x35,8},{0x7,6},{0x7,4},{0x8,4},{0xB,4},{0xC,4},{0xE,4},{0xF,4},{0x13,5},{0x14,5},{0x7,5},{0x8,5},{0x8,6},{0x3,6},{0x34,6},{0x35,6},
            {0x2A,6},{0x2B,6},{0x27,7},{0xC,7},{0x8,7},{0x17,7},{0x3,7},{0x4,7},{0x28,7},{0x2B,7},{0x13,7},{0x24,7},{0x18,7},{0x2,8},{0x3,8},{0x1A,8},
            {0x1B,8},{0x12,8},{0x13,8},{0x14,8},{0x15,8},{0x16,8},{0x17,8},{0x28,8},{0x29,8},{0x2A,8},{0x2B,8},{0x2C,8},{0x2D,8},{0x4,8},{0x5,8},{0xA,8},
            {0xB,8},{0x52,8},{0x53,8},{0x54,8},{0x55,8},{0x24,8},{0x25,8},{0x58,8},{0x59,8},{0x5A,8},{0x5B,8},{0x4A,8},{0x4B,8},{0x32,8},{0x33,8},{0x34,8}
        };

        private static readonly int[,] whiteMakeUp = {
            {0x1B,5},{0x12,5},{0x17,6},{0x37,7},{0x36,8},{0x37,8},{0x64,8},{0x65,8},{0x68,8},{0x67,8},{0xCC,9},{0xCD,9},{0xD2,9},{0xD3,9},
            {0xD4,9},{0xD5,9},{0xD6,9},{0xD7,9},{0xD8,9},{0xD9,9},{0xDA,9},{0xDB,9},{0x98,9},{0x99,9},{0x9A,9},{0x18,6},{0x9B,9}
        };

        private static readonly int[,] blackTerminating = {
            {0x37,10},{0x2,3},{0x3,2},{0x2,2},{0x3,3},{0x3,4},{0x2,4},{0x3,5},{0x5,6},{0x4,6},{0x4,7},{0x5,7},{0x7,7},{0x4,8},{0x7,8},{0x18,9},
            {0x17,10},{0x18,10},{0x8,10},{0x67,11},{0x68,11},{0x6C,11},{0x37,11},{0x28,11},{0x17,11},{0x18,11},{0xCA,12},{0xCB,12},{0xCC,12},{0xCD,12},{0x68,12},{0x69,12},
            {0x6A,12},{0x6B,12},{0xD2,12},{0xD3,12},{0xD4,12},{0xD5,12},{0xD6,12},{0xD7,12},{0x6C,12},{0x6D,12},{0xDA,12},{0xDB,12},{0x54,12},{0x55,12},{0x56,12},{0x57,12},
            {0x64,12},{0x65,12},{0x52,12},{0x53,12},{0x24,12},{0x37,12},{0x38,12},{0x27,12},{0x28,12},{0x58,12},{0x59,12},{0x2B,12},{0x2C,12},{0x5A,12},{0x66,12},{0x67,12}
        };

        private static readonly int[,] blackMakeUp = {
            {0xF,10},{0xC8,12},{0xC9,12},{0x5B,12},{0x33,12},{0x34,12},{0x35,12},{0x6C,13},{0x6D,13},{0x4A,13},{0x4B,13},{0x4C,13},{0x4D,13},{0x72,13},
            {0x73,13},{0x74,13},{0x75,13},{0x76,13},{0x77,13},{0x52,13},{0x53,13},{0x54,13},{0x55,13},{0x5A,13},{0x5B,13},{0x64,13},{0x65,13}
        };

        private static readonly int[,] extendedMakeUp = {
            {0x8,11},{0xC,11},{0xD,11},{0x12,12},{0x13,12},{0x14,12},{0x15,12},{0x16,12},{0x17,12},{0x1C,12},{0x1D,12},{0x1E,12},{0x1F,12}
        };

        // Vertical mode codes for a1 - b1 = -3 .. 3.
        private static readonly int[,] verticalCodes = { {0x2,7},{0x2,6},{0x2,3},{0x1,1},{0x3,3},{0x3,6},{0x3,7} };

        private readonly int width;
        private readonly int height;
        private readonly Stream input;

        private PdfBlockStream output;
        private int bitBuffer;
        private int bitCount;

        internal CcittEncoder(int width, int height, Stream input)
        {
            this.width = width;
            this.height = height;
            this.input = input;
        }

        /// <summary>
        /// Encodes the image rows read from the input's current position and returns the coded data.
        /// </summary>
        internal PdfStream Encode()
        {
            output = new PdfBlockStream();
            bitBuffer = 0;
            bitCount = 0;

            int rowBytes = (width + 7) / 8;
            byte[] row = new byte[rowBytes];
            // Changing elements of the reference line (the imaginary all-white line above the first row).
            int[] reference = new int[width + 2];
            int[] current = new int[width + 2];
            int referenceCount = 0;
            reference[0] = width;
            reference[1] = width;

            for (int y = 0; y < height; y++)
            {
                int read = 0;
                while (read < rowBytes)
                {
                    int n = input.Read(row, read, rowBytes - read);
                    if (n <= 0)
                    {
                        // A short image is padded with white rows.
                        for (int i = read; i < rowBytes; i++)
                        {
                            row[i] = 0xFF;
                        }
                        break;
                    }
                    read += n;
                }

                int currentCount = FindChangingElements(row, current);
                EncodeRow(current, currentCount, reference, referenceCount);

                int[] swap = reference;
                reference = current;
                current = swap;
                referenceCount = currentCount;
            }

            // End of facsimile block: two EOL codes.
            WriteBits(0x1, 12);
            WriteBits(0x1, 12);
            if (bitCount > 0)
            {
                output.WriteByte((byte)(bitBuffer << (8 - bitCount)));
            }

            output.Position = 0;
            return output;
        }

        /// <summary>
        /// Black when the bit is 0 (BlackIs1 false).
        /// </summary>
        private bool IsBlack(byte[] row, int x)
        {
            return (row[x >> 3] & (0x80 >> (x & 7))) == 0;
        }

        /// <summary>
        /// Fills changes with the positions where the colour changes along the row (the first from
        /// white), followed by two entries of width; returns the number of changes.
        /// </summary>
        private int FindChangingElements(byte[] row, int[] changes)
        {
            int count = 0;
            bool black = false;
            for (int x = 0; x < width; x++)
            {
                if (IsBlack(row, x) != black)
                {
                    changes[count++] = x;
                    black = !black;
                }
            }
            changes[count] = width;
            changes[count + 1] = width;
            return count;
        }

        private void EncodeRow(int[] current, int currentCount, int[] reference, int referenceCount)
        {
            int a0 = -1;
            bool black = false;
            int currentIndex = 0;

            while (a0 < width)
            {
                // a1: the next change on the coding line after a0; a2 the one after it.
                while (currentIndex < currentCount && current[currentIndex] <= a0)
                {
                    currentIndex++;
                }
                int a1 = current[currentIndex];
                int a2 = current[currentIndex + 1];

                // b1: the first change on the reference line after a0 of the opposite colour to a0
                // (changes at even indices go to black); b2 the next change after b1.
                int referenceIndex = 0;
                while (referenceIndex < referenceCount && (reference[referenceIndex] <= a0 || ((referenceIndex & 1) == 0) == black))
                {
                    referenceIndex++;
                }
                int b1 = reference[referenceIndex];
                int b2 = referenceIndex < referenceCount ? reference[referenceIndex + 1] : width;

                if (b2 < a1)
                {
                    // Pass mode.
                    WriteBits(0x1, 4);
                    a0 = b2;
                }
                else if (Math.Abs(a1 - b1) <= 3)
                {
                    WriteBits(verticalCodes[a1 - b1 + 3, 0], verticalCodes[a1 - b1 + 3, 1]);
                    a0 = a1;
                    black = !black;
                }
                else
                {
                    // Horizontal mode: the runs a0a1 and a1a2.
                    WriteBits(0x1, 3);
                    int start = a0 < 0 ? 0 : a0;
                    WriteRun(a1 - start, black);
                    WriteRun(a2 - a1, !black);
                    a0 = a2;
                }
            }
        }

        private void WriteRun(int length, bool black)
        {
            int[,] terminating = black ? blackTerminating : whiteTerminating;
            int[,] makeUp = black ? blackMakeUp : whiteMakeUp;

            while (length > 2560)
            {
                WriteBits(extendedMakeUp[12, 0], extendedMakeUp[12, 1]);
                length -= 2560;
            }
            if (length >= 1792)
            {
                int index = (length - 1792) / 64;
                WriteBits(extendedMakeUp[index, 0], extendedMakeUp[index, 1]);
                length -= 1792 + 64 * index;
            }
            else if (length >= 64)
            {
                int index = length / 64 - 1;
                WriteBits(makeUp[index, 0], makeUp[index, 1]);
                length -= 64 * (index + 1);
            }
            WriteBits(terminating[length, 0], terminating[length, 1]);
        }

        private void WriteBits(int code, int length)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                bitBuffer = (bitBuffer << 1) | ((code >> i) & 1);
                bitCount++;
                if (bitCount == 8)
                {
                    output.WriteByte((byte)bitBuffer);
                    bitBuffer = 0;
                    bitCount = 0;
                }
            }
        }
    }
}
