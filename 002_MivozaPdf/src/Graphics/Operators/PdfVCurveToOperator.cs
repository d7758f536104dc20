/*
 * Holds a curve segment given by a second control point (x2, y2) and an end point (x3, y3). Write
 * emits these four numbers as operands before base.Write. No first control point is stored or
 * written.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfVCurveToOperator : PdfContentStreamOperator
{
    private double x2;
    private double y2;
    private double x3;
    private double y3;
    public PdfVCurveToOperator() : base(PdfContentStreamOperatorType.VCurveTo) { }

    public PdfVCurveToOperator(double x2, double y2, double x3, double y3) : base(PdfContentStreamOperatorType.VCurveTo)
    {
        this.x2 = x2;
        this.y2 = y2;
        this.x3 = x3;
        this.y3 = y3;
    }

    public double X2
    {
        get { return x2; }
        set { x2 = value; }
    }

    public double Y2
    {
        get { return y2; }
        set { y2 = value; }
    }

    public double X3
    {
        get { return x3; }
        set { x3 = value; }
    }

    public double Y3
    {
        get { return y3; }
        set { y3 = value; }
    }

    internal override void Write(Stream stream)
    {
        // The order is x2, y2, x3, y3. A control point (10, 20) with end point (30, 40) therefore
        // writes 10, 20, 30, 40 in that order.
        PdfTokenWriter.WriteNumber(stream, new double[] { x2, y2, x3, y3 });
        base.Write(stream);
    }

}
