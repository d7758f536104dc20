/*
 * Parses a PNG byte stream into unfiltered pixel rows, then wraps them as a PDF image stream with
 * an optional soft mask. Read must run first. It checks the signature, walks the chunks and keeps
 * the header values, palette and transparency bytes. It also joins all image-data chunks, inflates
 * them, and undoes row filtering or interlacing into imageData. CreateImage then rewinds
 * imageData, picks a color space from the color type, splits or builds alpha, and compresses the
 * color and alpha data separately.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Png;

namespace Mivoza.Pdf.Pcl
{

	internal class PngImageReader
	{
		private int colorType;

		private int width;

		private int height;

		private int bitsPerComponent;

		/// <summary>
		/// Filled only from the palette chunk; CreateImage reads it when the color type is 3.
		/// </summary>
		private PdfBlockStream palette;

		/// <summary>
		/// Alpha values indexed by palette entry; they are used only for color type 3.
		/// </summary>
		private PdfBlockStream transparency;

		/// <summary>
		/// During parsing this holds the joined compressed chunk data. It is then reused to hold
		/// the decoded pixel rows.
		/// </summary>
		private PdfBlockStream imageData;

		internal PngImageReader()
		{
			imageData = new PdfBlockStream();
		}

		internal void Read(Stream input)
		{
			byte[] buffer = new byte[1024];
			input.Read(buffer, 0, 8);
			if (buffer[0] != 137 || buffer[1] != 80 || buffer[2] != 78 || buffer[3] != 71 || buffer[4] != 13 || buffer[5] != 10 || buffer[6] != 26 || buffer[7] != 10)
			{
				throw new PngDecodeException("Invalid PNG image, unknown PNG signature.");
			}
			// Predictor 15, together with Colors, Columns and BitsPerComponent, lets
			// ApplyPredictor undo the per-row filters. The Colors number is added now, and its
			// Value is set once the header gives the color type.
			PdfCosDictionary decodeParameters = new PdfCosDictionary();
			decodeParameters[PdfNames.Predictor] = new PdfCosNumber(15.0);
			PdfCosNumber colors = new PdfCosNumber(3.0);
			decodeParameters[PdfNames.Colors] = colors;
			BigEndianReader reader = new BigEndianReader(input);
			int count = buffer.Length;
			int bytesRead = 0;
			int interlaceMethod = 0;
			while (true)
			{
				int chunkLength = reader.ReadInt32();
				int chunkType = reader.ReadInt32();
				if (chunkType == 0)
				{
					throw new PngDecodeException("Invalid PNG image, missing IEND chunk.");
				}
				// This chunk type ends the loop without reading its CRC.
				if (chunkType == 1229278788)
				{
					break;
				}
				// Any other chunk type is skipped by seeking past its data and its 4-byte CRC, so
				// the input must support seeking.
				if (chunkType != 1229472850 && chunkType != 1347179589 && chunkType != 1951551059 && chunkType != 1229209940)
				{
					input.Seek(chunkLength + 4, SeekOrigin.Current);
					continue;
				}
				switch (chunkType)
				{
				case 1229472850:
					width = reader.ReadInt32();
					decodeParameters[PdfNames.Columns] = new PdfCosNumber(width);
					height = reader.ReadInt32();
					bitsPerComponent = reader.ReadByte();
					decodeParameters[PdfNames.BitsPerComponent] = new PdfCosNumber(bitsPerComponent);
					colorType = reader.ReadByte();
					// Sets the components per pixel: 1 for types 0 and 3, 2 for type 4, 3 for type
					// 2, 4 for type 6. Any other type keeps the starting value of 3.
					switch (colorType)
					{
					case 0:
					case 3:
						colors.Value = 1.0;
						break;
					case 2:
						colors.Value = 3.0;
						break;
					case 4:
						colors.Value = 2.0;
						break;
					case 6:
						colors.Value = 4.0;
						break;
					}
					// Two header bytes are read and ignored before the interlace byte.
					reader.ReadByte();
					reader.ReadByte();
					interlaceMethod = reader.ReadByte();
					break;
				case 1347179589:
				{
					PdfBlockStream chunkData = new PdfBlockStream();
					ReadChunkData(input, buffer, chunkLength, chunkData);
					palette = chunkData;
					break;
				}
				case 1229209940:
				{
					PdfBlockStream chunkData = new PdfBlockStream();
					// Unlike ReadChunkData, a short read here throws. Each data chunk is appended
					// to imageData, so image data split across chunks is inflated as one stream.
					while (chunkLength > 0)
					{
						count = Math.Min(chunkLength, buffer.Length);
						bytesRead = input.Read(buffer, 0, count);
						if (bytesRead != count)
						{
							throw new PngDecodeException("Invalid PNG image, missing chunk data.");
						}
						chunkData.Write(buffer, 0, count);
						chunkLength -= count;
					}
					chunkData.WriteTo(imageData);
					break;
				}
				case 1951551059:
					transparency = new PdfBlockStream();
					ReadChunkData(input, buffer, chunkLength, transparency);
					break;
				}
				// Skips the CRC of each handled chunk without checking it.
				input.Seek(4L, SeekOrigin.Current);
			}
			imageData.Position = 0L;
			Stream decodedData = StreamFilters.FlateDecode(imageData);
			// imageData is emptied so it can receive the decoded rows.
			imageData.SetLength(0L, false);
			if (interlaceMethod == 0)
			{
				StreamFilters.ApplyPredictor(decodedData, decodeParameters, imageData);
				return;
			}
			// Example: 8 bits with 3 colors gives (24 + 7) / 8 = 3 bytes per pixel; 1 bit with 1
			// color rounds up to 1 byte.
			int bytesPerPixel = (bitsPerComponent * (int)colors.Value + 7) / 8;
			StreamFilters.Deinterlace(decodedData, width, height, bytesPerPixel, imageData);
		}

		internal PdfCosStream CreateImage()
		{
			PdfCosStream image = new PdfCosStream();
			image[PdfNames.Subtype] = PdfNames.Image;
			image[PdfNames.Width] = new PdfCosNumber(width);
			image[PdfNames.Height] = new PdfCosNumber(height);
			image[PdfNames.BitsPerComponent] = new PdfCosNumber(bitsPerComponent);
			imageData.Position = 0L;
			PdfBlockStream alphaData = null;
			switch (colorType)
			{
			case 0:
				image[PdfNames.ColorSpace] = PdfNames.DeviceGray;
				break;
			case 2:
				image[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
				break;
			case 3:
			{
				PdfCosStream lookupTable = new PdfCosStream();
				lookupTable.InternalStream = StreamFilters.FlateEncode(palette);
				lookupTable[PdfNames.Filter] = PdfNames.FlateDecode;
				PdfCosArray colorSpace = new PdfCosArray();
				colorSpace.Add(PdfNames.Indexed);
				colorSpace.Add(PdfNames.DeviceRGB);
				// The highest palette index; a 768-byte palette of 3-byte entries gives 255.
				colorSpace.Add(new PdfCosNumber((double)(palette.Length / 3 - 1)));
				colorSpace.Add(lookupTable);
				image[PdfNames.ColorSpace] = colorSpace;
				if (transparency != null)
				{
					alphaData = new PdfBlockStream();
					byte[] alphaValues = transparency.ToArray();
					// One byte is read per pixel as its palette index. An index past the end of
					// the alpha table, or the end of the stream, gives full opacity 255.
					for (int j = 0; j < width * height; j++)
					{
						int index = imageData.ReadByte();
						if (index >= 0 && index < alphaValues.Length)
						{
							alphaData.WriteByte(alphaValues[index]);
						}
						else
						{
							alphaData.WriteByte(byte.MaxValue);
						}
					}
					// Both streams are rewound so that the mask and the color indexes are
					// compressed from their start.
					alphaData.Position = 0L;
					imageData.Position = 0L;
				}
				break;
			}
			case 4:
				alphaData = new PdfBlockStream();
				imageData = SplitAlpha(imageData, alphaData);
				image[PdfNames.ColorSpace] = PdfNames.DeviceGray;
				break;
			case 6:
				alphaData = new PdfBlockStream();
				imageData = SplitAlpha(imageData, alphaData);
				image[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
				break;
			}
			image[PdfNames.Filter] = PdfNames.FlateDecode;
			image.InternalStream = StreamFilters.FlateEncode(imageData);
			// A soft mask is attached only when alpha bytes exist. It is an 8-bit gray image with
			// the same width and height as the picture.
			if (alphaData != null && alphaData.Length > 0)
			{
				PdfCosStream softMask = new PdfCosStream();
				softMask[PdfNames.Width] = new PdfCosNumber(width);
				softMask[PdfNames.Height] = new PdfCosNumber(height);
				softMask[PdfNames.BitsPerComponent] = new PdfCosNumber(8.0);
				softMask[PdfNames.Filter] = PdfNames.FlateDecode;
				softMask[PdfNames.Subtype] = PdfNames.Image;
				softMask[PdfNames.ColorSpace] = PdfNames.DeviceGray;
				softMask.InternalStream = StreamFilters.FlateEncode(alphaData);
				image[PdfNames.SMask] = softMask;
			}
			return image;
		}

		/// <summary>
		/// Copies up to chunkLength bytes into target, and stops early without error when the input
		/// returns no more bytes.
		/// </summary>
		private static void ReadChunkData(Stream input, byte[] buffer, int chunkLength, Stream target)
		{
			while (chunkLength > 0)
			{
				int bytesRead = input.Read(buffer, 0, Math.Min(chunkLength, buffer.Length));
				if (bytesRead <= 0)
				{
					break;
				}
				target.Write(buffer, 0, bytesRead);
				chunkLength -= bytesRead;
			}
		}

		private PdfBlockStream SplitAlpha(Stream input, Stream alphaOutput)
		{
			PdfBlockStream colorData = new PdfBlockStream();
			bool hasTransparency = false;
			// Color type 4 has one gray component, and any other type is treated as three. Each
			// pixel carries one extra alpha sample. Example: 8-bit RGBA at width 4 gives 16-byte
			// source rows and 12-byte color rows.
			int components = (colorType != 4) ? 3 : 1;
			int sourceRowLength = (components + 1) * width * bitsPerComponent / 8;
			int colorRowLength = components * width * bitsPerComponent / 8;
			byte[] sourceRow = new byte[sourceRowLength];
			byte[] colorRow = new byte[colorRowLength];
			byte alpha = byte.MaxValue;
			while (input.Read(sourceRow, 0, sourceRow.Length) > 0)
			{
				for (int i = 0; i < width; i++)
				{
					// Copies each pixel's color samples and drops the alpha sample that follows
					// them.
					Array.Copy(sourceRow, (i * (components + 1) * bitsPerComponent / 8), colorRow, (i * components * bitsPerComponent / 8), components * bitsPerComponent / 8);
				}
				if (alphaOutput != null)
				{
					for (int j = 0; j < width; j++)
					{
						// At 16 bits only the high byte of alpha is kept, so the mask is always 8
						// bits per pixel.
						if (bitsPerComponent == 8)
						{
							alpha = sourceRow[j * (components + 1) + components];
						}
						if (bitsPerComponent == 16)
						{
							byte highByte = sourceRow[j * (components + 1) * 16 / 8 + components * 16 / 8];
							byte lowByte = sourceRow[j * (components + 1) * 16 / 8 + components * 16 / 8 + 1];
							alpha = highByte;
						}
						alphaOutput.WriteByte(alpha);
						if (alpha != byte.MaxValue)
						{
							hasTransparency = true;
						}
					}
				}
				colorData.Write(colorRow, 0, colorRow.Length);
			}
			// When every alpha byte was 255, the alpha output is cut to zero length, so
			// CreateImage attaches no mask.
			if (!hasTransparency)
			{
				alphaOutput.SetLength(0L);
			}
			// Rewound so that the caller's FlateEncode reads the color rows from the start.
			colorData.Position = 0L;
			return colorData;
		}
	}

}
