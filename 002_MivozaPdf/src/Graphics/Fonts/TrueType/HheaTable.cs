/*
 * Holds values from a font's hhea table, including the vertical metrics, the caret slope and the
 * count of horizontal metric entries.
 */
using System;
using System.ComponentModel;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HheaTable
	{
		public uint Version;
		public int Ascender;
		public int Descender;
		public int LineGap;
		public int AdvanceWidthMax;
		public int MinLeftSideBearing;
		public int MinRightSideBearing;
		public int XMaxExtent;
		public int CaretSlopRise;
		public int CaretSlopRun;
		public int CaretOffset;
		public int MetricDataFormat;
		public int NumberOfHMetrics;
	}
}
