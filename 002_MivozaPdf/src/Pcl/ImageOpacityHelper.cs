/*
 * Applies one opacity to an image stream through its /SMask soft mask. If the image has no mask, a
 * new 8-bit DeviceGray mask of Width×Height bytes is built, Flate-encoded and attached. If it has
 * one, the decoded bytes are rewritten and re-encoded. In both cases /Length is set to the encoded
 * size.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
	internal class ImageOpacityHelper
	{
		internal static void SetOpacity(PdfCosStream image, double opacity)
		{
			int width = image.GetInt("/Width", 0);
			int height = image.GetInt("/Height", 0);

			PdfCosStream maskDictionary = image[PdfNames.SMask] as PdfCosStream;

			if (maskDictionary == null)
			{
				PdfBlockStream maskBlockStream = new PdfBlockStream();

				for (int i = 0; i < (width * height); i++)
				{
					// Opacity 0.5 gives 0.5*255+0.5 = 128, and 1.0 gives 255. A zero or missing
					// /Width or /Height leaves the mask empty.
					maskBlockStream.WriteByte((byte)(opacity * 255 + 0.5));
				}

				maskDictionary = new PdfCosStream();

				maskDictionary[PdfNames.Width] = new PdfCosNumber(width);
				maskDictionary[PdfNames.Height] = new PdfCosNumber(height);
				maskDictionary[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
				maskDictionary[PdfNames.Filter] = PdfNames.FlateDecode;
				maskDictionary[PdfNames.Subtype] = PdfNames.Image;
				maskDictionary[PdfNames.ColorSpace] = PdfNames.DeviceGray;

				maskDictionary.InternalStream = StreamFilters.FlateEncode(maskBlockStream);
				maskDictionary[PdfNames.Length] = new PdfCosNumber(maskDictionary.Stream.Length);

				image[PdfNames.SMask] = maskDictionary;
			}
			else
			{
				PdfStream maskStream = maskDictionary.DecodedStream;
				byte opacityValue = (byte)(opacity * 255 + 0.5);

				for (int i = 0; i < maskStream.Length; i++)
				{
					// Zero bytes stay zero, and every other byte takes the new opacity value.
					if (maskStream.Peek() != 0)
					{
						maskStream.WriteByte(opacityValue);
					}
					else
					{
						maskStream.WriteByte(0);
					}
				}

				maskDictionary.InternalStream = StreamFilters.FlateEncode(maskStream);

				maskDictionary[PdfNames.Length] = new PdfCosNumber(maskDictionary.Stream.Length);
			}
		}
	}
}
