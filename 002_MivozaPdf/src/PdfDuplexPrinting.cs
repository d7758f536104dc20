/*
 * Names four duplex choices: None, Simplex and two flip edges.
 */
namespace Mivoza.Pdf
{ 
	public enum PdfDuplexPrinting 
	{ 
		None,
		Simplex, 
		DuplexFlipShortEdge,
		DuplexFlipLongEdge
	}
}
