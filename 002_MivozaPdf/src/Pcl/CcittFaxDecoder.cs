/*
 * Decodes CCITT fax-compressed image data, configured by a PDF filter parameter dictionary, into
 * packed rows of one bit per pixel. Decode buffers the whole input. For each row it reads any
 * alignment, end-of-line and tag bits, then picks one-dimensional run decoding or two-dimensional
 * decoding against the previous row. Both decoders fill an array of change positions (the columns
 * where the colour flips). WriteRow turns that array into bytes, and it then becomes the reference
 * row for the next row. The bit reader state (data, bitPosition, bitLength) is shared by all
 * reading methods and set only by Decode, so those methods work only within a Decode call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The CCITTFaxDecode filter: decodes Group 3 one-dimensional (K 0), mixed (K above 0) and
    /// Group 4 (K below 0) fax data into rows of packed bits, each row starting on a byte. A black
    /// pixel gives a 0 bit unless /BlackIs1 is true.
    /// </summary>
    internal class CcittFaxDecoder
    {
        // Modified Huffman codes (ITU-T T.4) as { code, bit length, run length }.
        private static readonly int[,] whiteCodes = {
            {0x35,8,0},{0x7,6,1},{0x7,4,2},{0x8,4,3},{0xB,4,4},{0xC,4,5},{0xE,4,6},{0xF,4,7},{0x13,5,8},{0x14,5,9},{0x7,5,10},{0x8,5,11},
            {0x8,6,12},{0x3,6,13},{0x34,6,14},{0x35,6,15},{0x2A,6,16},{0x2B,6,17},{0x27,7,18},{0xC,7,19},{0x8,7,20},{0x17,7,21},{0x3,7,22},
            {0x4,7,23},{0x28,7,24},{0x2B,7,25},{0x13,7,26},{0x24,7,27},{0x18,7,28},{0x2,8,29},{0x3,8,30},{0x1A,8,31},{0x1B,8,32},{0x12,8,33},
            {0x13,8,34},{0x14,8,35},{0x15,8,36},{0x16,8,37},{0x17,8,38},{0x28,8,39},{0x29,8,40},{0x2A,8,41},{0x2B,8,42},{0x2C,8,43},{0x2D,8,44},
            {0x4,8,45},{0x5,8,46},{0xA,8,47},{0xB,8,48},{0x52,8,49},{0x53,8,50},{0x54,8,51},{0x55,8,52},{0x24,8,53},{0x25,8,54},{0x58,8,55},
            {0x59,8,56},{0x5A,8,57},{0x5B,8,58},{0x4A,8,59},{0x4B,8,60},{0x32,8,61},{0x33,8,62},{0x34,8,63},
            {0x1B,5,64},{0x12,5,128},{0x17,6,192},{0x37,7,256},{0x36,8,320},{0x37,8,384},{0x64,8,448},{0x65,8,512},{0x68,8,576},{0x67,8,640},
            {0xCC,9,704},{0xCD,9,768},{0xD2,9,832},{0xD3,9,896},{0xD4,9,960},{0xD5,9,1024},{0xD6,9,1088},{0xD7,9,1152},{0xD8,9,1216},
            {0xD9,9,1280},{0xDA,9,1344},{0xDB,9,1408},{0x98,9,1472},{0x99,9,1536},{0x9A,9,1600},{0x18,6,1664},{0x9B,9,1728}
        };

        /// <summary>
        /// Same { code, bit length, run length } layout as the white table, for black runs; the
        /// shortest black code is 2 bits long, which is why ReadRun starts its lookups at length 2.
        /// </summary>
        private static readonly int[,] blackCodes = {
            {0x37,10,0},{0x2,3,1},{0x3,2,2},{0x2,2,3},{0x3,3,4},{0x3,4,5},{0x2,4,6},{0x3,5,7},{0x5,6,8},{0x4,6,9},{0x4,7,10},{0x5,7,11},
            {0x7,7,12},{0x4,8,13},{0x7,8,14},{0x18,9,15},{0x17,10,16},{0x18,10,17},{0x8,10,18},{0x67,11,19},{0x68,11,20},{0x6C,11,21},
            {0x37,11,22},{0x28,11,23},{0x17,11,24},{0x18,11,25},{0xCA,12,26},{0xCB,12,27},{0xCC,12,28},{0xCD,12,29},{0x68,12,30},{0x69,12,31},
            {0x6A,12,32},{0x6B,12,33},{0xD2,12,34},{0xD3,12,35},{0xD4,12,36},{0xD5,12,37},{0xD6,12,38},{0xD7,12,39},{0x6C,12,40},{0x6D,12,41},
            {0xDA,12,42},{0xDB,12,43},{0x54,12,44},{0x55,12,45},{0x56,12,46},{0x57,12,47},{0x64,12,48},{0x65,12,49},{0x52,12,50},{0x53,12,51},
            {0x24,12,52},{0x37,12,53},{0x38,12,54},{0x27,12,55},{0x28,12,56},{0x58,12,57},{0x59,12,58},{0x2B,12,59},{0x2C,12,60},{0x5A,12,61},
            {0x66,12,62},{0x67,12,63},
            {0xF,10,64},{0xC8,12,128},{0xC9,12,192},{0x5B,12,256},{0x33,12,320},{0x34,12,384},{0x35,12,448},{0x6C,13,512},{0x6D,13,576},
            {0x4A,13,640},{0x4B,13,704},{0x4C,13,768},{0x4D,13,832},{0x72,13,896},{0x73,13,960},{0x74,13,1024},{0x75,13,1088},{0x76,13,1152},
            {0x77,13,1216},{0x52,13,1280},{0x53,13,1344},{0x54,13,1408},{0x55,13,1472},{0x5A,13,1536},{0x5B,13,1600},{0x64,13,1664},{0x65,13,1728}
        };

        /// <summary>
        /// Make-up codes for runs of 1792 and more, shared by both colours: BuildTable merges them
        /// into the white and the black table alike.
        /// </summary>
        private static readonly int[,] extendedCodes = {
            {0x8,11,1792},{0xC,11,1856},{0xD,11,1920},{0x12,12,1984},{0x13,12,2048},{0x14,12,2112},{0x15,12,2176},{0x16,12,2240},
            {0x17,12,2304},{0x1C,12,2368},{0x1D,12,2432},{0x1E,12,2496},{0x1F,12,2560}
        };

        /// <summary>
        /// Keys pack the bit length above the code, so equal bits of different lengths stay
        /// distinct, such as white 0x7 in 4, 5 and 6 bits.
        /// </summary>
        private static readonly Dictionary<int, int> whiteTable = BuildTable(whiteCodes);
        private static readonly Dictionary<int, int> blackTable = BuildTable(blackCodes);

        /// <summary>
        /// Mode results of ReadMode; vertical modes use 0 to 3 for right offsets and 101 to 103 for
        /// left ones, so these negatives cannot collide with them.
        /// </summary>
        private const int Pass = -1, Horizontal = -2, EndOfLine = -3;

        private readonly int k;
        private readonly int columns;
        private readonly int rows;
        private readonly bool blackIs1;
        private readonly bool byteAlign;

        /// <summary>
        /// Bit reader state set by Decode; bits are read most significant first within each byte.
        /// </summary>
        private byte[] data;
        private long bitPosition;
        private long bitLength;

        /// <summary>
        /// A null dictionary or a missing key gives the defaults: K 0, 1728 columns, Rows 0 (decode
        /// until the data or a row fails), black as 0 bits, no byte alignment.
        /// </summary>
        internal CcittFaxDecoder(PdfCosDictionary parameters)
        {
            k = parameters != null ? parameters.GetInt("/K", 0) : 0;
            columns = parameters != null ? parameters.GetInt("/Columns", 1728) : 1728;
            rows = parameters != null ? parameters.GetInt("/Rows", 0) : 0;
            blackIs1 = parameters != null && parameters.GetBool("/BlackIs1", false);
            byteAlign = parameters != null && parameters.GetBool("/EncodedByteAlign", false);
        }

        private static Dictionary<int, int> BuildTable(int[,] codes)
        {
            Dictionary<int, int> table = new Dictionary<int, int>();
            for (int i = 0; i < codes.GetLength(0); i++)
            {
                // Example: white {0x7,4,2} becomes key (4 << 16) | 7 = 0x40007, mapping to run 2.
                table[(codes[i, 1] << 16) | codes[i, 0]] = codes[i, 2];
            }
            for (int i = 0; i < extendedCodes.GetLength(0); i++)
            {
                table[(extendedCodes[i, 1] << 16) | extendedCodes[i, 0]] = extendedCodes[i, 2];
            }
            return table;
        }

        /// <summary>
        /// Decodes the data from the input's current position to its end into output.
        /// </summary>
        internal void Decode(Stream input, Stream output)
        {
            // The remaining input is read into memory so bits can be addressed by absolute
            // position and peeked ahead.
            MemoryStream buffer = new MemoryStream();
            input.CopyTo(buffer);
            data = buffer.ToArray();
            bitPosition = 0;
            bitLength = (long)data.Length * 8;

            int rowBytes = (columns + 7) / 8;
            byte[] row = new byte[rowBytes];
            // These arrays hold change positions; the two extra slots hold the columns sentinels
            // written after the last change.
            int[] reference = new int[columns + 2];
            int[] current = new int[columns + 2];
            int referenceCount = 0;
            // Before the first row the reference is an imaginary all-white row: no changes, only
            // sentinels, so referenceCount stays 0.
            reference[0] = reference[1] = columns;

            // Rows at most 0 means no limit; the loop then ends only through the breaks below.
            for (int y = 0; rows <= 0 || y < rows; y++)
            {
                if (byteAlign)
                {
                    // Rounds up to the next byte boundary, e.g. bit 13 becomes 16 while 16 stays
                    // 16.
                    bitPosition = (bitPosition + 7) & ~7L;
                }

                // Group 4 rows are always two-dimensional; with K above 0, a tag bit after the
                // optional end-of-line picks the mode, 1 for one-dimensional and 0 for
                // two-dimensional.
                bool twoDimensional = k < 0;
                if (k >= 0)
                {
                    SkipEndOfLine();
                    if (k > 0)
                    {
                        twoDimensional = ReadBit() == 0;
                    }
                }
                else if (Peek(24) == 0x001001)
                {
                    break; // end of facsimile block
                }

                // Checked after alignment and end-of-line skipping, so reaching the end of the
                // data there stops the loop before a row is attempted.
                if (bitPosition >= bitLength)
                {
                    break;
                }

                int currentCount = twoDimensional
                    ? DecodeTwoDimensional(current, reference, referenceCount)
                    : DecodeOneDimensional(current);
                // A negative count means no pixel of the row could be decoded; the row is not
                // written and decoding stops.
                if (currentCount < 0)
                {
                    break;
                }

                WriteRow(row, current, currentCount);
                output.Write(row, 0, rowBytes);

                // The decoded row becomes the next reference; swapping the arrays reuses both
                // buffers without copying.
                int[] swap = reference;
                reference = current;
                current = swap;
                referenceCount = currentCount;
                // Keeps the two sentinels right after the last change so the b1 and b2 lookups
                // read columns once the changes run out.
                reference[referenceCount] = reference[referenceCount + 1] = columns;
            }
        }

        private int ReadBit()
        {
            if (bitPosition >= bitLength)
            {
                return -1;
            }
            // Example: bitPosition 10 reads byte 1, shifted right by 7 - 2 = 5.
            int bit = (data[bitPosition >> 3] >> (7 - (int)(bitPosition & 7))) & 1;
            bitPosition++;
            return bit;
        }

        private int Peek(int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                long p = bitPosition + i;
                // Bits past the end read as 0, and bitPosition is not moved.
                int bit = p < bitLength ? (data[p >> 3] >> (7 - (int)(p & 7))) & 1 : 0;
                value = (value << 1) | bit;
            }
            return value;
        }

        /// <summary>
        /// Skips an end-of-line code (eleven or more zero bits, then a one) when one comes next.
        /// </summary>
        private void SkipEndOfLine()
        {
            long start = bitPosition;
            int zeros = 0;
            while (bitPosition < bitLength && Peek(1) == 0)
            {
                bitPosition++;
                zeros++;
            }
            // The loop stopped on a 1 bit, so with 11 or more zeros before it that 1 completes the
            // code and is consumed. Fewer zeros, or zeros running to the end of the data, are not
            // taken as an end-of-line, and the position is restored.
            if (zeros >= 11 && bitPosition < bitLength)
            {
                bitPosition++;
            }
            else
            {
                bitPosition = start;
            }
        }

        /// <summary>
        /// Reads one run length (make-up codes followed by a terminating code); -1 on bad data.
        /// </summary>
        private int ReadRun(bool black)
        {
            Dictionary<int, int> table = black ? blackTable : whiteTable;
            int total = 0;
            while (true)
            {
                int code = 0;
                int run = -1;
                // Codes are at most 13 bits; the first bit length whose bits match a table entry
                // is taken as the code. Example: black bits 11 match key (2 << 16) | 3 and give
                // run 2.
                for (int length = 1; length <= 13; length++)
                {
                    int bit = ReadBit();
                    if (bit < 0)
                    {
                        return -1;
                    }
                    code = (code << 1) | bit;
                    if (length >= 2 && table.TryGetValue((length << 16) | code, out run))
                    {
                        break;
                    }
                    // TryGetValue sets run to 0 on a miss, so it is reset; otherwise an unmatched
                    // 13-bit sequence would pass as a run of 0.
                    run = -1;
                }
                if (run < 0)
                {
                    return -1;
                }
                total += run;
                // Runs of 64 and more are make-up codes and another code follows; a terminating
                // code below 64 ends the run. Example: white 1800 is make-up 1792 then terminating
                // 8.
                if (run < 64)
                {
                    return total;
                }
            }
        }

        private int ReadMode()
        {
            // At the end of the data ReadBit gives -1, which never equals 1, so running out before
            // a mode code starts falls through to EndOfLine.
            if (ReadBit() == 1) return 0; // V0
            int b = ReadBit();
            if (b == 1) return ReadBit() == 1 ? 1 : VerticalLeft(1); // 011 VR1, 010 VL1
            b = ReadBit();
            if (b == 1) return Horizontal; // 001
            b = ReadBit();
            if (b == 1) return Pass; // 0001
            b = ReadBit();
            if (b == 1) return ReadBit() == 1 ? 2 : VerticalLeft(2); // 000011 VR2, 000010 VL2
            b = ReadBit();
            if (b == 1) return ReadBit() == 1 ? 3 : VerticalLeft(3); // 0000011 VR3, 0000010 VL3
            // Six zero bits: the start of an end-of-line code (000000000001) or of bad data.
            return EndOfLine;
        }

        private static int VerticalLeft(int offset)
        {
            // Left offsets come back as 100 plus the offset so DecodeTwoDimensional can tell them
            // from right offsets; VL2 gives 102, decoded as b1 - 2.
            return 100 + offset;
        }

        /// <summary>
        /// Alternates white and black runs, starting white, recording each colour change before the
        /// row end. Example with 8 columns: white 3 then black 5 records only 3, since the second
        /// run reaches column 8.
        /// </summary>
        private int DecodeOneDimensional(int[] changes)
        {
            int count = 0;
            int position = 0;
            bool black = false;
            while (position < columns)
            {
                int run = ReadRun(black);
                if (run < 0)
                {
                    // A code error after some pixels keeps the partial row; one before any pixel
                    // returns -1 so Decode stops.
                    return count > 0 || position > 0 ? Finish(changes, count) : -1;
                }
                position += run;
                if (position < columns)
                {
                    changes[count++] = position;
                }
                black = !black;
            }
            return Finish(changes, count);
        }

        private int DecodeTwoDimensional(int[] changes, int[] reference, int referenceCount)
        {
            int count = 0;
            // a0 starts just before column 0 so that a reference change at column 0 can still be
            // b1.
            int a0 = -1;
            bool black = false;
            while (a0 < columns)
            {
                int referenceIndex = 0;
                // Even-indexed changes turn white to black and odd ones black to white, so this
                // finds b1: the first reference change right of a0 that turns to the colour
                // opposite the current one. Running past all changes leaves b1 on the columns
                // sentinel.
                while (referenceIndex < referenceCount && (reference[referenceIndex] <= a0 || ((referenceIndex & 1) == 0) == black))
                {
                    referenceIndex++;
                }
                int b1 = reference[referenceIndex];
                int b2 = referenceIndex < referenceCount ? reference[referenceIndex + 1] : columns;

                int mode = ReadMode();
                if (mode == EndOfLine)
                {
                    return count > 0 || a0 > 0 ? Finish(changes, count) : -1;
                }
                if (mode == Pass)
                {
                    // Pass mode records no change: the current colour extends to below b2.
                    a0 = b2;
                }
                else if (mode == Horizontal)
                {
                    // Two runs are coded from a0 (0 for the imaginary start), current colour then
                    // the other. The colour flips twice, so it is unchanged afterwards.
                    int start = a0 < 0 ? 0 : a0;
                    int run1 = ReadRun(black);
                    int run2 = ReadRun(!black);
                    if (run1 < 0 || run2 < 0)
                    {
                        // A bad run code here gives up the whole row, even a partial one.
                        return -1;
                    }
                    int a1 = Math.Min(start + run1, columns);
                    int a2 = Math.Min(a1 + run2, columns);
                    if (a1 < columns) changes[count++] = a1;
                    if (a2 < columns) changes[count++] = a2;
                    a0 = a2;
                }
                else
                {
                    // Example with 8 columns, reference changes [3], row starting white: b1 = 3
                    // and V0 gives a1 = 3, turning black. b1 then lands on the sentinel 8, and V0
                    // gives 8, ending the row with changes [3].
                    int a1 = mode >= 100 ? b1 - (mode - 100) : b1 + mode;
                    // Clamped into the row; a1 equal to columns ends the row without adding a
                    // change.
                    a1 = Math.Max(0, Math.Min(a1, columns));
                    if (a1 < columns)
                    {
                        changes[count++] = a1;
                    }
                    a0 = a1;
                    black = !black;
                }
            }
            return Finish(changes, count);
        }

        private int Finish(int[] changes, int count)
        {
            // Two sentinels at columns follow the last change; arrays of columns + 2 entries leave
            // room for them.
            changes[count] = columns;
            changes[count + 1] = columns;
            return count;
        }

        /// <summary>
        /// Writes the row: white everywhere, black between each pair of changes.
        /// </summary>
        private void WriteRow(byte[] row, int[] changes, int count)
        {
            // Every byte starts white, including the pad bits after the last column in the final
            // byte.
            byte white = blackIs1 ? (byte)0x00 : (byte)0xFF;
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = white;
            }
            for (int i = 0; i < count; i += 2)
            {
                // An odd count leaves the last black span open to the row end.
                int end = i + 1 < count ? changes[i + 1] : columns;
                for (int x = changes[i]; x < end; x++)
                {
                    if (blackIs1)
                    {
                        // Example: x = 10 touches byte 1 with mask 0x80 >> 2 = 0x20, set when
                        // black is 1 and cleared otherwise.
                        row[x >> 3] |= (byte)(0x80 >> (x & 7));
                    }
                    else
                    {
                        row[x >> 3] &= (byte)~(0x80 >> (x & 7));
                    }
                }
            }
        }
    }
}
