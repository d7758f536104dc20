/*
 * Carries a glyph width (wx, wy) and a bounding box given by its lower-left and upper-right
 * corners. Write emits the six values as number operands and then calls base.Write. Nothing checks
 * how the corners relate to each other, so whatever the properties hold is written.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfSetType3GlyphWidthAndBoundingBoxOperator : PdfContentStreamOperator
{
    /// <summary>
    /// The width pair comes first, then llx, lly, urx, ury, and Write keeps exactly this order. A
    /// width of 500 with a box from (0, 0) to (450, 700) gives the values 500, 0, 0, 0, 450, 700.
    /// </summary>
    private double wx;
    private double wy;
    private double llx;
    private double lly;
    private double urx;
    private double ury;
    public PdfSetType3GlyphWidthAndBoundingBoxOperator() : base(PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox) { }

    public PdfSetType3GlyphWidthAndBoundingBoxOperator(double wx, double wy, double llx, double lly, double urx, double ury) : base(PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox)
    {
        this.wx = wx;
        this.wy = wy;
        this.llx = llx;
        this.lly = lly;
        this.urx = urx;
        this.ury = ury;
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

    public double LLX
    {
        get { return llx; }
        set { llx = value; }
    }

    public double LLY
    {
        get { return lly; }
        set { lly = value; }
    }

    public double URX
    {
        get { return urx; }
        set { urx = value; }
    }

    public double URY
    {
        get { return ury; }
        set { ury = value; }
    }

    internal override void Write(Stream stream)
    {
        PdfTokenWriter.WriteNumber(stream, new double[] { wx, wy, llx, lly, urx, ury });
        base.Write(stream);
    }
}
