/*
 * Holds one text leading value and writes it as a single number operand, then calls base.Write.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfSetTextLeadingOperator : PdfContentStreamOperator
{
    private double textLeading;
    public PdfSetTextLeadingOperator() : base(PdfContentStreamOperatorType.SetTextLeading) { }

    public PdfSetTextLeadingOperator(double textLeading) : base(PdfContentStreamOperatorType.SetTextLeading)
    {
        this.textLeading = textLeading;
    }

    public double TextLeading
    {
        get { return textLeading; }
        set { textLeading = value; }
    }

    internal override void Write(Stream stream)
    {
        // The operand has to go out before base.Write, because in a content stream an operator
        // follows its operands.
        PdfTokenWriter.WriteNumber(stream, new double[] { textLeading });
        base.Write(stream);
    }
}
