/*
 * Writes a bracketed array of strings and numbers as one operand, then the operator through
 * base.Write.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfShowText2Operator : PdfContentStreamOperator
{
    /// <summary>
    /// When this is null, Write emits nothing at all, neither the array nor the operator.
    /// </summary>
    private PdfCosArray text;
    public PdfShowText2Operator() : base(PdfContentStreamOperatorType.ShowText2) { }

    public PdfShowText2Operator(PdfCosArray text) : base(PdfContentStreamOperatorType.ShowText2)
    {
        this.text = text;
    }

    public PdfCosArray Text
    {
        get { return text; }
        set { text = value; }
    }

    internal override void Write(Stream stream)
    {
        if (text != null)
        {
            stream.WriteByte((byte)'[');

            for (int a = 0; a < text.Length; a++)
            {
                // Only number and string elements are written, and elements of any other type are
                // skipped without error. An empty array still produces the brackets followed by
                // the operator.
                if (text[a].Type == PdfCosObjectType.Number)
                {
                    PdfTokenWriter.WriteNumber(stream, new double[] { (text[a] as PdfCosNumber).Value });
                }
                else if (text[a].Type == PdfCosObjectType.String)
                {
                    PdfCosString s = text[a] as PdfCosString;

                    // A string's raw BinaryValue bytes take priority, and its text value is
                    // encoded only when they are null.
                    byte[] bytes = (s.BinaryValue != null) ? s.BinaryValue : PdfValueConverter.EncodeTextString(s.Value);

                    s.WriteLiteralString(stream, bytes);
                }
            }

            stream.WriteByte((byte)']');

            base.Write(stream);
        }
    }
}
