/*
 * Stores the six entries of a text matrix and writes them as six number operands, then hands off
 * to base.Write. Each entry is read and changed on its own through its property, and no value is
 * checked.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfSetTextMatrixOperator : PdfContentStreamOperator
{
    /// <summary>
    /// Write emits the fields in the order m11, m12, m21, m22, dx, dy. A matrix that only moves
    /// text to (72, 700) is therefore (1, 0, 0, 1, 72, 700).
    /// </summary>
    private double m11;
    private double m12;
    private double m21;
    private double m22;
    private double dx;
    private double dy;

    public PdfSetTextMatrixOperator() : base(PdfContentStreamOperatorType.SetTextMatrix) { }

    public PdfSetTextMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy) : base(PdfContentStreamOperatorType.SetTextMatrix)
    {
        this.m11 = m11;
        this.m12 = m12;
        this.m21 = m21;
        this.m22 = m22;
        this.dx = dx;
        this.dy = dy;
    }

    public double M11
    {
        get { return m11; }
        set { m11 = value; }
    }

    public double M12
    {
        get { return m12; }
        set { m12 = value; }
    }

    public double M21
    {
        get { return m21; }
        set { m21 = value; }
    }

    public double M22
    {
        get { return m22; }
        set { m22 = value; }
    }

    public double DX
    {
        get { return dx; }
        set { dx = value; }
    }

    public double DY
    {
        get { return dy; }
        set { dy = value; }
    }

    internal override void Write(Stream stream)
    {
        // All six operands are written before base.Write, since each operator comes after its
        // operands.
        PdfTokenWriter.WriteNumber(stream, new double[] { m11, m12, m21, m22, dx, dy });
        base.Write(stream);
    }
}
