/*
 * Names page label numbering styles: roman, letters, arabic, or none.
 */
namespace Mivoza.Pdf
{
	public enum PdfPageLabelNumberStyle
	{
		UppercaseRoman,
		LowercaseRoman,
		UppercaseLetter,
		LowercaseLetter,
		Arabic,
		None
	}
}
