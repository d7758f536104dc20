using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class MenuItemFactory : AssistantQueue
	{
        internal MenuItemFactory()
        {
        }
		
        internal override byte [] RebuildQueue(byte [] data)
        {
            if(data == null)
            {
                return null;
            }

            byte[] tmp = data;
            if(data.Length % 2 == 1)
            {
                tmp = new byte[data.Length + 1];
                tmp[0] = 48;//'0' // pad with zero
                Array.Copy(data, 0, tmp, 1, data.Length);
            }

            byte [] result = new byte [tmp.Length / 2];

            for(int i = 0; i < result.Length; i++)
            {
                if(tmp[2 * i] < 48 || tmp[2 * i] > 57)
                {
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i));
                }

                if(tmp[2 * i + 1] < 48 || tmp[2 * i + 1] > 57)
                {
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i + 1));
                }

                result[i] = (byte)((tmp[2 * i] - 48) * 10 + (tmp[2 * i + 1] - 48) + 130);
            }

            return result;
        }
	}
}
