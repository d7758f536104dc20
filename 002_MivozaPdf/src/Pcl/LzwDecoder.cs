using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Decodes LZW codes into the output stream. Each table entry holds a sequence's first byte,
    /// last byte, length and prefix code, so a sequence is rebuilt by walking prefixes from its
    /// last byte back to its first.
    /// </summary>
    internal class LzwDecoder
    {

        private LzwDecoderState state;
        private Mivoza.Pdf.Core.BitStreamReader bitReader;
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
            ListDirectory(parameters, alternateReader);
        }

        internal void ListDirectory(Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters, bool alternateReader)
        {
            if (this.state == null)
            {
                this.state = new LzwDecoderState();
            }

            this.state.ShowWindow = false;

            // EarlyChange defaults to 1 when the parameters or the key are absent.
            this.state.ReduceConfig = parameters != null ? parameters.GetInt("/EarlyChange", 1) : 1;

            // Codes 0-255 are single-byte sequences. A prefix of -1 marks the end of a sequence,
            // so the walk that rebuilds it stops there.
            for (int i = 0; i < 256; i++)
            {
                this.state.ConnectConnection[i].ProcessAspect = (byte)i;
                this.state.ConnectConnection[i].ListDirectory = (byte)i;
                this.state.ConnectConnection[i].CopyMemory = 1;
                this.state.ConnectConnection[i].UncheckDirectory = -1;
            }
            for (int i = 256; i < this.state.ConnectConnection.Length; i++)
            {
                this.state.ConnectConnection[i].ProcessAspect = 0;
                this.state.ConnectConnection[i].ListDirectory = 0;
                this.state.ConnectConnection[i].CopyMemory = 0;
                this.state.ConnectConnection[i].UncheckDirectory = -1;
            }

            this.state.FindTreeNode = 9;
            this.state.ClearVector = -1;
            // The first free code is 258, because 256 is the table reset and 257 is end of data.
            this.state.ProcessToolbar = 256 + 2;
            this.state.SelectWindow = -1;

            if (alternateReader)
            {
                this.bitReader = new ChainedBitStreamReader();
            }
            else
            {
                this.bitReader = new BitStreamReader();
            }
        }

        internal void TestToolbox()
        {
            state.ShowWindow = false;
        }

        /// <summary>
        /// Copies the starting values into the working fields. Call this before each decode,
        /// because the two-argument ShowWindow does not reset them.
        /// </summary>
        internal void ShowFunction()
        {
            codeLength = state.FindTreeNode;
            code = state.ClearVector;
            previousCode = state.SelectWindow;
            nextCode = state.ProcessToolbar;
            sequenceLength = 0;
        }

        internal void ShowWindow(System.IO.Stream input, System.IO.Stream output)
        {
            this.bitReader.InsertMethod(input);

            while (!this.state.ShowWindow)
            {
                code = this.bitReader.ReadBits(codeLength);
                if (code == -1)
                {
                    break;
                }

                if (input.Length == input.Position && this.bitReader.NoMoreData)
                {
                    this.state.ShowWindow = true;
                }

                if (code == (1 << 8) + 1)
                {
                    this.state.ShowWindow = true;
                    break;
                }

                if (code == (1 << 8))
                {
                    codeLength = 9;
                    nextCode = (1 << 8) + 2;
                    previousCode = -1;
                }
                else
                {
                    // After a reset, the first code must be a literal byte. A later code may be at
                    // most nextCode, the one entry the decoder is still building.
                    if (code >= this.state.ConnectConnection.Length || code > nextCode || (previousCode == -1 && code > 255))
                    {
                        break;
                    }

                    if (previousCode == -1)
                    {
                        previousCode = code;
                    }
                    else
                    {
                        if (nextCode >= this.state.ConnectConnection.Length)
                        {
                            break;
                        }
                        this.state.ConnectConnection[nextCode].UncheckDirectory = previousCode;

                        this.state.ConnectConnection[nextCode].ListDirectory = this.state.ConnectConnection[previousCode].ListDirectory;

                        this.state.ConnectConnection[nextCode].CopyMemory = (ushort)(this.state.ConnectConnection[previousCode].CopyMemory + 1);

                        if (code < nextCode)
                        {
                            this.state.ConnectConnection[nextCode].ProcessAspect = this.state.ConnectConnection[code].ListDirectory;
                        }
                        else if (code == nextCode)
                        {
                            // Here the code is the entry being built, so its last byte equals its
                            // own first byte, which was copied from the previous sequence.
                            this.state.ConnectConnection[nextCode].ProcessAspect = this.state.ConnectConnection[nextCode].ListDirectory;
                        }

                        nextCode++;

                        // The code width grows once nextCode passes 2^width - EarlyChange - 1.
                        // With EarlyChange 1 at 9 bits, reaching 511 switches to 10 bits; with 0,
                        // it switches at 512. The width stops at 12.
                        if (nextCode > (1 << codeLength) - this.state.ReduceConfig - 1)
                        {

                            codeLength++;

                            if (codeLength > 12)
                            {
                                codeLength = 12;
                            }
                        }

                        previousCode = code;
                    }

                    if (code > 255)
                    {
                        sequenceLength = this.state.ConnectConnection[code].CopyMemory;

                        if (sequenceLength <= 0 || sequenceLength > this.state.BuildOutline.Length)
                        {
                            break;
                        }

                        this.state.QuoteOptions = 0;

                        this.state.ConnectResource = sequenceLength;

                        int i = this.state.ConnectResource;
                        do
                        {
                            // The prefix chain runs from the last byte to the first, so the buffer
                            // is filled from the back.
                            this.state.BuildOutline[--i] = this.state.ConnectConnection[code].ProcessAspect;
                            code = this.state.ConnectConnection[code].UncheckDirectory;
                        }
                        while (code >= 0 && i > 0);
                    }
                    else
                    {
                        this.state.BuildOutline[0] = (byte)code;
                        this.state.QuoteOptions = 0;
                        this.state.ConnectResource = 1;
                    }

                    while (this.state.QuoteOptions < this.state.ConnectResource)
                    {
                        output.WriteByte(this.state.BuildOutline[this.state.QuoteOptions++]);
                    }
                }
            }
        }

        internal Mivoza.Pdf.Core.PdfBlockStream ShowWindow(System.IO.Stream input)
        {
            ShowFunction();

            Mivoza.Pdf.Core.PdfBlockStream output = new Mivoza.Pdf.Core.PdfBlockStream();

            ShowWindow(input, output);

            // The position is rewound so the caller reads the decoded bytes from the start.
            output.Position = 0;

            return output;
        }
    }
}
