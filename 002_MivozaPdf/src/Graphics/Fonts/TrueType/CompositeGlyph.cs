/*
 * Holds one component of a composite glyph: flags, glyph index, two arguments and four scale
 * factors.
 */
using System;
using System.ComponentModel;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CompositeGlyph
	{
		public int Flags;
		public int GlyphIndex;
		public int Argument1;
		public int Argument2;
		public double XScale;
		public double YScale;
		public double Scale01;
		public double Scale10;
	}
}
