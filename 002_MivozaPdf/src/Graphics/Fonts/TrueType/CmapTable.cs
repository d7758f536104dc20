/*
 * Holds a cmap header: version, table count and the array of encoding records.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core.Encodings;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CmapTable
	{
		public double Version;
		public ushort NumTables;
		public EncodingRecord[] EncodingRecords;
	}
}
