/*
 * Holds a text rise value, exposed through the TextRendering property, and writes it as one number
 * operand before base.Write.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfSetTextRiseOperator : PdfContentStreamOperator
{
    private double textRise;
    public PdfSetTextRiseOperator() : base(PdfContentStreamOperatorType.SetTextRise) { }

    public PdfSetTextRiseOperator(double textRise) : base(PdfContentStreamOperatorType.SetTextRise)
    {
        this.textRise = textRise;
    }

    public double TextRendering
    {
        get { return textRise; }
        set { textRise = value; }
    }

    internal override void Write(Stream stream)
    {
        // The operand comes first and base.Write second, which is the operand-then-operator order
        // of a content stream.
        PdfTokenWriter.WriteNumber(stream, new double[] { textRise });
        base.Write(stream);

    }
}
