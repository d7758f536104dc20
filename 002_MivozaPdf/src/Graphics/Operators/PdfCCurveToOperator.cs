using Mivoza.Pdf.Pcl;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (c) (CurveTo).
    /// </summary>
	public class PdfCCurveToOperator : PdfContentStreamOperator
	{
        /// <summary>
        /// Fields hold the three points of a cubic Bezier segment; the current point is the
        /// implicit start, so only these six operands are written.
        /// </summary>
        private double m_x1;
        private double m_y1;
        private double m_x2;
        private double m_y2;
        private double m_x3;
        private double m_y3;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfCCurveToOperator()
            : base(PdfContentStreamOperatorType.CCurveTo)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfCCurveToOperator(double x1, double y1, double x2, double y2, double x3, double y3)
            : base(PdfContentStreamOperatorType.CCurveTo)
        {
            // Operands keep the PDF order x1 y1 x2 y2 x3 y3; swapping pairs changes the curve's
            // shape, not just its position.
            m_x1 = x1;
            m_y1 = y1;
            m_x2 = x2;
            m_y2 = y2;
            m_x3 = x3;
            m_y3 = y3;
        }

        /// <summary>
        /// Gets or sets first control point X coordinate.
        /// </summary>
        public double X1
        {
            get { return m_x1; }
            set { m_x1 = value; }
        }
        /// <summary>
        /// Gets or sets first control point Y coordinate.
        /// </summary>
        public double Y1
        {
            get { return m_y1; }
            set { m_y1 = value; }
        }
        /// <summary>
        /// Gets or sets second control point X coordinate.
        /// </summary>
        public double X2
        {
            get { return m_x2; }
            set { m_x2 = value; }
        }
        /// <summary>
        /// Gets or sets second control point Y coordinate.
        /// </summary>
        public double Y2
        {
            get { return m_y2; }
            set { m_y2 = value; }
        }
        /// <summary>
        /// Gets or sets end point X coordinate.
        /// </summary>
        public double X3
        {
            get { return m_x3; }
            set { m_x3 = value; }
        }
        /// <summary>
        /// Gets or sets end point Y coordinate.
        /// </summary>
        public double Y3
        {
            get { return m_y3; }
            set { m_y3 = value; }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            // Operands are written before the opcode because content streams use postfix notation:
            // "10 20 30 40 50 60 c".
            PdfTokenWriter.WriteNumber(stream, m_x1, m_y1, m_x2, m_y2, m_x3, m_y3);

            // Emits the opcode last, after all six operands.
            base.Write(stream);
        }
	}
}
