/*
 * Wraps data as a Data Matrix Base 256 field: the 231 latch, a length header, then the data, with
 * every byte after the latch scrambled by Randomize255State using its index in this array as the
 * position.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    internal class DataMatrixBase256Encoder : DataMatrixEncoder
	{
		internal DataMatrixBase256Encoder()
        {
        }
		
        private byte Randomize255State(int idx, int pos)
        {
            // Adds a position-based offset modulo 256; for pos 1, 149 * 2 = 298 and 298 % 255 =
            // 43, so 44 is added and a stored 5 becomes 49.
            int psc = ((149 * (pos + 1)) % 255) + 1;
            int val = idx + psc;

            if(val <= 255)
            {
                return (byte)(val);
            }

            return (byte)(val - 256);
        }

        internal override byte [] Encode(byte [] data)
        {
            if(data == null)
            {
                return null;
            }

            int codelength = 1;
            if(data.Length > 249)
            {
                codelength++;
            }

            byte [] tmp = new byte[1 + codelength + data.Length];
            tmp[0] = 231;
            if(data.Length <= 249)
            {
                tmp[1] = (byte)data.Length;
            }
            else
            {
                // Lengths over 249 take two header bytes: 300 gives 250 and 50.
                tmp[1] = (byte)((data.Length / 250) + 249);
                tmp[2] = (byte)(data.Length % 250);
            }

            Array.Copy(data, 0, tmp, 1 + codelength, data.Length);

            for(int i = 1; i < tmp.Length; i++)
            {
                tmp[i] = Randomize255State(tmp[i], i);
            }

            return tmp;
        }
	}
}
