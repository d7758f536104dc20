/*
 * Holds values from a font's OS/2 table: weight and width classes, sub- and superscript geometry,
 * strikeout metrics, typographic and Windows vertical metrics, code page ranges, x-height and cap
 * height.
 */
using System;
using System.ComponentModel;
namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OS2Table
	{
		public short AvgCharWidth;
		public int WeightClass;
		public int WidthClass;
		public short Type;
		public short SubscriptXSize;
		public short SubscriptYSize;
		public short SubscriptXOffset;
		public short SubscriptYOffset;
		public short SuperscriptXSize;
		public short SuperscriptYSize;
		public short SuperscriptXOffset;
		public short SuperscriptYOffset;
		public short StrikeoutSize;
		public short StrikeoutPosition;
		public short FamilyClass;
		/// <summary>
		/// Panose and VendorID are kept as raw byte arrays rather than decoded values.
		/// </summary>
		public byte[] Panose;
		public byte[] VendorID;
		public int Selection;
		public int FirstCharIndex;
		public int LastCharIndex;
		public short TypoAscender;
		public short TypoDescender;
		public short TypoLineGap;
		public short TypoLeading;
		public int WinAscent;
		public int WinDescent;
		public int CodePageRange1;
		public int CodePageRange2;
		public int XHeight;
		public int CapHeight;
	}
}
