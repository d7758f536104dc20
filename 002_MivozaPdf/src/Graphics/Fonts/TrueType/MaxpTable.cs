/*
 * Holds the maxp table's version and the font's glyph count.
 */
using System;
using System.ComponentModel;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MaxpTable
	{
		public double Version;
		public uint NumGlyphs;
	}
}
