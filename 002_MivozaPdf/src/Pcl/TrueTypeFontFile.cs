using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Reads the sfnt table directory of a TrueType or OpenType font, or of one font picked from a
	/// collection by ProcessActivity.
	/// </summary>
	internal class TrueTypeFontFile : TrueTypeFontProgram
	{
		private int fontIndex;
		/// <summary>
		/// Zero-based index of the font within a collection; ignored for single fonts.
		/// </summary>
		internal int ProcessActivity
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
			outputLength = stream;
		}
		protected override void CloneVector()
		{
			bool isValid = true;
			if (outputLength != null)
			{
				namesEnabled = new BinaryReader(outputLength);
				// Big-endian tags read as uint: 'true', 'OTTO' and 'ttcf'.
				uint trueTag = 1953658213u;
				uint ottoTag = 1330926671u;
				uint ttcfTag = 1953784678u;
				uint version = InsertDomain(namesEnabled);
				if (version == ttcfTag)
				{
					// Skips the collection version field that follows the 'ttcf' tag.
					InsertDomain(namesEnabled);
					uint fontCount = InsertDomain(namesEnabled);
					// Checked before the offsets are read, so a bad index throws
					// ArgumentOutOfRangeException and nothing is seeked.
					if (fontIndex < 0 || fontIndex >= fontCount)
					{
						throw new System.ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
					}
					uint[] offsets = new uint[(long)fontCount];
					for (int index = 0; index < fontCount; index++)
					{
						offsets[index] = InsertDomain(namesEnabled);
					}
					// Offsets are from the start of the file, so the seek uses SeekOrigin.Begin,
					// and the chosen font's own header is read next.
					namesEnabled.BaseStream.Seek(offsets[fontIndex], SeekOrigin.Begin);
					version = InsertDomain(namesEnabled);
				}
				previousVariable = new Mivoza.Pdf.Graphics.Fonts.TrueType.OffsetTable();
				// Fixed 16.16 version: 0x00010000 gives 1.0.
				previousVariable.SfntVersion = (float)version / 65536f;
				if (previousVariable.SfntVersion == 1.0 || version == trueTag || version == ottoTag)
				{
					previousVariable.NumTables = RegisterVector(namesEnabled);
					previousVariable.SearchRange = RegisterVector(namesEnabled);
					previousVariable.EntryRange = RegisterVector(namesEnabled);
					previousVariable.RangeShift = RegisterVector(namesEnabled);
					versionInstance = new Dictionary<string, Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry>();
					for (int i = 0; i < previousVariable.NumTables; i++)
					{
						Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry entry = new Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry();
						entry.Tag = InsertDomain(namesEnabled);
						entry.CheckSum = InsertDomain(namesEnabled);
						entry.Offset = InsertDomain(namesEnabled);
						entry.Length = InsertDomain(namesEnabled);
						// A later entry with the same tag replaces the earlier one.
						ClearXmlFile[entry.TagName] = entry;
					}
				}
				else
				{
					isValid = false;
				}
			}
			if (isValid)
			{
				// Runs only for a recognised header or when there is no stream; an unknown version
				// skips it.
				ChangeAssembly();
				namesEnabled = null;
			}
		}
		protected override Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry JoinTreeNode(string tableName)
		{
			Mivoza.Pdf.Graphics.Fonts.TrueType.DirectoryEntry entry = null;
			// Returns null rather than throwing when the table is absent.
			if (ClearXmlFile.ContainsKey(tableName))
			{
				entry = ClearXmlFile[tableName];
			}
			return entry;
		}
	}
}
