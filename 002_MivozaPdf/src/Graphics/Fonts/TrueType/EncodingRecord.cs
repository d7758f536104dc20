/*
 * Holds one cmap encoding record: platform, encoding, offset, language and format, plus a
 * char-to-int map that starts empty for each record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core.Encodings;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class EncodingRecord
	{
		public ushort PlatformID;
		public ushort EncodingID;
		public int Offset;
		public ushort Language;
		public ushort Format;
		public PdfFontEncoding Encoding;
		public Dictionary<char, int> EncodingMap = new Dictionary<char, int>();
	}
}
