/*
 * Integer byte scaling and linear interpolation helpers.
 */
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfMathUtility
	{
		internal static int MultiplyBytes(int value, int factor)
		{
			// Approximates value*factor/255 with rounding: 255*255+128 is 65153, adding 65153>>8
			// (254) gives 65407, and 65407>>8 is 255.
			int result = value * factor + 128;
			result += result >> 8;

			return result >> 8;
		}

		internal static double Interpolate(double x, double x0, double x1, double y0, double y1)
		{
			if (x0 == x1)
			{
				return y0;
			}

			if (y0 == y1)
			{
				return y0;
			}

			return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
		}
	}
}
