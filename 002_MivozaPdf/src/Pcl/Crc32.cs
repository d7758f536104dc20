namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The CRC-32 checksum that closes each PNG chunk (the ISO 3309 polynomial, reflected, 0xEDB88320).
    /// </summary>
    internal class Crc32
    {
        private static readonly uint[] table = CreateTable();

        private uint crc = 0xFFFFFFFF;

        /// <summary>
        /// Adds count bytes of data to the checksum.
        /// </summary>
        internal void Update(byte[] data, int offset, int count)
        {
            uint c = crc;
            for (int i = offset; i < offset + count; i++)
            {
                c = table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            }
            crc = c;
        }

        /// <summary>
        /// The checksum of the bytes added so far.
        /// </summary>
        internal int Value
        {
            get { return (int)(crc ^ 0xFFFFFFFF); }
        }

        private static uint[] CreateTable()
        {
            uint[] result = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                result[n] = c;
            }
            return result;
        }
    }
}
