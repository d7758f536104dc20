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
            internal byte ProcessAspect;

            /// <summary>First byte of the sequence.</summary>
            internal byte ListDirectory;

            /// <summary>Length of the sequence.</summary>
            internal ushort CopyMemory;

            /// <summary>Code of the sequence without its last byte; -1 for single bytes.</summary>
            internal int UncheckDirectory;
        }

        /// <summary>The string table, one entry per 12-bit code.</summary>
        internal TableEntry[] ConnectConnection = new TableEntry[4096];

        /// <summary>The bytes of the current sequence, rebuilt back to front.</summary>
        internal byte[] BuildOutline = new byte[4096];

        /// <summary>EarlyChange: 1 when the code length grows one code early.</summary>
        internal int ReduceConfig;

        /// <summary>Current code length in bits.</summary>
        internal int FindTreeNode;

        /// <summary>Last code read.</summary>
        internal int ClearVector;

        /// <summary>Next free code in the table.</summary>
        internal int ProcessToolbar;

        /// <summary>Previous code, -1 after a clear.</summary>
        internal int SelectWindow;

        /// <summary>Next byte of BuildOutline to write out.</summary>
        internal int QuoteOptions;

        /// <summary>Number of bytes of BuildOutline in use.</summary>
        internal int ConnectResource;

        /// <summary>True once the end-of-data code (or the end of the input) is reached.</summary>
        internal bool ShowWindow;
    }
}
