/*
 * Holds a text rendering mode as an int and writes it as one integer operand ahead of base.Write.
 */
namespace Mivoza.Pdf.Graphics.Operators;

using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

public class PdfSetTextRenderingOperator : PdfContentStreamOperator
{
    private int textRendering;
    public PdfSetTextRenderingOperator() : base(PdfContentStreamOperatorType.SetTextRendering) { }

    public PdfSetTextRenderingOperator(int textRendering) : base(PdfContentStreamOperatorType.SetTextRendering)
    {
        this.textRendering = textRendering;
    }

    public int TextRendering
    {
        get { return textRendering; }

        // The setter clamps the value into 0 through 7, so -2 becomes 0 and 9 becomes 7. The
        // constructor stores its argument as given.
        set { textRendering = value < 0 ? 0 : value > 7 ? 7 : value; }
    }

    internal override void Write(Stream stream)
    {
        // The int is widened to long for WriteInteger, and base.Write follows it.
        PdfTokenWriter.WriteInteger(stream, new long[] { textRendering });

        base.Write(stream);
    }
}
