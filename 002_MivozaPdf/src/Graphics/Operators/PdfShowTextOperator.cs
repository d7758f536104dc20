/*
 * Writes one string as a literal operand and then the operator through base.Write. A null Text
 * skips both.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfShowTextOperator : PdfContentStreamOperator
{
    private PdfCosString text;
    public PdfShowTextOperator() : base(PdfContentStreamOperatorType.ShowText) { }

    public PdfShowTextOperator(PdfCosString text) : base(PdfContentStreamOperatorType.ShowText)
    {
        this.text = text;
    }

    public PdfCosString Text
    {
        get { return text; }
        set { text = value; }
    }

    internal override void Write(Stream stream)
    {
        if (text != null)
        {
            // Stored BinaryValue bytes are preferred so they are not re-encoded. Only when they
            // are null is the text value encoded.
            byte[] bytes = (text.BinaryValue != null) ? text.BinaryValue : PdfValueConverter.EncodeTextString(text.Value);

            text.WriteLiteralString(stream, bytes);

            base.Write(stream);
        }
    }
}
