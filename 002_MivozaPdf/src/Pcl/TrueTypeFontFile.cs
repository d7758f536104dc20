/*
 * Locates a font's table directory and reads it into TableDirectory, keyed by four-character tag,
 * then hands off to ReadTables for the table contents. For a collection file, it first reads the
 * list of font offsets and seeks to the one chosen by FontIndex. FontIndex has to be set before
 * ReadFontFile runs. FindTable looks up the dictionary that ReadFontFile builds.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Reads the sfnt table directory of a TrueType or OpenType font, or of one font picked from a
	/// collection by FontIndex.
	/// </summary>
	internal class TrueTypeFontFile : TrueTypeFontProgram
	{
		private int fontIndex;
		internal int FontIndex
		{
			get
			{
				return fontIndex;
			}
			set
			{
				fontIndex = value;
			}
		}
		internal TrueTypeFontFile(Stream stream)
		{
			fontStream = stream;
		}
		protected override void ReadFontFile()
		{
			bool isValid = true;
			if (fontStream != null)
			{
				reader = new BinaryReader(fontStream);
				uint trueTag = 1953658213u;
				uint ottoTag = 1330926671u;
				uint ttcfTag = 1953784678u;
				uint version = ReadUInt32(reader);
				// The collection header's next field is skipped, then the font count is read.
				// FontIndex is checked against that count before the offsets are read and the
				// reader seeks to the chosen font's header.
				if (version == ttcfTag)
				{
					ReadUInt32(reader);
					uint fontCount = ReadUInt32(reader);
					if (fontIndex < 0 || fontIndex >= fontCount)
					{
						throw new System.ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
					}
					uint[] offsets = new uint[(long)fontCount];
					for (int index = 0; index < fontCount; index++)
					{
						offsets[index] = ReadUInt32(reader);
					}
					reader.BaseStream.Seek(offsets[fontIndex], SeekOrigin.Begin);
					version = ReadUInt32(reader);
				}
				offsetTable = new Mivoza.Pdf.Graphics.Fonts.TrueType.OffsetTable();
				// The version is read as 16.16 fixed point, so 65536 becomes 1.0. Any other
				// version is accepted only when it equals trueTag or ottoTag.
				offsetTable.SfntVersion = (float)version / 65536f;
				if (offsetTable.SfntVersion == 1.0 || version == trueTag || version == ottoTag)
				{
					offsetTable.NumTables = ReadUInt16(reader);
					offsetTable.SearchRange = ReadUInt16(reader);
					offsetTable.EntryRange = ReadUInt16(reader);
					offsetTable.RangeShift = ReadUInt16(reader);
					tableDirectory = new Dictionary<string, Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry>();
					// Each directory record is four 32-bit fields. Entries are keyed by TagName,
					// so a repeated tag replaces the earlier entry.
					for (int i = 0; i < offsetTable.NumTables; i++)
					{
						Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry entry = new Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry();
						entry.Tag = ReadUInt32(reader);
						entry.CheckSum = ReadUInt32(reader);
						entry.Offset = ReadUInt32(reader);
						entry.Length = ReadUInt32(reader);
						TableDirectory[entry.TagName] = entry;
					}
				}
				else
				{
					isValid = false;
				}
			}
			// An unrecognised version skips ReadTables entirely. A null stream skips the directory
			// but still reaches ReadTables, and the reader is cleared after reading.
			if (isValid)
			{
				ReadTables();
				reader = null;
			}
		}
		/// <summary>
		/// Returns null when the tag is not in the directory.
		/// </summary>
		protected override Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry FindTable(string tableName)
		{
			Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry entry = null;
			if (TableDirectory.ContainsKey(tableName))
			{
				entry = TableDirectory[tableName];
			}
			return entry;
		}
	}
}
