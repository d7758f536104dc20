/*
 * Turns a PDF image XObject stream into a PdfVisualImage. Decode reads width, height, bits per
 * component, mask flag and color space, then either decodes straight to ARGB (when the context
 * asks for rendering and CanDecodeForRendering accepts the image) or runs ApplyFilters to undo the
 * stream's filter chain. Raw output is then copied off the object's own blocks, padded, inverted
 * for stencil masks and remapped through the Decode array by ApplyIndexedDecode or
 * ApplyDecodeArray. The bytes can land in a buffer held by PdfImageDecoderContext, and a Mask or
 * SMask stream is decoded recursively.
 */
using System;
using System.IO;

using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Imaging
{
	/// <summary>
	/// Provides an API to decode an image.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfImageDecoder
	{
		/// <summary>
		/// Initializes a new instance of <see cref="Mivoza.Pdf.Imaging.PdfImageDecoder"/>.
		/// </summary>
		public PdfImageDecoder()
		{
		}

		/// <summary>
		/// Shortcut with no mask decoding and no context, so the ARGB path and the shared buffer
		/// are never used.
		/// </summary>
		internal static PdfVisualImage DecodeImage(PdfCosStream imageObject, bool forceJpegDecoding)
		{
			return Decode(imageObject, forceJpegDecoding, false, null);
		}

		/// <summary>
		/// Decodes an image.
		/// </summary>
		/// <param name="imageObject">The image object.</param>
		/// <param name="forceJpegDecoding">Indicates if jpeg images ought to be decoded.</param>
		/// <param name="decodeMask">Indicates if mask ought to be decoded.</param>
		/// <param name="context">The decoding context.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static PdfVisualImage Decode(PdfCosStream imageObject, bool forceJpegDecoding, bool decodeMask, PdfImageDecoderContext context)
		{
			int iImageWidth = imageObject.GetKeyValueAsInt(PdfNames.Width, 0);
			int iImageHeight = imageObject.GetKeyValueAsInt(PdfNames.Height, 0);

			// Defaults to 8 when the key is absent; image masks are forced to 1 just below.
			int iBitsPerComponent = imageObject.GetKeyValueAsInt(PdfNames.BitsPerComponent, 8);
			int iColorComponents = 1;

			bool bImageMask = imageObject.GetKeyValueAsBool(PdfNames.ImageMask, false);
			if (bImageMask)
				iBitsPerComponent = 1;

			if (iImageWidth < 0 || iImageHeight < 0 || iBitsPerComponent < 0)
				throw new PdfException("Invalid image dimensions.");

			PdfColorSpace oColorSpace = null;
			// The color space is ignored for image masks, so iColorComponents stays 1 for them.
			if ((imageObject[PdfNames.ColorSpace] != null) && !bImageMask)
			{
				oColorSpace = PdfColorSpace.CreateFromCosColorSpace(imageObject[PdfNames.ColorSpace]);
				iColorComponents = oColorSpace.ColorComponentCount;
			}

			// Built before filtering; for JPX data it is rebuilt below once the decoded length
			// shows the color layout.
			double[] dExceedEncodingMaximums = GetDecodeArray(imageObject, oColorSpace, iColorComponents, iBitsPerComponent);

			// Null unless Mask is an array of color-key ranges.
			int[] colorMaskComponents = GetColorKeyMask(imageObject, iColorComponents);

			PdfVisualImageFormat oImageFormat = PdfVisualImageFormat.Raw;
			Mivoza.Pdf.Core.PdfBlockStream imageStream = null;

			PdfArgbStream argbStream = null;

			// The ARGB path skips scanline sizing and filtering; imageStream stays null, so only
			// argbStream feeds the result.
			if ((context != null) && context.DecodeForRendering && CanDecodeForRendering(imageObject))
			{
				argbStream = DecodeToArgb(imageObject, iImageWidth, iImageHeight);
			}
			else
			{

				// Rounds each row up to whole bytes: width 10 with 3 components at 8 bits gives
				// (240+7)/8 = 30; width 10 at 1 bit gives (10+7)/8 = 2. The checked casts throw
				// OverflowException instead of wrapping for huge dimensions.
				int scanlineWidth = (int)checked(((long)iImageWidth * iColorComponents * iBitsPerComponent + 7) / 8);
				int imageDataLength = checked(iImageHeight * scanlineWidth);

				if (forceJpegDecoding)
				{
					// Uses the object's fully decoded stream and leaves the format as Raw, so the
					// raw post-processing below still runs.
					imageStream = imageObject.DecodedStream as Mivoza.Pdf.Core.PdfBlockStream;
				}
				else
				{
					imageStream = ApplyFilters(imageObject, ref oImageFormat);
				}

				// An empty decoded stream counts as no data; the visual image then gets no
				// ImageStream.
				if (imageStream != null && imageStream.Length == 0)
				{
					imageStream = null;
				}

				// When the color space is missing or indexed, the decoded JPX length picks one: 3
				// bytes per pixel gives RGB, 4 gives CMYK.
				if (imageObject.GetString("/Filter", "").IndexOf("/JPX") != -1)
				{
					if (imageStream != null && (oColorSpace == null || oColorSpace.Type == PdfColorSpaceType.Indexed))
					{
						if (imageStream.Length == iImageWidth * iImageHeight * 3)
						{
							oColorSpace = new PdfRgbColorSpace();
						}

						if (imageStream.Length == iImageWidth * iImageHeight * 4)
						{
							oColorSpace = new PdfCmykColorSpace();
						}

						dExceedEncodingMaximums = GetDecodeArray(imageObject, oColorSpace, iColorComponents, iBitsPerComponent);
					}
				}

				// Only Raw data is post-processed; JPEG and JPEG 2000 data pass through still
				// encoded.
				if ((oImageFormat == PdfVisualImageFormat.Raw) && (imageStream != null))
				{
					// When no filter made a new stream, imageStream shares blocks with the
					// object's InternalStream; copying exactly imageDataLength bytes keeps the
					// in-place edits below from changing the PDF object and sets the length to the
					// expected size.
					if (imageStream.Blocks == (imageObject.InternalStream as PdfBlockStream).Blocks)
					{
						PdfBlockStream trgStream = new PdfBlockStream();
						byte[] buffer = new byte[imageDataLength];
						imageStream.Read(buffer, 0, buffer.Length);
						trgStream.Write(buffer, 0, buffer.Length);

						imageStream = trgStream;
						imageStream.Position = 0;
					}

					// Short data is extended to the size the dimensions require, so every scanline
					// can be indexed.
					if (imageStream.Length < imageDataLength)
					{
						imageStream.SetLength(imageDataLength);
					}

					// Bitwise complement of every byte flips each 1-bit sample of the stencil
					// mask.
					if (bImageMask)
					{
						for (int cs = 0; cs < imageStream.Blocks.Count; cs++)
						{
							for (int i = 0; i < imageStream.Blocks[cs].Length; i++)
							{
								imageStream.Blocks[cs][i] = (byte)~imageStream.Blocks[cs][i];
							}
						}
					}

					// Indexed images remap indices against the largest index for the depth, e.g. 8
					// bits gives 255; other spaces remap per component.
					if (oColorSpace != null && oColorSpace.Type == PdfColorSpaceType.Indexed)
					{
						ApplyIndexedDecode(imageStream, dExceedEncodingMaximums, (1 << iBitsPerComponent) - 1);
					}
					else
					{
						ApplyDecodeArray(imageStream, dExceedEncodingMaximums, iColorComponents);
					}
				}
			}

			PdfVisualImage visualImage = new PdfVisualImage();
			visualImage.ImageXObject = imageObject;
			visualImage.ImageFormat = oImageFormat;
			if (imageStream != null)
			{
				// With UseBuffer the context's array is reused; otherwise ToArray allocates a
				// fresh one.
				bool useBuffer = ((context != null) && (context.UseBuffer));
				byte[] buffer = (useBuffer) ? context.Buffer : imageStream.ToArray();
				// A too-short context buffer is replaced by a new array that is stored back, so
				// the next call can reuse the larger one.
				if (buffer.Length < imageStream.Length)
				{
					buffer = imageStream.ToArray();
					context.Buffer = buffer;
				}
				else if (useBuffer)
				{
					// Copies into the existing array without allocating; the array may be longer
					// than the image data.
					imageStream.CopyToArray(buffer);
				}

				visualImage.ImageStream = new PdfMemoryStream(buffer);
			}
			visualImage.BitsPerComponent = iBitsPerComponent;
			visualImage.ColorSpace = oColorSpace;
			visualImage.Width = iImageWidth;
			visualImage.Height = iImageHeight;
			visualImage.IsImageMask = bImageMask;
			visualImage.ChromaKeyMask = colorMaskComponents;
			// ARGB output replaces any stream and the color space, since the decoded pixels are
			// RGB with alpha.
			if (argbStream != null)
			{
				visualImage.ImageStream = argbStream;
				visualImage.ColorSpace = new PdfRgbColorSpace();
			}

			// Mask wins over SMask; the mask is decoded with forceJpegDecoding, no context and
			// decodeMask false, so recursion stops at one level.
			if (decodeMask)
			{
				PdfCosStream maskStreamCos = imageObject[PdfNames.Mask] as PdfCosStream;

				if (maskStreamCos == null)
				{
					maskStreamCos = imageObject[PdfNames.SMask] as PdfCosStream;
				}

				if (maskStreamCos != null)
				{
					visualImage.Mask = Decode(maskStreamCos, true, false, null);
				}
			}

			return visualImage;
		}

		/// <summary>
		/// Runs the Filter entries in order, alternating two block streams so each filter reads the
		/// previous output. Filter and DecodeParms may each be a single entry or an array; a
		/// missing DecodeParms becomes one null per filter.
		/// </summary>
		private static PdfBlockStream ApplyFilters(PdfCosStream imageObject, ref PdfVisualImageFormat imageFormat)
		{
			PdfCosArray filtersArray = imageObject[PdfNames.Filter] as PdfCosArray;

			if (filtersArray == null)
			{
				filtersArray = new PdfCosArray();
				PdfCosName singleFilter = imageObject[PdfNames.Filter] as PdfCosName;
				if (singleFilter != null)
				{
					filtersArray.Add(singleFilter);
				}
			}

			PdfCosArray decodeParmsArray = imageObject[PdfNames.DecodeParms] as PdfCosArray;

			if (decodeParmsArray == null)
			{
				PdfCosDictionary singleDictionary = imageObject[PdfNames.DecodeParms] as PdfCosDictionary;

				if (singleDictionary != null)
				{
					decodeParmsArray = new PdfCosArray();
					decodeParmsArray.Add(singleDictionary);
				}
			}

			if (decodeParmsArray == null)
			{
				decodeParmsArray = new PdfCosArray();
				for (int i = 0; i < filtersArray.Length; i++)
				{
					decodeParmsArray.Add(PdfCosNull.Instance);
				}
			}

			PdfStream dataStream = imageObject.InternalStream;
			dataStream.Position = 0;

			PdfBlockStream inStream = dataStream as PdfBlockStream;
			PdfBlockStream outStream = new PdfBlockStream();

			PdfBlockStream tmpStream = null;
			bool switchStreams = true;

			// Before each filter after the first, input and output swap; the object's own stream
			// is never written, because a new stream replaces it at the first swap.
			for (int i = 0; i < filtersArray.Length; i++)
			{
				if (i > 0)
				{
					if (switchStreams)
					{
						if (inStream == dataStream)
						{
							inStream = new PdfBlockStream();
						}
						tmpStream = inStream;
						inStream = outStream;
						outStream = tmpStream;
						outStream.SetLength(0, false);
					}
				}

				switchStreams = true;

				switch (filtersArray[i].ToString())
				{
					case "/ASCIIHexDecode":
					case "/AHx":
						StreamFilters.AsciiHexDecode(inStream, outStream);
						break;

					case "/ASCII85Decode":
					case "/A85":
						StreamFilters.Ascii85Decode(inStream, outStream);
						break;

					case "/RunLengthDecode":
					case "/RL":
						StreamFilters.RunLengthDecode(inStream, outStream);
						break;

					case "/FlateDecode":
					case "/Fl":
						// With a DecodeParms dictionary the streams swap again inside this step,
						// so the predictor reads the inflated data.
						StreamFilters.FlateDecodeTo((Stream)inStream, outStream);

						PdfCosDictionary cosDict = decodeParmsArray[i] as PdfCosDictionary;

						if (cosDict == null)
						{
							break;
						}

						tmpStream = inStream;
						inStream = outStream;
						outStream = tmpStream;
						outStream.SetLength(0, false);

						StreamFilters.ApplyPredictor(inStream, cosDict, outStream);
						break;

					case "/CCITTFaxDecode":
					case "/CCF":
						CcittFaxDecoder cCITT = new CcittFaxDecoder(decodeParmsArray[i] as PdfCosDictionary);
						cCITT.Decode(inStream, outStream);
						break;

					case "/JBIG2Decode":
					case "/JBIG2":
						Jbig2Filter jbig2 = new Jbig2Filter(decodeParmsArray[i] as PdfCosDictionary);
						jbig2.Decode(inStream, outStream);
						break;

					// DCT and JPX data stay encoded: output aliases input and the format tells the
					// caller how to read it.
					case "/DCTDecode":
					case "/DCT":
						outStream = inStream;
						imageFormat = PdfVisualImageFormat.Jpeg;
						break;

					case "/JPXDecode":
					case "/JPX":
						outStream = inStream;
						imageFormat = PdfVisualImageFormat.Jpeg2000;
						break;

					case "/LZWDecode":
					case "/LZW":
						LzwDecoder lzw = new LzwDecoder(decodeParmsArray[i] as PdfCosDictionary);
						lzw.LoadState();
						lzw.Decode((Stream)inStream, (Stream)outStream);
						break;

					// An unrecognised name is skipped: the next filter reads the same input and
					// writes the same output without a swap.
					default:
						switchStreams = false;
						break;
				}
			}

			// With no filters the original stream is returned; a single filter or any swap returns
			// the last output.
			if ((inStream != dataStream) || (filtersArray.Length == 1))
				dataStream = outStream;

			dataStream.Position = 0;
			// The as-cast gives null when the stream is not a PdfBlockStream.
			return dataStream as PdfBlockStream;
		}

		/// <summary>
		/// Returns 64 zero-filled slots holding min/max pairs. A Decode entry supplies up to two
		/// values per component; otherwise each pair is [0,1], or [0, 2^bits-1] for indexed spaces,
		/// e.g. 4 bits gives [0,15].
		/// </summary>
		private static double[] GetDecodeArray(PdfCosStream imageObject, PdfColorSpace colorSpace, int colorComponentsCount, int bitsPerComponent)
		{
			double[] doubleDecodeArray = new double[64];

			PdfCosArray decodeArray = imageObject[PdfNames.Decode] as PdfCosArray;
			if (decodeArray != null)
			{
				double[] tempRefs = decodeArray.ToDoubleArray();
				int loopcount = Math.Min(colorComponentsCount * 2, tempRefs.Length);
				for (int i = 0; i < loopcount; i++)
				{
					doubleDecodeArray[i] = tempRefs[i];
				}

			}
			else
			{
				double color_comp = (colorSpace != null && colorSpace.Type == PdfColorSpaceType.Indexed) ? (1 << bitsPerComponent) - 1 : 1.0;
				for (int i = 0; i < colorComponentsCount * 2; i++)
				{
					doubleDecodeArray[i] = ((i & 0x01) == 0x01) ? color_comp : 0;
				}
			}

			return doubleDecodeArray;
		}

		/// <summary>
		/// Reads Mask as color-key ranges, a min and max per component; returns an array of twice
		/// the component count, zero-padded when short, or null when Mask is absent or a stream.
		/// </summary>
		private static int[] GetColorKeyMask(PdfCosStream imageObject, int colorComponentsCount)
		{
			int[] maskArray = null;

			PdfCosArray maskRangeArray = imageObject[PdfNames.Mask] as PdfCosArray;

			if (maskRangeArray != null)
			{
				int[] tempRefs = maskRangeArray.ToIntArray();
				int loopcount = Math.Min(tempRefs.Length, colorComponentsCount * 2);
				maskArray = new int[colorComponentsCount * 2];
				for (int i = 0; i < loopcount; i++)
				{
					maskArray[i] = tempRefs[i];
				}
			}

			return maskArray;
		}

		/// <summary>
		/// Fixed-point remap scaled by 256, treating each byte as one index and skipped for the
		/// default pair [0,maxValue]. For [15,0] with maxValue 15: YMin 3840, YRange -256; index 3
		/// gives (3840 - 768) &gt;&gt; 8 = 12.
		/// </summary>
		private static void ApplyIndexedDecode(PdfBlockStream stream, double[] decodeArray, int maxValue)
		{
			int YMin = 0;
			int YRange = 0;

			int YMin2 = (int)decodeArray[0] * 256;
			int YMax2 = (int)decodeArray[1] * 256;

			YMin = YMin2;
			YRange = (YMax2 - YMin2) / maxValue;

			if ((YMin2 != 0) || (YMax2 != maxValue * 256))
			{
				for (int cs = 0; cs < stream.Blocks.Count; cs++)
				{
					for (int i = 0; i < stream.Blocks[cs].Length; i++)
					{
						stream.Blocks[cs][i] = (byte)((YMin + (((stream.Blocks[cs][i] << 8) * YRange) >> 8)) >> 8);
					}
				}
			}
		}

		/// <summary>
		/// Maps each component from 0..255 onto its Decode pair scaled by 255, e.g. [1,0] gives min
		/// 255 and difference -255; it is skipped when every pair is [0,1]. The tables hold at most
		/// 32 components.
		/// </summary>
		private static void ApplyDecodeArray(PdfBlockStream stream, double[] decodeArray, int colorComponents)
		{
			int[] valuesMin = new int[32];
			int[] valuesDif = new int[32];

			bool useMinMax = false;

			for (int i = 0; i < colorComponents; i++)
			{
				int valueMin = (int)(decodeArray[i * 2] * 255.0);
				int valueMax = (int)(decodeArray[i * 2 + 1] * 255.0);

				valuesMin[i] = valueMin;
				valuesDif[i] = valueMax - valueMin;

				useMinMax |= (valueMin != 0) || (valueMax != 255);
			}

			if (useMinMax)
			{
				int value = 0;
				long oldPos = stream.Position;

				while (stream.Peek() != -1)
				{
					for (int i = 0; i < colorComponents; i++)
					{
						value = stream.Peek();
						value = valuesMin[i] + PdfMathUtility.MultiplyBytes(value, valuesDif[i]);
						// Results above 255 are clamped before being written back.
						if (value > 255)
							value = 255;

						stream.WriteByte((byte)value);
					}
				}

				stream.Position = oldPos;
			}
		}

		/// <summary>
		/// Allocates one ARGB slot per pixel, with overflow checked, and rewinds the raw stream
		/// before decoding it.
		/// </summary>
		private static PdfArgbStream DecodeToArgb(PdfCosStream imageObject, int imageWidth, int imageHeight)
		{
			PdfArgbStream argbStream = new PdfArgbStream(checked(imageWidth * imageHeight));
			imageObject.InternalStream.Position = 0;
			ArgbImageDecoder inputStream = new ArgbImageDecoder(imageObject);
			inputStream.InvertedCmyk = false;
			inputStream.Decode(imageObject.InternalStream, argbStream, true);
			return argbStream;
		}

		/// <summary>
		/// Accepts only 8-bit DeviceRGB or DeviceCMYK images with exactly one filter named
		/// "/DCTDecode" and no Decode array; the "/DCT" abbreviation is not matched.
		/// </summary>
		private static bool CanDecodeForRendering(PdfCosStream imageObject)
		{
			int bitsPerComponent = imageObject.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);

			string colorSpace = imageObject.GetKeyValueAsString(PdfNames.ColorSpace, "");

			PdfCosArray filterArray = imageObject[PdfNames.Filter] as PdfCosArray;

			PdfCosArray decodeArray = imageObject[PdfNames.Decode] as PdfCosArray;

			bool hasFilters = false;

			if (filterArray == null)
			{
				PdfCosName n = imageObject[PdfNames.Filter] as PdfCosName;
				if (n != null)
				{
					filterArray = new PdfCosArray();
					filterArray.Add(n);
				}
			}

			if ((filterArray != null) && (filterArray.Length == 1))
			{
				PdfCosName filter = filterArray[0] as PdfCosName;
				hasFilters = (filter.Value == "/DCTDecode");
			}

			bool hasDefaultDecodeArray = (decodeArray == null);

			if (bitsPerComponent == 8)
			{
				if (colorSpace == "/DeviceRGB" || colorSpace == "/DeviceCMYK")
				{
					if (hasFilters)
					{
						return hasDefaultDecodeArray;
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Represents an image decode context.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfImageDecoderContext
	{
		/// <summary>
		/// Initializes a new instance of <see cref="PdfImageDecoderContext"/>.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PdfImageDecoderContext()
		{
			// Starts with an empty buffer, so the first Decode with UseBuffer replaces it with one
			// sized to the image.
			buffer = new byte[0];
			decodeForRendering = false;
			nativeJpegSupportAvailable = false;
		}

		/// <summary>
		/// Gets, sets the decoding buffer.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public byte[] Buffer
		{
			get
			{
				return buffer;
			}

			set
			{
				buffer = value;
			}
		}

		/// <summary>
		/// Gets, sets whether to use the internal buffer when decoding. 
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool UseBuffer
		{
			get
			{
				return useBuffer;
			}

			set
			{
				useBuffer = value;
			}
		}

		/// <summary>
		/// Gets, sets whether the image is to be decoded for rendering.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool DecodeForRendering
		{
			get
			{
				return decodeForRendering;
			}

			set
			{
				decodeForRendering = value;
			}
		}

		/// <summary>
		/// Gets, sets whether the DCT decode of the platform is available.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool IsNativeJpegSupportAvailable
		{
			get
			{
				return nativeJpegSupportAvailable;
			}

			set
			{
				nativeJpegSupportAvailable = value;
			}
		}

		private byte[] buffer;
		private bool useBuffer;
		private bool decodeForRendering;
		private bool nativeJpegSupportAvailable;
	}
}
