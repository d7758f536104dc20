/*
 * Writes one string as a literal operand and then the operator through base.Write. When Text is
 * null, neither is written.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfShowText3Operator : PdfContentStreamOperator
{
    private PdfCosString text;
    public PdfShowText3Operator() : base(PdfContentStreamOperatorType.ShowText3) { }

    public PdfShowText3Operator(PdfCosString text) : base(PdfContentStreamOperatorType.ShowText3)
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
            // Stored BinaryValue bytes are used as they are. Otherwise the text value is encoded
            // with EncodeTextString before it is written as a literal string.
            byte[] bytes = (text.BinaryValue != null) ? text.BinaryValue : PdfValueConverter.EncodeTextString(text.Value);

            text.WriteLiteralString(stream, bytes);

            base.Write(stream);
        }
    }
}
