/*
 * Carries only a glyph width pair and writes wx and then wy as two number operands ahead of
 * base.Write. No bounding box is stored.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfSetType3GlyphWidthOperator : PdfContentStreamOperator
{
    private double wx;
    private double wy;
    public PdfSetType3GlyphWidthOperator() : base(PdfContentStreamOperatorType.SetType3GlyphWidth) { }

    public PdfSetType3GlyphWidthOperator(double wx, double wy) : base(PdfContentStreamOperatorType.SetType3GlyphWidth)
    {
        this.wx = wx;
        this.wy = wy;
    }

    public double WX
    {
        get { return wx; }
        set { wx = value; }
    }

    public double WY
    {
        get { return wy; }
        set { wy = value; }
    }

    internal override void Write(Stream stream)
    {
        // wx is written before wy, and both come before the operator that base.Write adds.
        PdfTokenWriter.WriteNumber(stream, new double[] { wx, wy });
        base.Write(stream);

    }
}
