using System;
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// QR code encoder (ISO/IEC 18004, model 2, versions 1-40). Text is encoded in numeric,
	/// alphanumeric or byte mode, whichever holds it in the fewest bits; byte data in byte mode. The
	/// smallest version that fits is chosen, Reed-Solomon check codewords are added and interleaved,
	/// and of the eight masks the one with the lowest penalty is applied.
	/// </summary>
	internal sealed class BarcodeWriteUtility
	{
		private const string AlphanumericCharset = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ $%*+-./:";

		// Check codewords per block, by error correction level (L, M, Q, H) and version (index 0 unused).
		private static readonly int[][] EccCodewordsPerBlock = new int[][]
		{
			new int[] { -1, 7, 10, 15, 20, 26, 18, 20, 24, 30, 18, 20, 24, 26, 30, 22, 24, 28, 30, 28, 28, 28, 28, 30, 30, 26, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
			new int[] { -1, 10, 16, 26, 18, 24, 16, 18, 22, 22, 26, 30, 22, 22, 24, 24, 28, 28, 26, 26, 26, 26, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28 },
			new int[] { -1, 13, 22, 18, 26, 18, 24, 18, 22, 20, 24, 28, 26, 24, 20, 30, 24, 28, 28, 26, 30, 28, 30, 30, 30, 30, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
			new int[] { -1, 17, 28, 22, 16, 22, 28, 26, 26, 24, 28, 24, 28, 22, 24, 24, 30, 28, 28, 26, 28, 30, 24, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
		};

		// Error correction blocks, by error correction level (L, M, Q, H) and version (index 0 unused).
		private static readonly int[][] ErrorCorrectionBlocks = new int[][]
		{
			new int[] { -1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 4, 4, 4, 4, 4, 6, 6, 6, 6, 7, 8, 8, 9, 9, 10, 12, 12, 12, 13, 14, 15, 16, 17, 18, 19, 19, 20, 21, 22, 24, 25 },
			new int[] { -1, 1, 1, 1, 2, 2, 4, 4, 4, 5, 5, 5, 8, 9, 9, 10, 10, 11, 13, 14, 16, 17, 17, 18, 20, 21, 23, 25, 26, 28, 29, 31, 33, 35, 37, 38, 40, 43, 45, 47, 49 },
			new int[] { -1, 1, 1, 2, 2, 4, 4, 6, 6, 8, 8, 8, 10, 12, 16, 12, 17, 16, 18, 21, 20, 23, 23, 25, 27, 29, 34, 34, 35, 38, 40, 43, 45, 48, 51, 53, 56, 59, 62, 65, 68 },
			new int[] { -1, 1, 1, 2, 4, 4, 4, 5, 6, 8, 8, 11, 11, 16, 16, 18, 16, 19, 21, 25, 25, 25, 34, 30, 32, 35, 37, 40, 42, 45, 48, 51, 54, 57, 60, 63, 66, 70, 74, 77, 81 },
		};

		// The two format bits of each level, in the order L, M, Q, H.
		private static readonly int[] FormatBits = new int[] { 1, 0, 3, 2 };

		private static readonly byte[] Exp = new byte[512];
		private static readonly byte[] Log = new byte[256];

		static BarcodeWriteUtility()
		{
			// GF(256) with the QR field polynomial x^8 + x^4 + x^3 + x^2 + 1.
			int value = 1;
			for (int i = 0; i < 255; i++)
			{
				Exp[i] = (byte)value;
				Log[value] = (byte)i;
				value <<= 1;
				if (value > 255)
				{
					value ^= 0x11D;
				}
			}
			for (int i = 255; i < 512; i++)
			{
				Exp[i] = Exp[i - 255];
			}
		}

		internal BarcodeWriteUtility()
		{
		}

		/// <summary>
		/// Encodes bytes in byte mode.
		/// </summary>
		internal Qr Parse(byte[] data, PdfQrBarcodeErrorCorrectionLevel level)
		{
			return Encode(new Segment(4, data.Length, data, 0), level);
		}

		/// <summary>
		/// Encodes text. Digits only go in numeric mode, the 45 alphanumeric characters in
		/// alphanumeric mode, anything else in byte mode as the character set's bytes; a character set
		/// other than ISO 8859-1, the default of byte mode, is announced by an ECI header.
		/// </summary>
		internal Qr Parse(string text, PdfQrBarcodeErrorCorrectionLevel level, PdfQrBarcodeCharacterSet characterSet)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			bool numeric = true;
			bool alphanumeric = true;
			for (int i = 0; i < text.Length; i++)
			{
				numeric &= text[i] >= '0' && text[i] <= '9';
				alphanumeric &= AlphanumericCharset.IndexOf(text[i]) >= 0;
			}

			if (text.Length > 0 && numeric)
			{
				return Encode(new Segment(1, text.Length, Encoding.ASCII.GetBytes(text), 0), level);
			}
			if (text.Length > 0 && alphanumeric)
			{
				return Encode(new Segment(2, text.Length, Encoding.ASCII.GetBytes(text), 0), level);
			}

			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			byte[] bytes;
			int eci;
			switch (characterSet)
			{
				case PdfQrBarcodeCharacterSet.Cp437:
					bytes = Encoding.GetEncoding(437).GetBytes(text);
					eci = 2;
					break;
				case PdfQrBarcodeCharacterSet.ShiftJIS:
					bytes = Encoding.GetEncoding(932).GetBytes(text);
					eci = 20;
					break;
				case PdfQrBarcodeCharacterSet.UTF8:
					bytes = Encoding.UTF8.GetBytes(text);
					eci = 26;
					break;
				default:
					bytes = Encoding.Latin1.GetBytes(text);
					eci = 0;
					break;
			}

			return Encode(new Segment(4, bytes.Length, bytes, eci), level);
		}

		/// <summary>
		/// A run of data in one mode: 1 numeric, 2 alphanumeric, 4 byte; eci is 0 for none.
		/// </summary>
		private sealed class Segment
		{
			internal int Mode;
			internal int CharacterCount;
			internal byte[] Data;
			internal int Eci;

			internal Segment(int mode, int characterCount, byte[] data, int eci)
			{
				Mode = mode;
				CharacterCount = characterCount;
				Data = data;
				Eci = eci;
			}
		}

		private static int CharacterCountBits(int mode, int version)
		{
			int range = version <= 9 ? 0 : version <= 26 ? 1 : 2;
			switch (mode)
			{
				case 1: return new int[] { 10, 12, 14 }[range];
				case 2: return new int[] { 9, 11, 13 }[range];
				default: return new int[] { 8, 16, 16 }[range];
			}
		}

		private static int RawDataModules(int version)
		{
			// All modules less the function patterns and the format and version areas.
			int result = (16 * version + 128) * version + 64;
			if (version >= 2)
			{
				int alignmentCount = version / 7 + 2;
				result -= (25 * alignmentCount - 10) * alignmentCount - 55;
				if (version >= 7)
				{
					result -= 36;
				}
			}
			return result;
		}

		private static int DataCodewords(int version, int levelIndex)
		{
			return RawDataModules(version) / 8 - EccCodewordsPerBlock[levelIndex][version] * ErrorCorrectionBlocks[levelIndex][version];
		}

		private static void AppendSegment(BitQueue bits, Segment segment, int version)
		{
			if (segment.Eci > 0)
			{
				bits.AddBits(7, 4);
				bits.AddBits(segment.Eci, 8);
			}

			bits.AddBits(segment.Mode, 4);
			bits.AddBits(segment.CharacterCount, CharacterCountBits(segment.Mode, version));
			byte[] data = segment.Data;
			if (segment.Mode == 1)
			{
				// Groups of three digits in 10 bits; a last group of two in 7, of one in 4.
				for (int i = 0; i < data.Length; i += 3)
				{
					int count = Math.Min(3, data.Length - i);
					int value = 0;
					for (int k = 0; k < count; k++)
					{
						value = value * 10 + (data[i + k] - '0');
					}
					bits.AddBits(value, count * 3 + 1);
				}
			}
			else if (segment.Mode == 2)
			{
				// Pairs of characters as 45 × first + second in 11 bits; a last single one in 6.
				for (int i = 0; i < data.Length; i += 2)
				{
					if (i + 1 < data.Length)
					{
						bits.AddBits(AlphanumericCharset.IndexOf((char)data[i]) * 45 + AlphanumericCharset.IndexOf((char)data[i + 1]), 11);
					}
					else
					{
						bits.AddBits(AlphanumericCharset.IndexOf((char)data[i]), 6);
					}
				}
			}
			else
			{
				for (int i = 0; i < data.Length; i++)
				{
					bits.AddBits(data[i], 8);
				}
			}
		}

		private static Qr Encode(Segment segment, PdfQrBarcodeErrorCorrectionLevel level)
		{
			int levelIndex = (int)level;
			int version;
			BitQueue bits = null;
			for (version = 1; ; version++)
			{
				if (version > 40)
				{
					throw new PdfBarcodeException("The data is too long to be encoded as a QR barcode.");
				}

				bits = new BitQueue();
				AppendSegment(bits, segment, version);
				if (segment.CharacterCount < (1 << CharacterCountBits(segment.Mode, version)) && bits.GetSize() <= DataCodewords(version, levelIndex) * 8)
				{
					break;
				}
			}

			// Terminator of up to four zero bits, zero bits to the byte boundary, then the
			// alternating pad codewords EC and 11.
			int capacityBits = DataCodewords(version, levelIndex) * 8;
			bits.AddBits(0, Math.Min(4, capacityBits - bits.GetSize()));
			bits.AddBits(0, (8 - bits.GetSize() % 8) % 8);
			for (int pad = 0xEC; bits.GetSize() < capacityBits; pad ^= 0xEC ^ 0x11)
			{
				bits.AddBits(pad, 8);
			}

			byte[] data = new byte[capacityBits / 8];
			Array.Copy(bits.GetArray(), data, data.Length);
			byte[] codewords = AddErrorCorrection(data, version, levelIndex);

			int size = version * 4 + 17;
			var matrix = new ByteMatrix(size, size);
			matrix.Clear((sbyte)-1);
			DrawFunctionPatterns(matrix, version);
			// Reserve the format areas so that data skips them; they are written with the mask.
			DrawFormatBits(matrix, 0, 0);
			bool[][] isFunction = new bool[size][];
			for (int y = 0; y < size; y++)
			{
				isFunction[y] = new bool[size];
				for (int x = 0; x < size; x++)
				{
					isFunction[y][x] = matrix.Get(x, y) != -1;
				}
			}
			DrawCodewords(matrix, isFunction, codewords);

			int bestMask = 0;
			int bestPenalty = int.MaxValue;
			for (int mask = 0; mask < 8; mask++)
			{
				ApplyMask(matrix, isFunction, mask);
				DrawFormatBits(matrix, FormatBits[levelIndex], mask);
				int penalty = Penalty(matrix);
				if (penalty < bestPenalty)
				{
					bestMask = mask;
					bestPenalty = penalty;
				}
				// Masking twice with the same pattern undoes it.
				ApplyMask(matrix, isFunction, mask);
			}
			ApplyMask(matrix, isFunction, bestMask);
			DrawFormatBits(matrix, FormatBits[levelIndex], bestMask);

			return new Qr(matrix);
		}

		/// <summary>
		/// Splits the data codewords into blocks, adds each block's check codewords and interleaves
		/// them: the data codewords column by column across the blocks, then the check codewords.
		/// The blocks that are one codeword longer come last.
		/// </summary>
		private static byte[] AddErrorCorrection(byte[] data, int version, int levelIndex)
		{
			int blockCount = ErrorCorrectionBlocks[levelIndex][version];
			int eccLength = EccCodewordsPerBlock[levelIndex][version];
			int rawCodewords = RawDataModules(version) / 8;
			int shortBlockCount = blockCount - rawCodewords % blockCount;
			int shortBlockLength = rawCodewords / blockCount;
			byte[] generator = Generator(eccLength);

			byte[][] blocks = new byte[blockCount][];
			for (int i = 0, k = 0; i < blockCount; i++)
			{
				int dataLength = shortBlockLength - eccLength + (i < shortBlockCount ? 0 : 1);
				byte[] block = new byte[shortBlockLength + 1];
				Array.Copy(data, k, block, 0, dataLength);
				k += dataLength;
				byte[] ecc = Remainder(data, k - dataLength, dataLength, generator);
				// Short blocks keep an unused slot before the check codewords, so all blocks line up.
				Array.Copy(ecc, 0, block, block.Length - eccLength, eccLength);
				blocks[i] = block;
			}

			byte[] result = new byte[rawCodewords];
			int index = 0;
			for (int i = 0; i < blocks[0].Length; i++)
			{
				for (int j = 0; j < blockCount; j++)
				{
					if (i != shortBlockLength - eccLength || j >= shortBlockCount)
					{
						result[index++] = blocks[j][i];
					}
				}
			}
			return result;
		}

		private static byte Multiply(int x, int y)
		{
			return x == 0 || y == 0 ? (byte)0 : Exp[Log[x] + Log[y]];
		}

		/// <summary>
		/// The generator polynomial (x - a^0)(x - a^1)...(x - a^(degree-1)), highest coefficient
		/// (always 1) left out.
		/// </summary>
		private static byte[] Generator(int degree)
		{
			byte[] result = new byte[degree];
			result[degree - 1] = 1;
			int root = 1;
			for (int i = 0; i < degree; i++)
			{
				for (int j = 0; j < degree; j++)
				{
					result[j] = Multiply(result[j], root);
					if (j + 1 < degree)
					{
						result[j] ^= result[j + 1];
					}
				}
				root = Multiply(root, 2);
			}
			return result;
		}

		private static byte[] Remainder(byte[] data, int offset, int length, byte[] generator)
		{
			byte[] result = new byte[generator.Length];
			for (int i = 0; i < length; i++)
			{
				int factor = data[offset + i] ^ result[0];
				Array.Copy(result, 1, result, 0, result.Length - 1);
				result[result.Length - 1] = 0;
				for (int j = 0; j < result.Length; j++)
				{
					result[j] ^= Multiply(generator[j], factor);
				}
			}
			return result;
		}

		private static void SetModule(ByteMatrix matrix, int x, int y, bool dark)
		{
			matrix.Set(x, y, dark ? 0 : 1);
		}

		private static void DrawFunctionPatterns(ByteMatrix matrix, int version)
		{
			int size = matrix.GetWidth();
			for (int i = 0; i < size; i++)
			{
				SetModule(matrix, 6, i, i % 2 == 0);
				SetModule(matrix, i, 6, i % 2 == 0);
			}

			DrawFinderPattern(matrix, 3, 3);
			DrawFinderPattern(matrix, size - 4, 3);
			DrawFinderPattern(matrix, 3, size - 4);

			int[] positions = AlignmentPositions(version);
			for (int i = 0; i < positions.Length; i++)
			{
				for (int j = 0; j < positions.Length; j++)
				{
					// The three corners already hold finder patterns.
					if ((i == 0 && j == 0) || (i == 0 && j == positions.Length - 1) || (i == positions.Length - 1 && j == 0))
					{
						continue;
					}
					for (int dy = -2; dy <= 2; dy++)
					{
						for (int dx = -2; dx <= 2; dx++)
						{
							SetModule(matrix, positions[i] + dx, positions[j] + dy, Math.Max(Math.Abs(dx), Math.Abs(dy)) != 1);
						}
					}
				}
			}

			if (version >= 7)
			{
				// The version number and its 12 BCH bits, in two 6 x 3 blocks.
				int remainder = version;
				for (int i = 0; i < 12; i++)
				{
					remainder = (remainder << 1) ^ ((remainder >> 11) * 0x1F25);
				}
				int versionBits = version << 12 | remainder;
				for (int i = 0; i < 18; i++)
				{
					bool dark = ((versionBits >> i) & 1) != 0;
					int a = size - 11 + i % 3;
					int b = i / 3;
					SetModule(matrix, a, b, dark);
					SetModule(matrix, b, a, dark);
				}
			}
		}

		private static void DrawFinderPattern(ByteMatrix matrix, int centerX, int centerY)
		{
			int size = matrix.GetWidth();
			for (int dy = -4; dy <= 4; dy++)
			{
				for (int dx = -4; dx <= 4; dx++)
				{
					int x = centerX + dx;
					int y = centerY + dy;
					if (x >= 0 && x < size && y >= 0 && y < size)
					{
						int distance = Math.Max(Math.Abs(dx), Math.Abs(dy));
						SetModule(matrix, x, y, distance != 2 && distance != 4);
					}
				}
			}
		}

		private static int[] AlignmentPositions(int version)
		{
			if (version == 1)
			{
				return new int[0];
			}

			int count = version / 7 + 2;
			int step = version == 32 ? 26 : (version * 4 + count * 2 + 1) / (count * 2 - 2) * 2;
			int[] result = new int[count];
			result[0] = 6;
			for (int i = count - 1, position = version * 4 + 10; i >= 1; i--, position -= step)
			{
				result[i] = position;
			}
			return result;
		}

		/// <summary>
		/// Writes the 15 format bits (level and mask with their BCH bits, XOR 5412h) in both copies,
		/// and the dark module beside the lower left finder.
		/// </summary>
		private static void DrawFormatBits(ByteMatrix matrix, int levelBits, int mask)
		{
			int size = matrix.GetWidth();
			int data = levelBits << 3 | mask;
			int remainder = data;
			for (int i = 0; i < 10; i++)
			{
				remainder = (remainder << 1) ^ ((remainder >> 9) * 0x537);
			}
			int bits = (data << 10 | remainder) ^ 0x5412;

			for (int i = 0; i <= 5; i++)
			{
				SetModule(matrix, 8, i, ((bits >> i) & 1) != 0);
			}
			SetModule(matrix, 8, 7, ((bits >> 6) & 1) != 0);
			SetModule(matrix, 8, 8, ((bits >> 7) & 1) != 0);
			SetModule(matrix, 7, 8, ((bits >> 8) & 1) != 0);
			for (int i = 9; i < 15; i++)
			{
				SetModule(matrix, 14 - i, 8, ((bits >> i) & 1) != 0);
			}

			for (int i = 0; i < 8; i++)
			{
				SetModule(matrix, size - 1 - i, 8, ((bits >> i) & 1) != 0);
			}
			for (int i = 8; i < 15; i++)
			{
				SetModule(matrix, 8, size - 15 + i, ((bits >> i) & 1) != 0);
			}
			SetModule(matrix, 8, size - 8, true);
		}

		/// <summary>
		/// Places the codeword bits in two-module columns from the right, going up and down in turn
		/// and skipping the vertical timing column; modules left over stay light.
		/// </summary>
		private static void DrawCodewords(ByteMatrix matrix, bool[][] isFunction, byte[] codewords)
		{
			int size = matrix.GetWidth();
			int bitIndex = 0;
			for (int right = size - 1; right >= 1; right -= 2)
			{
				if (right == 6)
				{
					right = 5;
				}
				for (int vertical = 0; vertical < size; vertical++)
				{
					for (int j = 0; j < 2; j++)
					{
						int x = right - j;
						bool upward = ((right + 1) & 2) == 0;
						int y = upward ? size - 1 - vertical : vertical;
						if (!isFunction[y][x])
						{
							bool dark = false;
							if (bitIndex < codewords.Length * 8)
							{
								dark = ((codewords[bitIndex >> 3] >> (7 - (bitIndex & 7))) & 1) != 0;
								bitIndex++;
							}
							SetModule(matrix, x, y, dark);
						}
					}
				}
			}
		}

		private static void ApplyMask(ByteMatrix matrix, bool[][] isFunction, int mask)
		{
			int size = matrix.GetWidth();
			for (int y = 0; y < size; y++)
			{
				for (int x = 0; x < size; x++)
				{
					bool invert;
					switch (mask)
					{
						case 0: invert = (x + y) % 2 == 0; break;
						case 1: invert = y % 2 == 0; break;
						case 2: invert = x % 3 == 0; break;
						case 3: invert = (x + y) % 3 == 0; break;
						case 4: invert = (x / 3 + y / 2) % 2 == 0; break;
						case 5: invert = x * y % 2 + x * y % 3 == 0; break;
						case 6: invert = (x * y % 2 + x * y % 3) % 2 == 0; break;
						default: invert = ((x + y) % 2 + x * y % 3) % 2 == 0; break;
					}
					if (invert && !isFunction[y][x])
					{
						matrix.Set(x, y, 1 - matrix.Get(x, y));
					}
				}
			}
		}

		private static bool IsDark(ByteMatrix matrix, int x, int y)
		{
			return matrix.Get(x, y) == 0;
		}

		/// <summary>
		/// The mask penalty: runs of five or more same-coloured modules in a row or column (3 plus
		/// the excess), 2 x 2 blocks of one colour (3 each), finder-like 1011101 runs beside four
		/// light modules (40 each), and 10 for each 5% that the dark share strays from half.
		/// </summary>
		private static int Penalty(ByteMatrix matrix)
		{
			int size = matrix.GetWidth();
			int penalty = 0;
			int darkCount = 0;

			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = 0; i < size; i++)
				{
					int run = 0;
					bool previous = false;
					for (int j = 0; j < size; j++)
					{
						bool dark = pass == 0 ? IsDark(matrix, j, i) : IsDark(matrix, i, j);
						if (j > 0 && dark == previous)
						{
							run++;
						}
						else
						{
							if (run >= 5)
							{
								penalty += 3 + run - 5;
							}
							run = 1;
							previous = dark;
						}

						if (j + 6 < size && IsFinderLike(matrix, pass, i, j) &&
							(IsLightRange(matrix, pass, i, j - 4, j) || IsLightRange(matrix, pass, i, j + 7, j + 11)))
						{
							penalty += 40;
						}
					}
					if (run >= 5)
					{
						penalty += 3 + run - 5;
					}
				}
			}

			for (int y = 0; y < size; y++)
			{
				for (int x = 0; x < size; x++)
				{
					bool dark = IsDark(matrix, x, y);
					if (dark)
					{
						darkCount++;
					}
					if (x + 1 < size && y + 1 < size && dark == IsDark(matrix, x + 1, y) &&
						dark == IsDark(matrix, x, y + 1) && dark == IsDark(matrix, x + 1, y + 1))
					{
						penalty += 3;
					}
				}
			}

			int total = size * size;
			penalty += Math.Abs(darkCount * 2 - total) * 10 / total * 10;
			return penalty;
		}

		private static bool IsFinderLike(ByteMatrix matrix, int pass, int line, int start)
		{
			bool[] pattern = new bool[] { true, false, true, true, true, false, true };
			for (int k = 0; k < 7; k++)
			{
				bool dark = pass == 0 ? IsDark(matrix, start + k, line) : IsDark(matrix, line, start + k);
				if (dark != pattern[k])
				{
					return false;
				}
			}
			return true;
		}

		private static bool IsLightRange(ByteMatrix matrix, int pass, int line, int from, int to)
		{
			int size = matrix.GetWidth();
			from = Math.Max(from, 0);
			to = Math.Min(to, size);
			for (int k = from; k < to; k++)
			{
				if (pass == 0 ? IsDark(matrix, k, line) : IsDark(matrix, line, k))
				{
					return false;
				}
			}
			return true;
		}
	}
}
