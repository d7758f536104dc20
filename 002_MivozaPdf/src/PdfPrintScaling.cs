/*
 * Names two print scaling choices: None is zero, AppDefault is one.
 */
namespace Mivoza.Pdf
{
	public enum PdfPrintScaling
	{
		None,
		AppDefault
	}
}
