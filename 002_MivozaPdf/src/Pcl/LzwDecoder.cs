/*
 * Decodes LZW-compressed data with 9- to 12-bit codes, where code 256 clears the dictionary and
 * code 257 ends the data, and writes the expanded bytes to an output stream. Initialize fills the
 * shared dictionary state and picks a bit reader. LoadState copies the reset values into the
 * working fields, and Decode then reads codes, grows the dictionary and writes each code's byte
 * string. DecodeToBlockStream calls LoadState and then Decode, and returns the output rewound to
 * its start. The working fields and the end-of-data flag persist between Decode calls, so a later
 * call carries on from them unless LoadState or ClearEndOfData is called first.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    internal class LzwDecoder
    {

        /// <summary>
        /// Holds the dictionary, the output buffer and the reset values. Initialize reuses an
        /// existing instance instead of allocating a new one.
        /// </summary>
        private LzwDecoderState state;
        private Mivoza.Pdf.Core.BitStreamReader bitReader;
        /// <summary>
        /// These are working copies. Decode changes them but never the state's CodeLength, Code,
        /// PreviousCode or NextCode.
        /// </summary>
        private int codeLength;
        private int code;
        private int previousCode;
        private int nextCode;
        private int sequenceLength;

        internal LzwDecoder(Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters)
            : this(parameters, false)
        {

        }

        internal LzwDecoder(Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters, bool alternateReader)
        {
            Initialize(parameters, alternateReader);
        }

        internal void Initialize(Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters, bool alternateReader)
        {
            if (this.state == null)
            {
                this.state = new LzwDecoderState();
            }

            this.state.EndOfData = false;

            // Defaults to 1 when parameters is null. It is subtracted in Decode's width test, so a
            // value of 1 widens codes one entry sooner than 0 does.
            this.state.EarlyChange = parameters != null ? parameters.GetInt("/EarlyChange", 1) : 1;

            // Entries 0 to 255 each stand for their own single byte and have no prefix, so a chain
            // walk always ends on one of them.
            for (int i = 0; i < 256; i++)
            {
                this.state.Table[i].LastByte = (byte)i;
                this.state.Table[i].FirstByte = (byte)i;
                this.state.Table[i].Length = 1;
                this.state.Table[i].Prefix = -1;
            }
            // Entries 256 and 257 are the clear and end codes, so new strings start at 258.
            for (int i = 256; i < this.state.Table.Length; i++)
            {
                this.state.Table[i].LastByte = 0;
                this.state.Table[i].FirstByte = 0;
                this.state.Table[i].Length = 0;
                this.state.Table[i].Prefix = -1;
            }

            this.state.CodeLength = 9;
            this.state.Code = -1;
            this.state.NextCode = 256 + 2;
            this.state.PreviousCode = -1;

            if (alternateReader)
            {
                this.bitReader = new ChainedBitStreamReader();
            }
            else
            {
                this.bitReader = new BitStreamReader();
            }
        }

        /// <summary>
        /// Needed for another run, because Decode returns at once while the flag is set.
        /// </summary>
        internal void ClearEndOfData()
        {
            state.EndOfData = false;
        }

        /// <summary>
        /// Copies the starting values into the working fields. Call this before each decode,
        /// because the two-argument Decode does not reset them.
        /// </summary>
        internal void LoadState()
        {
            codeLength = state.CodeLength;
            code = state.Code;
            previousCode = state.PreviousCode;
            nextCode = state.NextCode;
            sequenceLength = 0;
        }

        internal void Decode(System.IO.Stream input, System.IO.Stream output)
        {
            this.bitReader.SetStream(input);

            while (!this.state.EndOfData)
            {
                // A result of -1 ends decoding without setting EndOfData.
                code = this.bitReader.ReadBits(codeLength);
                if (code == -1)
                {
                    break;
                }

                // Once the input is fully read and the bit reader reports no more data, this code
                // is still decoded, but the loop stops after it.
                if (input.Length == input.Position && this.bitReader.NoMoreData)
                {
                    this.state.EndOfData = true;
                }

                if (code == (1 << 8) + 1)
                {
                    this.state.EndOfData = true;
                    break;
                }

                // The clear code returns to 9-bit codes and reuses entries from 258. The next code
                // must then be a literal byte.
                if (code == (1 << 8))
                {
                    codeLength = 9;
                    nextCode = (1 << 8) + 2;
                    previousCode = -1;
                }
                else
                {
                    // Stops on a code past the table, a code not yet defined (greater than
                    // nextCode), or a non-literal first code after a clear.
                    if (code >= this.state.Table.Length || code > nextCode || (previousCode == -1 && code > 255))
                    {
                        break;
                    }

                    // The first code after a clear adds no entry, because there is no earlier
                    // string to extend.
                    if (previousCode == -1)
                    {
                        previousCode = code;
                    }
                    else
                    {
                        if (nextCode >= this.state.Table.Length)
                        {
                            break;
                        }
                        // The new entry is the previous string plus one byte. It is stored as a
                        // prefix link, the prefix's first byte and a length one greater.
                        this.state.Table[nextCode].Prefix = previousCode;

                        this.state.Table[nextCode].FirstByte = this.state.Table[previousCode].FirstByte;

                        this.state.Table[nextCode].Length = (ushort)(this.state.Table[previousCode].Length + 1);

                        // An existing code supplies its first byte as the appended byte. A code
                        // equal to nextCode refers to the entry being built, so the appended byte
                        // is the previous string's first byte; for example, previous string "ab"
                        // gives "aba".
                        if (code < nextCode)
                        {
                            this.state.Table[nextCode].LastByte = this.state.Table[code].FirstByte;
                        }
                        else if (code == nextCode)
                        {
                            this.state.Table[nextCode].LastByte = this.state.Table[nextCode].FirstByte;
                        }

                        nextCode++;

                        // With 9-bit codes and EarlyChange 1, the limit is 512-1-1=510, so once
                        // nextCode reaches 511 the next code is read with 10 bits. With
                        // EarlyChange 0, this happens at 512.
                        if (nextCode > (1 << codeLength) - this.state.EarlyChange - 1)
                        {

                            codeLength++;

                            if (codeLength > 12)
                            {
                                codeLength = 12;
                            }
                        }

                        // Set before the chain walk below, which overwrites code.
                        previousCode = code;
                    }

                    if (code > 255)
                    {
                        sequenceLength = this.state.Table[code].Length;

                        // Stops on an unfilled entry or on a string longer than the Sequence
                        // buffer.
                        if (sequenceLength <= 0 || sequenceLength > this.state.Sequence.Length)
                        {
                            break;
                        }

                        this.state.SequencePosition = 0;

                        this.state.SequenceLength = sequenceLength;

                        // Fills Sequence from the back, following prefix links until a literal
                        // entry (prefix -1) is reached or the buffer start is hit.
                        int i = this.state.SequenceLength;
                        do
                        {
                            this.state.Sequence[--i] = this.state.Table[code].LastByte;
                            code = this.state.Table[code].Prefix;
                        }
                        while (code >= 0 && i > 0);
                    }
                    else
                    {
                        this.state.Sequence[0] = (byte)code;
                        this.state.SequencePosition = 0;
                        this.state.SequenceLength = 1;
                    }

                    while (this.state.SequencePosition < this.state.SequenceLength)
                    {
                        output.WriteByte(this.state.Sequence[this.state.SequencePosition++]);
                    }
                }
            }
        }

        internal Mivoza.Pdf.Core.PdfBlockStream DecodeToBlockStream(System.IO.Stream input)
        {
            LoadState();

            Mivoza.Pdf.Core.PdfBlockStream output = new Mivoza.Pdf.Core.PdfBlockStream();

            Decode(input, output);

            // Rewound so the caller reads the decoded bytes from the beginning.
            output.Position = 0;

            return output;
        }
    }
}
