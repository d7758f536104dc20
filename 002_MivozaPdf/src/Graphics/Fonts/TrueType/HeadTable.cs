/*
 * Holds values from a font's head table; the creation and modification times are each split across
 * two ints, and the bounds are kept as an array.
 */
using System;
using System.ComponentModel;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HeadTable
	{
		public double Version;
		public double FontRevision;
		public ushort Flags;
		public ushort UnitsPerEm;
		public int Created1;
		public int Created2;
		public int Modified1;
		public int Modified2;
		public double[] Bounds;
		public ushort MacStyle;
		public short FontDirection;
		public int IndexToLocFormat;
		public int GlyphDataFormat;
	}
}
