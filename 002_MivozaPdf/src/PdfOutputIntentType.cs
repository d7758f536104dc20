/*
 * Names three output intent kinds: PdfX, PdfA1 and Unknown.
 */
namespace Mivoza.Pdf{
	public enum PdfOutputIntentType
	{
		PdfX,
		PdfA1,
		Unknown
	}
}
