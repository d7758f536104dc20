using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// A TrueType font program. A derived class reads the table directory (ReadFontFile) and finds
	/// tables by tag (FindTable); this class reads the tables into the TrueType table objects,
	/// maps characters to glyphs, measures glyphs, builds the PDF font dictionaries and writes the
	/// font program to embed, reduced to the glyphs used when subsetting.
	/// </summary>
	internal abstract class TrueTypeFontProgram
	{
		/// <summary>
		/// The font file.
		/// </summary>
		protected Stream fontStream;

		/// <summary>
		/// Reads the font file while it is parsed; null afterwards.
		/// </summary>
		protected BinaryReader reader;

		protected OffsetTable offsetTable;

		/// <summary>
		/// The table directory, by tag.
		/// </summary>
		protected Dictionary<string, DirectoryEntry> tableDirectory;

		private HeadTable head;
		private HheaTable hhea;
		private HmtxTable hmtx;
		private MaxpTable maxp;
		private OS2Table os2;
		private PostTable post;
		private CmapTable cmap;
		private EncodingRecord characterMap;
		private string fontName = "";
		private bool subset = true;
		private bool unicodeFont;
		private SortedSet<int> usedGlyphs = new SortedSet<int>();
		private SortedDictionary<int, string> glyphText = new SortedDictionary<int, string>();

		/// <summary>
		/// The table directory, by tag.
		/// </summary>
		protected Dictionary<string, DirectoryEntry> TableDirectory
		{
			get { return tableDirectory; }
		}

		/// <summary>
		/// Reads the font header and table directory, then calls ReadTables.
		/// </summary>
		protected abstract void ReadFontFile();

		/// <summary>
		/// Returns the directory entry of a table, or null when the font has none.
		/// </summary>
		protected abstract DirectoryEntry FindTable(string tableName);

		/// <summary>
		/// The PostScript name of the font.
		/// </summary>
		internal string FontName
		{
			get { return fontName; }
		}

		/// <summary>
		/// Whether only the glyphs used are embedded; the font name then carries a subset tag.
		/// </summary>
		internal bool Subset
		{
			get { return subset; }
			set { subset = value; }
		}

		/// <summary>
		/// The CIDSet stream of a subset composite font: one bit per glyph used, first glyph in the
		/// high bit; null for simple fonts and whole fonts.
		/// </summary>
		internal Stream CidSetStream
		{
			get
			{
				if (!subset || !unicodeFont || usedGlyphs.Count == 0)
				{
					return null;
				}
				int last = usedGlyphs.Max;
				byte[] bits = new byte[last / 8 + 1];
				bits[0] |= 0x80;
				foreach (int glyph in usedGlyphs)
				{
					bits[glyph / 8] |= (byte)(0x80 >> (glyph % 8));
				}
				return new MemoryStream(bits);
			}
		}

		/// <summary>
		/// Parses the font.
		/// </summary>
		internal void Load()
		{
			ReadFontFile();
		}

		/// <summary>
		/// Reads a big-endian 32-bit value.
		/// </summary>
		protected uint ReadUInt32(BinaryReader reader)
		{
			byte[] bytes = reader.ReadBytes(4);
			return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
		}

		/// <summary>
		/// Reads a big-endian 16-bit value.
		/// </summary>
		protected ushort ReadUInt16(BinaryReader reader)
		{
			byte[] bytes = reader.ReadBytes(2);
			return (ushort)(bytes[0] << 8 | bytes[1]);
		}

		/// <summary>
		/// Reads the data of every table in the directory and parses the tables that measuring,
		/// mapping and describing the font need.
		/// </summary>
		protected void ReadTables()
		{
			if (reader == null || tableDirectory == null)
			{
				return;
			}

			foreach (DirectoryEntry entry in tableDirectory.Values)
			{
				reader.BaseStream.Seek(entry.Offset, SeekOrigin.Begin);
				entry.TableData = reader.ReadBytes((int)entry.Length);
			}

			ReadHead(Table("head"));
			ReadHhea(Table("hhea"));
			ReadMaxp(Table("maxp"));
			ReadHmtx(Table("hmtx"));
			ReadOs2(Table("OS/2"));
			ReadPost(Table("post"));
			ReadCmap(Table("cmap"));
			ReadName(Table("name"));
		}

		private byte[] Table(string tag)
		{
			DirectoryEntry entry = FindTable(tag);
			return entry != null ? entry.TableData : null;
		}

		private static int U16(byte[] data, int offset)
		{
			return offset + 1 < data.Length ? data[offset] << 8 | data[offset + 1] : 0;
		}

		private static short S16(byte[] data, int offset)
		{
			return (short)U16(data, offset);
		}

		private static uint U32(byte[] data, int offset)
		{
			return (uint)(U16(data, offset) << 16 | U16(data, offset + 2));
		}

		private static double Fixed(byte[] data, int offset)
		{
			return (int)U32(data, offset) / 65536.0;
		}

		private void ReadHead(byte[] data)
		{
			head = new HeadTable();
			head.UnitsPerEm = 1000;
			head.Bounds = new double[4];
			if (data == null)
			{
				return;
			}
			head.Version = Fixed(data, 0);
			head.FontRevision = Fixed(data, 4);
			head.Flags = (ushort)U16(data, 16);
			head.UnitsPerEm = (ushort)Math.Max(1, U16(data, 18));
			head.Bounds = new double[] { S16(data, 36), S16(data, 38), S16(data, 40), S16(data, 42) };
			head.MacStyle = (ushort)U16(data, 44);
			head.FontDirection = S16(data, 48);
			head.IndexToLocFormat = S16(data, 50);
			head.GlyphDataFormat = S16(data, 52);
		}

		private void ReadHhea(byte[] data)
		{
			hhea = new HheaTable();
			if (data == null)
			{
				return;
			}
			hhea.Version = U32(data, 0);
			hhea.Ascender = S16(data, 4);
			hhea.Descender = S16(data, 6);
			hhea.LineGap = S16(data, 8);
			hhea.AdvanceWidthMax = U16(data, 10);
			hhea.MinLeftSideBearing = S16(data, 12);
			hhea.MinRightSideBearing = S16(data, 14);
			hhea.XMaxExtent = S16(data, 16);
			hhea.NumberOfHMetrics = U16(data, 34);
		}

		private void ReadMaxp(byte[] data)
		{
			maxp = new MaxpTable();
			if (data == null)
			{
				return;
			}
			maxp.Version = Fixed(data, 0);
			maxp.NumGlyphs = (uint)U16(data, 4);
		}

		private void ReadHmtx(byte[] data)
		{
			hmtx = new HmtxTable();
			int metrics = hhea.NumberOfHMetrics;
			int glyphs = Math.Max((int)maxp.NumGlyphs, metrics);
			hmtx.AdvanceWidth = new ushort[glyphs];
			hmtx.LeftSideBearing = new short[glyphs];
			if (data == null || metrics == 0)
			{
				return;
			}
			for (int i = 0; i < glyphs; i++)
			{
				// Glyphs past the last metric keep its advance and have only a side bearing.
				if (i < metrics)
				{
					hmtx.AdvanceWidth[i] = (ushort)U16(data, i * 4);
					hmtx.LeftSideBearing[i] = S16(data, i * 4 + 2);
				}
				else
				{
					hmtx.AdvanceWidth[i] = hmtx.AdvanceWidth[metrics - 1];
					hmtx.LeftSideBearing[i] = S16(data, metrics * 4 + (i - metrics) * 2);
				}
			}
			hmtx.Widths = hmtx.AdvanceWidth;
		}

		private void ReadOs2(byte[] data)
		{
			if (data == null)
			{
				return;
			}
			os2 = new OS2Table();
			int version = U16(data, 0);
			os2.AvgCharWidth = S16(data, 2);
			os2.WeightClass = U16(data, 4);
			os2.WidthClass = U16(data, 6);
			os2.Type = S16(data, 8);
			os2.StrikeoutSize = S16(data, 26);
			os2.StrikeoutPosition = S16(data, 28);
			os2.FamilyClass = S16(data, 30);
			os2.Panose = new byte[10];
			Array.Copy(data, 32, os2.Panose, 0, Math.Min(10, Math.Max(0, data.Length - 32)));
			os2.Selection = U16(data, 62);
			os2.FirstCharIndex = U16(data, 64);
			os2.LastCharIndex = U16(data, 66);
			os2.TypoAscender = S16(data, 68);
			os2.TypoDescender = S16(data, 70);
			os2.TypoLineGap = S16(data, 72);
			os2.WinAscent = U16(data, 74);
			os2.WinDescent = U16(data, 76);
			if (version >= 2)
			{
				os2.XHeight = S16(data, 86);
				os2.CapHeight = S16(data, 88);
			}
		}

		private void ReadPost(byte[] data)
		{
			post = new PostTable();
			if (data == null)
			{
				return;
			}
			post.Version = Fixed(data, 0);
			post.ItalicAngle = Fixed(data, 4);
			post.UnderlinePosition = S16(data, 8);
			post.UnderlineThickness = S16(data, 10);
			post.IsFixedPitch = U32(data, 12);
		}

		/// <summary>
		/// Keeps the best character map: Windows Unicode (3,1 or 3,10), then Unicode (0,x), then
		/// Windows symbol (3,0), then Mac Roman (1,0).
		/// </summary>
		private void ReadCmap(byte[] data)
		{
			cmap = new CmapTable();
			cmap.EncodingRecords = new EncodingRecord[0];
			if (data == null)
			{
				return;
			}
			cmap.Version = U16(data, 0);
			cmap.NumTables = (ushort)U16(data, 2);
			cmap.EncodingRecords = new EncodingRecord[cmap.NumTables];
			int bestRank = int.MaxValue;
			for (int i = 0; i < cmap.NumTables; i++)
			{
				EncodingRecord record = new EncodingRecord();
				record.PlatformID = (ushort)U16(data, 4 + i * 8);
				record.EncodingID = (ushort)U16(data, 6 + i * 8);
				record.Offset = (int)U32(data, 8 + i * 8);
				record.Format = (ushort)U16(data, record.Offset);
				cmap.EncodingRecords[i] = record;

				int rank;
				if (record.PlatformID == 3 && (record.EncodingID == 1 || record.EncodingID == 10))
				{
					rank = 0;
					record.Encoding = PdfFontEncoding.Unicode;
				}
				else if (record.PlatformID == 0)
				{
					rank = 1;
					record.Encoding = PdfFontEncoding.Unicode;
				}
				else if (record.PlatformID == 3 && record.EncodingID == 0)
				{
					rank = 2;
					record.Encoding = PdfFontEncoding.MicrosoftSymbol;
				}
				else if (record.PlatformID == 1 && record.EncodingID == 0)
				{
					rank = 3;
					record.Encoding = PdfFontEncoding.MacRoman;
				}
				else
				{
					continue;
				}

				if (rank < bestRank && ReadCharacterMap(data, record))
				{
					bestRank = rank;
					characterMap = record;
				}
			}
		}

		/// <summary>
		/// Fills a record's character-to-glyph map from subtable format 0, 4, 6 or 12.
		/// </summary>
		private static bool ReadCharacterMap(byte[] data, EncodingRecord record)
		{
			int offset = record.Offset;
			Dictionary<char, int> map = record.EncodingMap;
			bool macRoman = record.Encoding == PdfFontEncoding.MacRoman;
			char[] macChars = null;
			if (macRoman)
			{
				Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
				byte[] codes = new byte[256];
				for (int i = 0; i < 256; i++)
				{
					codes[i] = (byte)i;
				}
				macChars = Encoding.GetEncoding(10000).GetChars(codes);
			}

			switch (record.Format)
			{
				case 0:
					for (int code = 0; code < 256; code++)
					{
						int glyph = offset + 6 + code < data.Length ? data[offset + 6 + code] : 0;
						if (glyph != 0)
						{
							map[macRoman ? macChars[code] : (char)code] = glyph;
						}
					}
					return true;
				case 4:
					int segments = U16(data, offset + 6) / 2;
					int endCodes = offset + 14;
					int startCodes = endCodes + segments * 2 + 2;
					int deltas = startCodes + segments * 2;
					int rangeOffsets = deltas + segments * 2;
					for (int s = 0; s < segments; s++)
					{
						int end = U16(data, endCodes + s * 2);
						int start = U16(data, startCodes + s * 2);
						int delta = S16(data, deltas + s * 2);
						int rangeOffset = U16(data, rangeOffsets + s * 2);
						for (int code = start; code <= end && code != 0xFFFF; code++)
						{
							int glyph;
							if (rangeOffset == 0)
							{
								glyph = (code + delta) & 0xFFFF;
							}
							else
							{
								// The offset counts from its own place in the idRangeOffset array.
								int position = rangeOffsets + s * 2 + rangeOffset + (code - start) * 2;
								glyph = U16(data, position);
								if (glyph != 0)
								{
									glyph = (glyph + delta) & 0xFFFF;
								}
							}
							if (glyph != 0)
							{
								map[(char)code] = glyph;
							}
						}
					}
					return true;
				case 6:
					int first = U16(data, offset + 6);
					int count = U16(data, offset + 8);
					for (int i = 0; i < count; i++)
					{
						int glyph = U16(data, offset + 10 + i * 2);
						int code = first + i;
						if (glyph != 0 && code < 0x10000)
						{
							map[macRoman && code < 256 ? macChars[code] : (char)code] = glyph;
						}
					}
					return true;
				case 12:
					uint groups = U32(data, offset + 12);
					for (uint g = 0; g < groups; g++)
					{
						int group = offset + 16 + (int)g * 12;
						uint start = U32(data, group);
						uint end = U32(data, group + 4);
						uint glyph = U32(data, group + 8);
						// Only the basic multilingual plane can be looked up by a single char.
						for (uint code = start; code <= end && code < 0xFFFF; code++)
						{
							map[(char)code] = (int)(glyph + code - start);
						}
					}
					return true;
				default:
					return false;
			}
		}

		private void ReadName(byte[] data)
		{
			if (data == null)
			{
				return;
			}
			int count = U16(data, 2);
			int strings = U16(data, 4);
			string postScript = null;
			string full = null;
			for (int i = 0; i < count; i++)
			{
				int record = 6 + i * 12;
				int platform = U16(data, record);
				int nameId = U16(data, record + 6);
				int length = U16(data, record + 8);
				int offset = strings + U16(data, record + 10);
				if (offset + length > data.Length || (nameId != 6 && nameId != 4))
				{
					continue;
				}
				string value = platform == 3 || platform == 0
					? Encoding.BigEndianUnicode.GetString(data, offset, length)
					: Encoding.Latin1.GetString(data, offset, length);
				if (nameId == 6 && postScript == null)
				{
					postScript = value;
				}
				else if (nameId == 4 && full == null)
				{
					full = value;
				}
			}
			fontName = (postScript ?? full ?? "").Replace(" ", "");
		}

		/// <summary>
		/// Returns the glyph of a character, or -1 when the font has none. A symbol font is also
		/// searched in the F000h private range.
		/// </summary>
		internal int GetGlyph(char ch)
		{
			int glyph;
			if (characterMap == null)
			{
				return -1;
			}
			if (characterMap.EncodingMap.TryGetValue(ch, out glyph))
			{
				return glyph;
			}
			if (characterMap.Encoding == PdfFontEncoding.MicrosoftSymbol && ch < 0x100 &&
				characterMap.EncodingMap.TryGetValue((char)(0xF000 + ch), out glyph))
			{
				return glyph;
			}
			return -1;
		}

		/// <summary>
		/// The advance of a glyph in 1/1000 em; glyphs that do not exist have the advance of glyph 0.
		/// </summary>
		internal double GetGlyphAdvance(int glyph)
		{
			if (hmtx == null || hmtx.AdvanceWidth.Length == 0)
			{
				return 0;
			}
			if (glyph < 0 || glyph >= hmtx.AdvanceWidth.Length)
			{
				glyph = 0;
			}
			return hmtx.AdvanceWidth[glyph] * 1000.0 / head.UnitsPerEm;
		}

		/// <summary>
		/// The advance of a glyph in 1/1000 em, rounded.
		/// </summary>
		internal ushort GetRoundedGlyphAdvance(int glyph)
		{
			return (ushort)Math.Round(GetGlyphAdvance(glyph));
		}

		/// <summary>
		/// Marks glyphs as used, so that a subset keeps them.
		/// </summary>
		internal void MarkGlyphsUsed(int[] glyphs)
		{
			foreach (int glyph in glyphs)
			{
				if (glyph >= 0)
				{
					usedGlyphs.Add(glyph);
				}
			}
		}

		/// <summary>
		/// Records the text of each character's glyph, for the ToUnicode map, and marks the glyphs used.
		/// </summary>
		internal void MarkCharsUsed(string text)
		{
			foreach (char ch in text)
			{
				int glyph = GetGlyph(ch);
				if (glyph >= 0)
				{
					usedGlyphs.Add(glyph);
					if (!glyphText.ContainsKey(glyph))
					{
						glyphText[glyph] = ch.ToString();
					}
				}
			}
		}

		private double Scale(double value)
		{
			return Math.Round(value * 1000.0 / head.UnitsPerEm);
		}

		/// <summary>
		/// Builds the font dictionary: a simple /TrueType font in WinAnsiEncoding with widths for
		/// codes 32-255, or with unicode a /Type0 font in Identity-H whose CIDFontType2 descendant
		/// maps CIDs to the same glyph ids and gets its /W entries as glyphs are used. An embedded
		/// font carries the program in its /XFPDF:P entry until the document is saved.
		/// </summary>
		internal PdfCosDictionary CreateFontDictionary(bool embed, bool unicode)
		{
			unicodeFont = unicode;
			string baseFont = "/" + (subset && embed ? SubsetTag() + "+" : "") + fontName;

			PdfCosDictionary descriptor = new PdfCosDictionaryContainer();
			descriptor[PdfNames.Type] = PdfNames.FontDescriptor;
			descriptor[PdfNames.FontName] = new PdfCosName(baseFont);
			int flags = 32;
			if (post != null && post.IsFixedPitch != 0)
			{
				flags |= 1;
			}
			if (post != null && post.ItalicAngle != 0)
			{
				flags |= 64;
			}
			descriptor["/Flags"] = new PdfCosNumber(flags);
			descriptor[PdfNames.FontBBox] = new PdfCosArray(new double[] { Scale(head.Bounds[0]), Scale(head.Bounds[1]), Scale(head.Bounds[2]), Scale(head.Bounds[3]) });
			descriptor["/ItalicAngle"] = new PdfCosNumber(post != null ? post.ItalicAngle : 0);
			descriptor[PdfNames.Ascent] = new PdfCosNumber(Scale(os2 != null && os2.TypoAscender != 0 ? os2.TypoAscender : hhea.Ascender));
			descriptor["/Descent"] = new PdfCosNumber(Scale(os2 != null && os2.TypoDescender != 0 ? os2.TypoDescender : hhea.Descender));
			descriptor["/Leading"] = new PdfCosNumber(Scale(hhea.LineGap));
			descriptor[PdfNames.CapHeight] = new PdfCosNumber(Scale(os2 != null && os2.CapHeight != 0 ? os2.CapHeight : hhea.Ascender));
			descriptor["/XHeight"] = new PdfCosNumber(Scale(os2 != null ? os2.XHeight : 0));
			descriptor["/StemV"] = new PdfCosNumber(os2 != null && os2.WeightClass > 500 ? 120 : 80);
			descriptor["/AvgWidth"] = new PdfCosNumber(Scale(os2 != null ? os2.AvgCharWidth : 0));
			descriptor["/MaxWidth"] = new PdfCosNumber(Scale(hhea.AdvanceWidthMax));

			PdfCosDictionary font = new PdfCosDictionaryContainer();
			font[PdfNames.Type] = PdfNames.Font;
			font[PdfNames.BaseFont] = new PdfCosName(baseFont);
			if (!unicode)
			{
				font[PdfNames.Subtype] = new PdfCosName("/TrueType");
				font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
				font["/FirstChar"] = new PdfCosNumber(32);
				font["/LastChar"] = new PdfCosNumber(255);
				double[] widths = new double[224];
				for (int code = 32; code < 256; code++)
				{
					char ch = PdfWinAnsiEncoding.Instance.GetChars(code)[0];
					widths[code - 32] = GetRoundedGlyphAdvance(GetGlyph(ch));
				}
				font[PdfNames.Widths] = new PdfCosArray(widths);
				font[PdfNames.FontDescriptor] = descriptor;
			}
			else
			{
				font[PdfNames.Subtype] = PdfNames.Type0;
				font[PdfNames.Encoding] = new PdfCosName("/Identity-H");
				PdfCosDictionary cidFont = new PdfCosDictionaryContainer();
				cidFont[PdfNames.Type] = PdfNames.Font;
				cidFont[PdfNames.Subtype] = new PdfCosName("/CIDFontType2");
				cidFont[PdfNames.BaseFont] = new PdfCosName(baseFont);
				PdfCosDictionary systemInfo = new PdfCosDictionary();
				systemInfo["/Registry"] = new PdfCosString("Adobe");
				systemInfo["/Ordering"] = new PdfCosString("Identity");
				systemInfo["/Supplement"] = new PdfCosNumber(0);
				cidFont["/CIDSystemInfo"] = systemInfo;
				cidFont[PdfNames.FontDescriptor] = descriptor;
				cidFont[PdfNames.DW] = new PdfCosNumber(GetRoundedGlyphAdvance(0));
				cidFont[PdfNames.W] = new PdfCosArray();
				cidFont["/CIDToGIDMap"] = new PdfCosName("/Identity");
				PdfCosArray descendants = new PdfCosArray();
				descendants.Add(cidFont);
				font[PdfNames.DescendantFonts] = descendants;
			}

			if (embed)
			{
				font["/XFPDF:P"] = new PdfCosAttachedObject(this);
			}
			return font;
		}

		private static string SubsetTag()
		{
			Random random = new Random(Guid.NewGuid().GetHashCode());
			char[] tag = new char[6];
			for (int i = 0; i < tag.Length; i++)
			{
				tag[i] = (char)('A' + random.Next(26));
			}
			return new string(tag);
		}

		/// <summary>
		/// Builds the ToUnicode CMap stream that maps the glyph ids used as CIDs back to their text.
		/// </summary>
		internal PdfCosObject CreateToUnicodeStream()
		{
			StringBuilder cmapText = new StringBuilder();
			cmapText.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
			cmapText.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
			cmapText.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
			cmapText.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
			List<KeyValuePair<int, string>> entries = new List<KeyValuePair<int, string>>(glyphText);
			for (int start = 0; start < entries.Count; start += 100)
			{
				// A bfchar block holds at most 100 entries.
				int count = Math.Min(100, entries.Count - start);
				cmapText.Append(count.ToString(CultureInfo.InvariantCulture)).Append(" beginbfchar\n");
				for (int i = start; i < start + count; i++)
				{
					cmapText.AppendFormat(CultureInfo.InvariantCulture, "<{0:X4}> <", entries[i].Key);
					foreach (char ch in entries[i].Value)
					{
						cmapText.AppendFormat(CultureInfo.InvariantCulture, "{0:X4}", (int)ch);
					}
					cmapText.Append(">\n");
				}
				cmapText.Append("endbfchar\n");
			}
			cmapText.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");

			PdfCosStream stream = new PdfCosStream();
			stream.InternalStream = new PdfBlockStream();
			byte[] bytes = Encoding.ASCII.GetBytes(cmapText.ToString());
			stream.InternalStream.Write(bytes, 0, bytes.Length);
			stream.InternalStream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Writes the font program to embed. A subset keeps every table but empties the outlines of
		/// the glyphs not used (glyph ids stay the same); glyph 0 and the parts of composite glyphs
		/// are kept.
		/// </summary>
		internal Stream CreateFontFileStream()
		{
			Dictionary<string, byte[]> tables = new Dictionary<string, byte[]>();
			foreach (KeyValuePair<string, DirectoryEntry> entry in tableDirectory)
			{
				tables[entry.Key] = entry.Value.TableData ?? new byte[0];
			}

			byte[] glyf = Table("glyf");
			byte[] loca = Table("loca");
			if (subset && glyf != null && loca != null)
			{
				int glyphCount = (int)maxp.NumGlyphs;
				bool longOffsets = head.IndexToLocFormat == 1;
				int[] offsets = new int[glyphCount + 1];
				for (int i = 0; i <= glyphCount; i++)
				{
					offsets[i] = longOffsets ? (int)U32(loca, i * 4) : U16(loca, i * 2) * 2;
				}

				SortedSet<int> keep = new SortedSet<int>(usedGlyphs);
				keep.Add(0);
				Queue<int> pending = new Queue<int>(keep);
				while (pending.Count > 0)
				{
					int glyph = pending.Dequeue();
					if (glyph >= glyphCount)
					{
						continue;
					}
					foreach (CompositeGlyph part in CompositeParts(glyf, offsets[glyph], offsets[glyph + 1]))
					{
						if (keep.Add(part.GlyphIndex))
						{
							pending.Enqueue(part.GlyphIndex);
						}
					}
				}

				MemoryStream newGlyf = new MemoryStream();
				int[] newOffsets = new int[glyphCount + 1];
				for (int i = 0; i < glyphCount; i++)
				{
					newOffsets[i] = (int)newGlyf.Length;
					if (keep.Contains(i) && offsets[i + 1] > offsets[i] && offsets[i + 1] <= glyf.Length)
					{
						newGlyf.Write(glyf, offsets[i], offsets[i + 1] - offsets[i]);
						while (newGlyf.Length % 4 != 0)
						{
							newGlyf.WriteByte(0);
						}
					}
				}
				newOffsets[glyphCount] = (int)newGlyf.Length;

				// Long offsets keep the loca format; the data is padded so short offsets stay even.
				byte[] newLoca = new byte[longOffsets ? (glyphCount + 1) * 4 : (glyphCount + 1) * 2];
				for (int i = 0; i <= glyphCount; i++)
				{
					if (longOffsets)
					{
						WriteU32(newLoca, i * 4, (uint)newOffsets[i]);
					}
					else
					{
						WriteU16(newLoca, i * 2, newOffsets[i] / 2);
					}
				}
				tables["glyf"] = newGlyf.ToArray();
				tables["loca"] = newLoca;

				// A viewer draws an embedded TrueType font from these tables alone; layout tables
				// such as GSUB, GPOS and kern are left out of a subset.
				foreach (string tag in new List<string>(tables.Keys))
				{
					if (Array.IndexOf(new string[] { "head", "hhea", "hmtx", "loca", "maxp", "glyf", "cvt ", "fpgm", "prep", "cmap", "OS/2", "post", "name" }, tag) < 0)
					{
						tables.Remove(tag);
					}
				}
			}

			return WriteFont(tables);
		}

		/// <summary>
		/// The components of a composite glyph; none for a simple glyph.
		/// </summary>
		private static List<CompositeGlyph> CompositeParts(byte[] glyf, int start, int end)
		{
			List<CompositeGlyph> parts = new List<CompositeGlyph>();
			if (end - start < 10 || end > glyf.Length || S16(glyf, start) >= 0)
			{
				return parts;
			}
			int position = start + 10;
			bool more = true;
			while (more && position + 4 <= end)
			{
				CompositeGlyph part = new CompositeGlyph();
				part.Flags = U16(glyf, position);
				part.GlyphIndex = U16(glyf, position + 2);
				position += 4;
				// ARG_1_AND_2_ARE_WORDS; then WE_HAVE_A_SCALE, AN_X_AND_Y_SCALE, A_TWO_BY_TWO.
				position += (part.Flags & 1) != 0 ? 4 : 2;
				if ((part.Flags & 8) != 0)
				{
					position += 2;
				}
				else if ((part.Flags & 0x40) != 0)
				{
					position += 4;
				}
				else if ((part.Flags & 0x80) != 0)
				{
					position += 8;
				}
				parts.Add(part);
				more = (part.Flags & 0x20) != 0;
			}
			return parts;
		}

		private static void WriteU16(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value >> 8);
			data[offset + 1] = (byte)value;
		}

		private static void WriteU32(byte[] data, int offset, uint value)
		{
			WriteU16(data, offset, (int)(value >> 16));
			WriteU16(data, offset + 2, (int)(value & 0xFFFF));
		}

		/// <summary>
		/// Writes an sfnt file: the offset table, the directory sorted by tag, and the tables, each
		/// padded to four bytes.
		/// </summary>
		private static Stream WriteFont(Dictionary<string, byte[]> tables)
		{
			List<string> tags = new List<string>(tables.Keys);
			tags.Sort(string.CompareOrdinal);
			int count = tags.Count;
			int power = 1;
			int log = 0;
			while (power * 2 <= count)
			{
				power *= 2;
				log++;
			}

			byte[] header = new byte[12 + count * 16];
			WriteU32(header, 0, 0x00010000);
			WriteU16(header, 4, count);
			WriteU16(header, 6, power * 16);
			WriteU16(header, 8, log);
			WriteU16(header, 10, count * 16 - power * 16);

			MemoryStream body = new MemoryStream();
			for (int i = 0; i < count; i++)
			{
				byte[] data = tables[tags[i]];
				int offset = header.Length + (int)body.Length;
				uint checkSum = 0;
				for (int k = 0; k < data.Length; k += 4)
				{
					uint word = 0;
					for (int b = 0; b < 4; b++)
					{
						word = word << 8 | (k + b < data.Length ? data[k + b] : (byte)0);
					}
					checkSum += word;
				}
				int entry = 12 + i * 16;
				for (int c = 0; c < 4; c++)
				{
					header[entry + c] = (byte)(c < tags[i].Length ? tags[i][c] : ' ');
				}
				WriteU32(header, entry + 4, checkSum);
				WriteU32(header, entry + 8, (uint)offset);
				WriteU32(header, entry + 12, (uint)data.Length);
				body.Write(data, 0, data.Length);
				while (body.Length % 4 != 0)
				{
					body.WriteByte(0);
				}
			}

			MemoryStream result = new MemoryStream();
			result.Write(header, 0, header.Length);
			body.WriteTo(result);
			result.Position = 0;
			return result;
		}

		/// <summary>
		/// Finds an installed TrueType font by name (a PDF name; a subset tag and a ",Style" suffix
		/// are allowed) in the system font folders and returns its data, or null. For a font
		/// collection, index selects the font whose names are compared.
		/// </summary>
		internal static Stream FindInstalledFont(string fontName, int index)
		{
			if (string.IsNullOrEmpty(fontName))
			{
				return null;
			}
			string wanted = fontName.TrimStart('/');
			int plus = wanted.IndexOf('+');
			if (plus >= 0)
			{
				wanted = wanted.Substring(plus + 1);
			}
			wanted = Normalize(wanted.Replace(",", ""));

			List<string> folders = new List<string>
			{
				Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
				"/usr/share/fonts",
				"/usr/local/share/fonts",
				"/system/fonts",
				"/Library/Fonts",
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
			};
			foreach (string folder in folders)
			{
				if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				{
					continue;
				}
				foreach (string file in Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories))
				{
					string extension = Path.GetExtension(file).ToLowerInvariant();
					if (extension != ".ttf" && extension != ".ttc" && extension != ".otf")
					{
						continue;
					}
					try
					{
						byte[] data = File.ReadAllBytes(file);
						foreach (string name in FontNames(data, extension == ".ttc" ? index : 0))
						{
							if (Normalize(name) == wanted)
							{
								return new MemoryStream(data);
							}
						}
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
				}
			}
			return null;
		}

		private static string Normalize(string name)
		{
			return name.Replace(" ", "").Replace("-", "").ToLowerInvariant();
		}

		/// <summary>
		/// The PostScript, full and family-plus-style names of a font file.
		/// </summary>
		private static List<string> FontNames(byte[] data, int index)
		{
			List<string> names = new List<string>();
			int fontOffset = 0;
			if (U32(data, 0) == 0x74746366)
			{
				if (index < 0 || index >= U32(data, 8))
				{
					return names;
				}
				fontOffset = (int)U32(data, 12 + index * 4);
			}
			int tableCount = U16(data, fontOffset + 4);
			for (int i = 0; i < tableCount; i++)
			{
				int entry = fontOffset + 12 + i * 16;
				if (U32(data, entry) != 0x6E616D65)
				{
					continue;
				}
				int table = (int)U32(data, entry + 8);
				int count = U16(data, table + 2);
				int strings = table + U16(data, table + 4);
				string family = null;
				string style = null;
				for (int r = 0; r < count; r++)
				{
					int record = table + 6 + r * 12;
					int platform = U16(data, record);
					int nameId = U16(data, record + 6);
					int length = U16(data, record + 8);
					int offset = strings + U16(data, record + 10);
					if (offset + length > data.Length || (platform != 3 && platform != 1))
					{
						continue;
					}
					string value = platform == 3 ? Encoding.BigEndianUnicode.GetString(data, offset, length) : Encoding.Latin1.GetString(data, offset, length);
					if (nameId == 4 || nameId == 6)
					{
						names.Add(value);
					}
					else if (nameId == 1)
					{
						family = family ?? value;
					}
					else if (nameId == 2)
					{
						style = style ?? value;
					}
				}
				if (family != null)
				{
					names.Add(style == null || style == "Regular" ? family : family + style);
				}
			}
			return names;
		}
	}
}
