/*
 * Reads 16- and 32-bit integers stored low byte first from the base class's stream, using one
 * reused 8-byte scratch array.
 */
using System.IO;

namespace Mivoza.Pdf.Pcl
{
	internal class LittleEndianReader : BinaryStreamReader
	{
		private byte[] handle;

		internal LittleEndianReader(Stream stream)
			: base(stream)
		{
			handle = new byte[8];
		}

		internal override short ReadInt16()
		{
			stream.Read(handle, 0, 2);
			// Example: bytes 34 12 give 0x1234; for the signed result the cast wraps, so FF FF
			// gives -1.
			return (short)(handle[0] + handle[1] * 256);
		}

		internal override ushort ReadUInt16()
		{
			stream.Read(handle, 0, 2);
			return (ushort)(handle[0] + handle[1] * 256);
		}

		internal override int ReadInt32()
		{
			stream.Read(handle, 0, 4);
			return (int)(handle[0] + handle[1] * 256 + handle[2] * 256 * 256 + handle[3] * 256 * 256 * 256);
		}

		internal override uint ReadUInt32()
		{
			stream.Read(handle, 0, 4);
			return (uint)(handle[0] + handle[1] * 256u + handle[2] * 256u * 256u + handle[3] * 256u * 256u * 256u);
		}
	}
}
