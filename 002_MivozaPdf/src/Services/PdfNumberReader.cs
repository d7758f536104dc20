using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Services
{
	/// <summary>
	/// Provides methods to read different number representations from stream.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfNumberReader
	{
		/// <summary>
		/// Reads unit8 (byte) from the specified stream.
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		public static int ReadByte(Stream stream)
		{
			return stream.ReadByte();
		}

		/// <summary>
		/// Reads F2Dot14 value from a given stream.
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <param name="buffer">Buffer the should be used to read the next portion of data .</param>
		public static double ReadF2Dot14(Stream stream, byte[] buffer)
		{
			// F2Dot14 keeps a signed 2-bit integer in the top bits and a 14-bit fraction below.
			ushort source = ReadUShort(stream, buffer);

			ushort num = (ushort)(source >> 14);

			// Sign-extends the 2-bit integer part: top bits 11 become -1, so 0xC000 reads as -1.0
			// and 0x7000 as 1.75.
			if ((num & 2) == 2)
			{
				num |= 65534;
			}

			short int16 = (short)num;

			// The low 14 bits are the fraction over 16384; 0x2000 adds 0.5.
			return int16 + (source & 16383) / 16384f;
		}

		/// <summary>
		/// Reads unit32 (byte) from the specified stream.
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <param name="buffer">Buffer the should be used to read the next portion of data .</param>
		public static uint ReadUInt(Stream stream, byte[] buffer)
		{
			return (uint)ReadInt(stream, buffer);
		}

		/// <summary>
		/// Reads Int 32bit value from the specified stream.
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <param name="buffer">Buffer the should be used to read the next portion of data .</param>
		public static int ReadInt(Stream stream, byte[] buffer)
		{
			// Values are big-endian. The return value of Read is not checked, so a short read
			// leaves older bytes of the buffer in the result; the buffer must hold at least 4
			// bytes.
			stream.Read(buffer, 0, 4);

			return buffer[0] << 24 | buffer[1] << 16 | buffer[2] << 8 | buffer[3];
		}

		/// <summary>
		/// Reads UInt24 (24 bit unsigned) value from the specified stream.
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <param name="buffer">Buffer the should be used to read the next portion of data .</param>
		public static uint ReadUInt24(Stream stream, byte[] buffer)
		{
			stream.Read(buffer, 0, 3);

			return (uint)buffer[0] << 16 | (uint)buffer[1] << 8 | (uint)buffer[2];
		}

		/// <summary>
		/// Reads Fixed value from a given stream (http://www.microsoft.com/typography/otspec/otff.htm).
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <param name="buffer">Buffer the should be used to read the next portion of data .</param>
		public static double ReadFixed(Stream stream, byte[] buffer)
		{
			// Fixed is 16.16, so 0x00018000 reads as 1.5. The value is read signed, so a
			// negative Fixed keeps its sign.
			return ReadInt(stream, buffer) / ((float)0x10000);
		}

		/// <summary>
		/// Reads UInt16 value from a given stream (http://www.microsoft.com/typography/otspec/otff.htm).
		/// </summary>
		/// <param name="stream">Stream to parse.</param>
		/// <param name="buffer">Buffer the should be used to read the next portion of data .</param>
		public static ushort ReadUShort(Stream stream, byte[] buffer)
		{
			stream.Read(buffer, 0, 2);

			return (ushort)((buffer[0] << 8) + (buffer[1]));
		}

		/// <summary>
		/// Reads Int16 value from a given stream (http://www.microsoft.com/typography/otspec/otff.htm).
		/// </summary>
		/// <param name="stream">Stream to parse.</param>
		/// <param name="buffer">Buffer the should be used to read the next portion of data .</param>
		public static short ReadShort(Stream stream, byte[] buffer)
		{
			// The cast reinterprets the bits, so 0xFFFF reads as -1.
			return (short)ReadUShort(stream, buffer);
		}
	}
}
