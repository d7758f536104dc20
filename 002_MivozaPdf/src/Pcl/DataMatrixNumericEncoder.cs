/*
 * Packs an all-digit byte string into Data Matrix codewords, two digits per codeword, throwing
 * PdfBarcodeException naming the index of the first non-digit; null input returns null.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class DataMatrixNumericEncoder : DataMatrixEncoder
	{
        internal DataMatrixNumericEncoder()
        {
        }
		
        internal override byte [] Encode(byte [] data)
        {
            if(data == null)
            {
                return null;
            }

            byte[] tmp = data;

            // Holds one codeword per digit pair plus one for an odd final digit, so five digits
            // give three codewords.
            byte [] result = new byte [(tmp.Length + 1) / 2];

            for(int i = 0; i < tmp.Length / 2; i++)
            {
                // Digits are the bytes 48 ('0') to 57 ('9'); anything else stops encoding and
                // reports the offending index.
                if(tmp[2 * i] < 48 || tmp[2 * i] > 57)
                {
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i));
                }

                if(tmp[2 * i + 1] < 48 || tmp[2 * i + 1] > 57)
                {
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i + 1));
                }

                // Each pair maps to 130 plus its two-digit value: '1','2' gives 142 and '3','4'
                // gives 164, so "12345" yields 142, 164, 54.
                result[i] = (byte)((tmp[2 * i] - 48) * 10 + (tmp[2 * i + 1] - 48) + 130);
            }

            if(tmp.Length % 2 == 1)
            {
                if(tmp[tmp.Length - 1] < 48 || tmp[tmp.Length - 1] > 57)
                {
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (tmp.Length - 1));
                }

                // a single trailing digit is encoded as its ASCII value + 1
                result[result.Length - 1] = (byte)(tmp[tmp.Length - 1] + 1);
            }

            return result;
        }
	}
}
