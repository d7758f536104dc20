/*
 * Numbers each version as major times ten plus minor: Version17 is 17, and Unknown is 0.
 */
namespace Mivoza.Pdf
{
	public enum PdfVersion
	{
		Unknown = 0,
		Version10 = 10,
		Version11 = 11,
		Version12 = 12,
		Version13 = 13,
		Version14 = 14,
		Version15 = 15,
		Version16 = 16,
		Version17 = 17,
        Version20 = 20
	}
}
