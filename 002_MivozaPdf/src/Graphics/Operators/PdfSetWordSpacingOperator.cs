/*
 * Holds one word spacing value and writes it as a single number operand followed by base.Write.
 * The property accepts any double, including negative values.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfSetWordSpacingOperator : PdfContentStreamOperator
{
    private double wordSpacing;
    public PdfSetWordSpacingOperator() : base(PdfContentStreamOperatorType.SetWordSpacing) { }

    public PdfSetWordSpacingOperator(double wordSpacing) : base(PdfContentStreamOperatorType.SetWordSpacing)
    {
        this.wordSpacing = wordSpacing;
    }

    public double WordSpacing
    {
        get { return wordSpacing; }
        set { wordSpacing = value; }
    }

    internal override void Write(Stream stream)
    {
        // The operand has to come before base.Write, because operators follow their operands.
        PdfTokenWriter.WriteNumber(stream, new double[] { wordSpacing });

        base.Write(stream);
    }
}
