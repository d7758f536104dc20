/*
 * Text rendering modes 0 to 7, each value equal to its PDF Tr operand; Default is -1, outside that
 * range, while the zero default is FillText.
 */
namespace Mivoza.Pdf.Graphics.Text
{
    public enum PdfTextRenderingMode
    {
        Default = -1,
        FillText = 0,
        StrokeText = 1,
        FillStrokeText = 2,
        NoFillNoStrokeText = 3,
        FillAndClipText = 4,
        StrokeAndClipText = 5,
        FillStrokeAndClipText = 6,
        ClipText = 7
    }
}
