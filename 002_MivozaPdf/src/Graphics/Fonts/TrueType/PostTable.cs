/*
 * Holds post table values: version, italic angle, underline metrics, a fixed-pitch flag and glyph
 * names.
 */
using System;
using System.ComponentModel;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PostTable
	{
		public double Version;
		public double ItalicAngle;
		public int UnderlinePosition;
		public int UnderlineThickness;
		public uint IsFixedPitch;
		public string[] GlyphNames;
	}
}
