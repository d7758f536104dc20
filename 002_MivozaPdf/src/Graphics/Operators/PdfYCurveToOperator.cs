/*
 * Holds a curve segment given by a first control point (x1, y1) and an end point (x3, y3). Write
 * emits these four numbers as operands before base.Write. No second control point is stored or
 * written.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfYCurveToOperator : PdfContentStreamOperator
{
    private double x1;
    private double y1;
    private double x3;
    private double y3;
    public PdfYCurveToOperator() : base(PdfContentStreamOperatorType.YCurveTo) { }

    public PdfYCurveToOperator(double x1, double y1, double x3, double y3) : base(PdfContentStreamOperatorType.YCurveTo)
    {
        this.x1 = x1;
        this.y1 = y1;
        this.x3 = x3;
        this.y3 = y3;
    }

    public double X1
    {
        get { return x1; }
        set { x1 = value; }
    }

    public double Y1
    {
        get { return y1; }
        set { y1 = value; }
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
        // The order is x1, y1, x3, y3. A control point (5, 5) with end point (50, 60) therefore
        // writes 5, 5, 50, 60 in that order.
        PdfTokenWriter.WriteNumber(stream, new double[] { x1, y1, x3, y3 });
        base.Write(stream);
    }
}
