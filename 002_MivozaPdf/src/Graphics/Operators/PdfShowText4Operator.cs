/*
 * Writes two spacing numbers and a string as operands, then the operator through base.Write. Text
 * controls the whole output: when it is null, the spacing values are not written either.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfShowText4Operator : PdfContentStreamOperator
{
    private PdfCosString text;
    private double wordSpacing;
    private double characterSpacing;
    public PdfShowText4Operator() : base(PdfContentStreamOperatorType.ShowText4) { }

    public PdfShowText4Operator(PdfCosString text, double wordSpacing, double characterSpacing) : base(PdfContentStreamOperatorType.ShowText4)
    {
        this.text = text;
        this.wordSpacing = wordSpacing;
        this.characterSpacing = characterSpacing;
    }

    public PdfCosString Text
    {
        get { return text; }
        set { text = value; }
    }

    public double WordSpacing
    {
        get { return wordSpacing; }
        set { wordSpacing = value; }
    }

    public double CharacterSpacing
    {
        get { return characterSpacing; }
        set { characterSpacing = value; }
    }

    internal override void Write(Stream stream)
    {
        if (text != null)
        {
            // The order is word spacing, then character spacing, then the string. Word spacing 2
            // and character spacing 0.5 therefore come out as 2 then 0.5, followed by the literal
            // string and the operator.
            PdfTokenWriter.WriteNumber(stream, new double[] { wordSpacing, characterSpacing });

            // BinaryValue bytes take priority, and the text value is encoded only when they are
            // null.
            byte[] bytes = (text.BinaryValue != null) ? text.BinaryValue : PdfValueConverter.EncodeTextString(text.Value);

            text.WriteLiteralString(stream, bytes);

            base.Write(stream);
        }
    }
}
