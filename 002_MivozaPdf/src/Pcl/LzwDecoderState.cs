namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The state of the LZW decoder (LzwDecoder): the string table of 12-bit codes and the
    /// bytes of the sequence being written out.
    /// </summary>
    internal class LzwDecoderState
    {
        /// <summary>
        /// One string table entry: a prefix code and the last byte, with the first byte and the
        /// length of the whole sequence kept for speed.
        /// </summary>
        internal struct TableEntry
        {
            /// <summary>Last byte of the sequence.</summary>
            internal byte LastByte;

            /// <summary>First byte of the sequence.</summary>
            internal byte FirstByte;

            /// <summary>Length of the sequence.</summary>
            internal ushort Length;

            /// <summary>Code of the sequence without its last byte; -1 for single bytes.</summary>
            internal int Prefix;
        }

        /// <summary>The string table, one entry per 12-bit code.</summary>
        internal TableEntry[] Table = new TableEntry[4096];

        /// <summary>The bytes of the current sequence, rebuilt back to front.</summary>
        internal byte[] Sequence = new byte[4096];

        /// <summary>EarlyChange: 1 when the code length grows one code early.</summary>
        internal int EarlyChange;

        /// <summary>Current code length in bits.</summary>
        internal int CodeLength;

        /// <summary>Last code read.</summary>
        internal int Code;

        /// <summary>Next free code in the table.</summary>
        internal int NextCode;

        /// <summary>Previous code, -1 after a clear.</summary>
        internal int PreviousCode;

        /// <summary>Next byte of Sequence to write out.</summary>
        internal int SequencePosition;

        /// <summary>Number of bytes of Sequence in use.</summary>
        internal int SequenceLength;

        /// <summary>True once the end-of-data code (or the end of the input) is reached.</summary>
        internal bool EndOfData;
    }
}
