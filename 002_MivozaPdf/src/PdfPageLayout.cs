/*
 * Names six page layouts, from SinglePage through TwoPageRight, numbered zero to five.
 */
namespace Mivoza.Pdf
{
	public enum PdfPageLayout
	{
		SinglePage,
		OneColumn,
		TwoColumnLeft,
		TwoColumnRight,
		TwoPageLeft,
		TwoPageRight
	}	
}
