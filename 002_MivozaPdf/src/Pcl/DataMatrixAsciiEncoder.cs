/*
 * Turns bytes into Data Matrix ASCII-mode codewords, writing them to a MemoryStream and returning
 * its contents; null input returns null.
 */
using System.Linq;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    internal class DataMatrixAsciiEncoder : DataMatrixEncoder
	{
		internal DataMatrixAsciiEncoder()
        {
        }
		
        internal override byte [] Encode(byte [] data)
        {
            if(data == null)
            {
                return null;
            }

            MemoryStream output = new MemoryStream();

            for (int x = 0; x < data.Length; x++)
            {
                if (data[x] < 127)
                {
                    bool encodedPair = false;
                    // Two digits in a row become one codeword, 130 plus their two-digit value:
                    // '4','7' gives 177, and x is advanced past the second digit.
                    if (data[x] >= (byte)'0' && data[x] <= (byte)'9' && (x + 1) < data.Length && data[x + 1] >= (byte)'0' && data[x + 1] <= (byte)'9')
                    {
                        byte op = (byte)(130 + ((data[x] - (byte)'0') * 10) + data[x + 1] - (byte)'0');
                        output.WriteByte(op);
                        x++;
                        encodedPair = true;
                    }

                    if (!encodedPair)
                    {
                        output.WriteByte((byte)(data[x] + 1));
                    }
                }
                else
                {
                    // Bytes 127 and up are written as 235 followed by the value minus 127; for
                    // example, 200 gives 235, 73.
                    output.WriteByte(235);
                    output.WriteByte((byte)(data[x] - 128 + 1));
                }
            }

            return output.ToArray();
        }
    }
}
