/*
 * Writes raw pixel bytes from a PDF stream out as a PNG file. The file is a fixed signature, a
 * header chunk, an optional palette chunk, one compressed image-data chunk, then an empty end
 * chunk. CreateHeader picks the color type and the per-pixel component count from the palette, the
 * color space setting and the input length. WriteImageData then uses that count to size each row.
 * Every chunk is framed the same way: a big-endian length, four type bytes, the data, and a
 * big-endian CRC over the type and the data.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using System.ComponentModel;

namespace Mivoza.Pdf.Imaging.Png
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PngEncoder : ImageEncoder
	{
		/// <summary>
		/// When set, the header declares color type 3 and these bytes are written unchanged as a
		/// chunk before the image data.
		/// </summary>
		private byte[] palette;

		private PdfColorSpaceType colorSpaceType;

		/// <summary>
		/// Written at the start of every encoded file; PngImageReader compares the same eight
		/// values before it reads any chunks.
		/// </summary>
		private static byte[] pngSignature = new byte[8]
		{
			137,
			80,
			78,
			71,
			13,
			10,
			26,
			10
		};

		internal byte[] Palette
		{
			get
			{
				return palette;
			}
			set
			{
				palette = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfColorSpaceType ColorSpaceType
		{
			get
			{
				return colorSpaceType;
			}
			set
			{
				colorSpaceType = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PngEncoder(int width, int height, PdfStream input)
			: base(width, height, input)
		{
			// Every sample is declared as 8 bits, both in the header and in the row size that
			// WriteImageData computes.
			base.bitsPerComponent = 8;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Encode(Stream outputStream)
		{
			outputStream.Write(pngSignature, 0, pngSignature.Length);
			int componentCount = 1;
			// The header must be built before the image data because building it yields the
			// component count that WriteImageData uses to size each row.
			byte[] data = CreateHeader(out componentCount);
			this.WriteChunk(outputStream, "IHDR", data);
			if (palette != null)
			{
				this.WriteChunk(outputStream, "PLTE", palette);
			}
			this.WriteImageData(outputStream, componentCount);
			this.WriteChunk(outputStream, "IEND", null);
		}

		private void WriteChunk(Stream output, string chunkType, byte[] data)
		{
			// A null data array writes a zero length, and the CRC then covers only the type bytes,
			// as for the end chunk.
			int num = (data != null) ? data.Length : 0;
			output.WriteByte((byte)((num >> 24) & 0xFFu));
			output.WriteByte((byte)((num >> 16) & 0xFFu));
			output.WriteByte((byte)((num >> 8) & 0xFFu));
			output.WriteByte((byte)(num & 0xFFu));
			byte[] typeBytes = PdfWinAnsiEncoding.Instance.Encode(chunkType);
			output.Write(typeBytes, 0, typeBytes.Length);
			if (data != null)
			{
				output.Write(data, 0, data.Length);
			}
			// The CRC leaves out the four length bytes and starts from the type bytes.
			Crc32 checksum = new Crc32();
			checksum.Update(typeBytes, 0, typeBytes.Length);
			if (data != null)
			{
				checksum.Update(data, 0, data.Length);
			}
			int crc = checksum.Value;
			output.WriteByte((byte)((crc >> 24) & 0xFFu));
			output.WriteByte((byte)((crc >> 16) & 0xFFu));
			output.WriteByte((byte)((crc >> 8) & 0xFFu));
			output.WriteByte((byte)(crc & 0xFFu));
		}

		private void WriteImageData(Stream output, int componentCount)
		{
			byte[] buffer = new byte[65536];
			PdfBlockStream imageData = new PdfBlockStream();
			// Example: width 10 with 3 components at 8 bits gives (240 + 7) / 8 = 30 bytes per
			// row. A 0 byte precedes each row, so the data before compression is 31 bytes per row.
			int rowLength = (base.width * componentCount * base.bitsPerComponent + 7) / 8;
			byte[] row = new byte[rowLength];
			for (int i = 0; i < base.height; i++)
			{
				imageData.WriteByte(0);
				base.input.Read(row, 0, row.Length);
				imageData.Write(row, 0, row.Length);
			}
			// The whole image is compressed before its chunk length is written, so the length is
			// taken from the compressed stream.
			imageData = StreamFilters.FlateEncode(imageData);
			long length = imageData.Length;
			output.WriteByte((byte)((length >> 24) & 0xFF));
			output.WriteByte((byte)((length >> 16) & 0xFF));
			output.WriteByte((byte)((length >> 8) & 0xFF));
			output.WriteByte((byte)(length & 0xFF));
			byte[] typeBytes = new byte[4]
			{
				73,
				68,
				65,
				84
			};
			output.Write(typeBytes, 0, typeBytes.Length);
			imageData.WriteTo(output);
			Crc32 checksum = new Crc32();
			checksum.Update(typeBytes, 0, typeBytes.Length);
			// The compressed stream is rewound and read again in 64 KB blocks, so that the CRC
			// covers the type bytes followed by the same bytes just written.
			imageData.Position = 0L;
			int bytesRead = imageData.Read(buffer, 0, buffer.Length);
			while (bytesRead > 0)
			{
				checksum.Update(buffer, 0, bytesRead);
				bytesRead = imageData.Read(buffer, 0, buffer.Length);
			}
			int crc = checksum.Value;
			output.WriteByte((byte)((crc >> 24) & 0xFFu));
			output.WriteByte((byte)((crc >> 16) & 0xFFu));
			output.WriteByte((byte)((crc >> 8) & 0xFFu));
			output.WriteByte((byte)(crc & 0xFFu));
		}

		private byte[] CreateHeader(out int componentCount)
		{
			componentCount = 1;
			byte colorType = 0;
			// The tests run in order, so a palette overrides everything and a gray setting
			// overrides the length checks. Example: a 2 x 2 input with no palette and a non-gray
			// space gives type 6 with 4 components for 16 bytes, type 2 with 3 components for 12
			// bytes, and type 0 for 4 bytes.
			if (palette != null)
			{
				colorType = 3;
				componentCount = 1;
			}
			else if (colorSpaceType == PdfColorSpaceType.Gray || input.Length == base.width * base.height || base.bitsPerComponent == 1)
			{
				colorType = 0;
				componentCount = 1;
			}
			else if (input.Length == base.width * base.height * 4)
			{
				colorType = 6;
				componentCount = 4;
			}
			else
			{
				colorType = 2;
				componentCount = 3;
			}
			// Width and height are stored big-endian, followed by the bit depth and the color
			// type; the last three bytes are zero.
			return new byte[13]
			{
				(byte)((base.width >> 24) & 0xFF),
				(byte)((base.width >> 16) & 0xFF),
				(byte)((base.width >> 8) & 0xFF),
				(byte)(base.width & 0xFF),
				(byte)((base.height >> 24) & 0xFF),
				(byte)((base.height >> 16) & 0xFF),
				(byte)((base.height >> 8) & 0xFF),
				(byte)(base.height & 0xFF),
				(byte)base.bitsPerComponent,
				colorType,
				0,
				0,
				0
			};
		}
	}
}
