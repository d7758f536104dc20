/*
 * Provides a TrueType font fixed to Unicode mode: each stream constructor passes true as the base
 * class's last argument. The copy constructors reuse the base copy, and one of them then replaces
 * Size.
 */
using System.IO;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Graphics
{
	public class PdfUnicodeTrueTypeFont : PdfTrueTypeFont
	{
		/// <summary>
		/// Reads and writes the base class's enableTextCopy field directly.
		/// </summary>
		public bool EnableTextCopy
		{
			get
			{
				return enableTextCopy;
			}
			set
			{
				enableTextCopy = value;
			}
		}
		internal PdfUnicodeTrueTypeFont(PdfCosDictionary dictionary, bool unicode) : base(dictionary, unicode)
		{
		}
		public PdfUnicodeTrueTypeFont(Stream stream, double size, bool embed) : base(stream, size, embed, true)
		{
		}
		public PdfUnicodeTrueTypeFont(Stream stream, int index, double size, bool embed) : base(stream, index, size, embed, true)
		{
		}
		public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font) : base((PdfTrueTypeFont)font)
		{
		}
		/// <summary>
		/// Copies the font first and then overrides only Size, so every other setting is taken from
		/// the source font.
		/// </summary>
		public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font, double size) : this(font)
		{
			Size = size;
		}
	}
}
