/*
 * Holds PNG chunk type codes, each packing its four ASCII letters big-endian into an int, with the
 * first letter in the top byte.
 */
namespace Mivoza.Pdf.Pcl
{
	internal class PngConstants
	{
		internal const int PNG_CHUNK_IHDR = (((int)'I') << 24) | (((int)'H') << 16) | (((int)'D') << 8) | ((int)'R');
		internal const int PNG_CHUNK_PLTE = (((int)'P') << 24) | (((int)'L') << 16) | (((int)'T') << 8) | ((int)'E');
		internal const int PNG_CHUNK_IDAT = (((int)'I') << 24) | (((int)'D') << 16) | (((int)'A') << 8) | ((int)'T');
		internal const int PNG_CHUNK_IEND = (((int)'I') << 24) | (((int)'E') << 16) | (((int)'N') << 8) | ((int)'D');
		internal const int PNG_CHUNK_tRNS = (((int)'t') << 24) | (((int)'R') << 16) | (((int)'N') << 8) | ((int)'S');
	}
}
