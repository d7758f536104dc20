/*
 * Holds one table directory entry of a font file: tag, checksum, offset, length and, optionally,
 * the table's bytes. TagName turns the numeric tag into the text key that TrueTypeFontFile files
 * entries under.
 */
using System.ComponentModel;
using System.Globalization;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DirectoryEntry
	{
		public uint Tag;
		public uint CheckSum;
		public uint Offset;
		public uint Length;
		public byte[] TableData;
		/// <summary>
		/// Takes the four bytes of Tag from most to least significant and casts each byte straight
		/// to a char.
		/// </summary>
		public string TagName
		{
			get
			{
				return string.Format("{0}{1}{2}{3}", new object[]
				{
					(char)(this.Tag >> 24 & 255u),
					(char)(this.Tag >> 16 & 255u),
					(char)(this.Tag >> 8 & 255u),
					(char)(this.Tag & 255u)
				});
			}
		}
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}; Tag: {1}; Offset: {2}; Length: {3}", new object[]
			{
				this.TagName,
				this.Tag,
				this.Offset,
				this.Length
			});
		}
	}
}
