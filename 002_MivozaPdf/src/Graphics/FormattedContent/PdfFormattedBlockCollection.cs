/*
 * Ordered list of formatted blocks that only this assembly can create, through the internal
 * constructor.
 */
namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public class PdfFormattedBlockCollection : System.Collections.ObjectModel.Collection<PdfFormattedBlock>
    {
        internal PdfFormattedBlockCollection()
        {
        } // ctor
    } // PdfFormattedBlockCollection
} // Mivoza.Pdf.Graphics.FormattedContent
