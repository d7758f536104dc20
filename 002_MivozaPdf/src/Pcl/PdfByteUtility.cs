/*
 * Provides byte and name helpers for PDF token handling: a skip-table search for a byte pattern, a
 * ranged byte comparison, whitespace and delimiter tests, and escaping of PDF names to and from
 * the #XX form. It also fills a buffer by block copies and makes random bytes.
 */
namespace Mivoza.Pdf.Pcl
{
	using System;
	using System.Text;

	internal class PdfByteUtility
	{
		#region constructors

		private PdfByteUtility()
		{
		}

		#endregion

		internal static int IndexOf(byte[] data, int offset, byte[] pattern)
				/* strstr */
		{
			int locator /* first index */, j;
			// Bytes absent from the pattern keep shift 0. For pattern "abc" (a=2, b=1, c=0) in
			// "xxabc", at 0 'c' fails against 'a', so the step is 2-3+1+2=2; at 2 everything
			// matches and 2 is returned. An empty pattern matches at offset at once.
			byte[] shift = new byte[256];

			// Compute last occurrence heuristic - but only for possible bytes.
			for (locator = 0; locator < pattern.Length; locator++)
			{
				shift[pattern[locator]] = (byte)(pattern.Length - locator - 1);
			}

			// Search the haystack, while the needle can still be within it.
			for (locator = offset; locator <= data.Length - pattern.Length; )
			{
				// Scan the needle from the end.
				for (j = pattern.Length - 1; j >= 0 && pattern[j] == data[locator + j]; j--) ;

				// If the needle is fully contained within the haystack, return its start.
				if (j < 0)
				{
					return locator;
				}

				// Use the match heuristic to skip possible search positions.
				locator += Math.Max(shift[data[locator + j]] - pattern.Length + 1 + j, 1);
			}

			// No match found.
			return -1;
		}

		internal static bool AreEqual(byte[] data, int offset, byte[] other, int otherOffset, int count)
				/* memcmp */
		{
			bool b = true;

			// A count of 0 gives true; the caller must keep both ranges inside their arrays.
			for (int i = 0; i < count; i++)
			{
				if (data[offset + i] != other[otherOffset + i])
				{
					b = false;
					break;
				}
			}

			return b;
		}

		internal static bool IsWhitespace(int value)
		{
			switch (value)
			{
				case 0x00:  // '\0'
				case 0x09:  // '\t'
				case 0x0a:  // '\n'
				case 0x0c:  // '\f'
				case 0x0d:  // '\r'
				case 0x20:  // ' '
					return true;
			}

			return false;
		}

		internal static bool IsDelimiter(int value)
		{
			return value == 0x28 // '('
				|| value == 0x29 // ')'
				|| value == 0x3c // '<'
				|| value == 0x3e // '>'
				|| value == 0x5b // '['
				|| value == 0x5d // ']'
				|| value == 0x7b // '{'
				|| value == 0x7d // '}'
				|| value == 0x2f; // '/'
		}

		internal static string EscapeName(string name)
		{
			return EscapeName(name, false);
		}

		internal static string EscapeName(string name, bool hasLeadingSlash)
		{
			StringBuilder stringbuilder = new StringBuilder(hasLeadingSlash ? "/" : "");
			for (int index = hasLeadingSlash ? 1 : 0; index < name.Length; ++index)
			{
				// Delimiters, whitespace, codes above 127, '#' and '%' become #XX, so "A B" gives
				// "A#20B"; with hasLeadingSlash the first character is written as '/' without
				// being checked.
				if (PdfByteUtility.IsDelimiter((int)name[index]) || PdfByteUtility.IsWhitespace((int)name[index]) || ((int)name[index] > 127 || name[index] == '#') || name[index] == '%')
				{
					stringbuilder.AppendFormat((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture, "#{0:X2}", (object)(byte)name[index]);
				}
				else
				{
					stringbuilder.Append(name[index]);
				}
			}
			return ((object)stringbuilder).ToString();
		}

		internal static string UnescapeName(string name)
		{
			if (name == null)
			{
				return "";
			}
			StringBuilder stringbuilder = new StringBuilder();
			for (int index = 0; index < name.Length; ++index)
			{
				int num;
				// A '#' followed by two hex digits becomes that character, so "A#20B" gives "A B";
				// otherwise the '#' is copied as it is.
				if (name[index] == '#' && index + 2 < name.Length && int.TryParse(name.Substring(index + 1, 2), System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowHexSpecifier | System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out num))
				{
					stringbuilder.Append((char)num);
					index += 2;
				}
				else
				{
					stringbuilder.Append(name[index]);
				}
			}
			return ((object)stringbuilder).ToString();
		}

		internal static void Fill(byte[] buffer, byte value)
		{
			int num1 = 32;
			int dstOffset = 0;
			int num2 = Math.Min(num1, buffer.Length);
			// The first 32 bytes are set one by one, then the filled prefix is copied onward in
			// doubling blocks: for 100 bytes, 32 go to 32..63, then 36 go to 64..99.
			while (dstOffset < num2)
			{
				buffer[dstOffset++] = value;
			}
			int count;
			for (count = buffer.Length; dstOffset < count; )
			{
				System.Buffer.BlockCopy((System.Array)buffer, 0, (System.Array)buffer, dstOffset, Math.Min(num1, count - dstOffset));
				dstOffset += num1;
				num1 *= 2;
			}
		}

		internal static byte[] CreateRandomBytes(int length)
		{
			var bytes = new byte[length];
			// The seed sums the GC memory estimate, clock ticks and tick count, and the cast cuts
			// it to int; a length of 0 gives an empty array.
			var random = new Random((int)(GC.GetTotalMemory(false) + DateTime.Now.Ticks + (long)Environment.TickCount));
			random.NextBytes(bytes);
			return bytes;
		}
		
	}
}
