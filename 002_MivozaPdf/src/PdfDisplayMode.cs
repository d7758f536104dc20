/*
 * Names six display modes, from UseNone through UseAttachments, numbered zero to five.
 */
namespace Mivoza.Pdf
{
	public enum PdfDisplayMode
	{
		UseNone,
		UseOutlines,
		UseThumbs,
		FullScreen,
        UseOC,
        UseAttachments
	}
}
