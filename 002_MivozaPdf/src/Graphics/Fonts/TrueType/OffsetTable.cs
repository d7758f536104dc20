/*
 * Holds the sfnt header: version, table count and the three binary-search fields read after it.
 */
using System.ComponentModel;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OffsetTable
	{
		public double SfntVersion;
		public ushort NumTables;
		public ushort SearchRange;
		public ushort EntryRange;
		public ushort RangeShift;
	}
}
