/*
 * Holds one glyph's outline data: contour count, bounding box, contour end points, points, flags
 * and any composite components.
 */
using System;
using System.ComponentModel;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GlyfTable
	{
		public int NumberOfContours;
		public int XMin;
		public int YMin;
		public int XMax;
		public int YMax;
		public ushort[] EndPtsOfContours;
		public PdfPoint[] Points;
		public byte[] Flags;
		public CompositeGlyph[] Composites;
		public override string ToString()
		{
			return base.ToString();
		}
	}
}
