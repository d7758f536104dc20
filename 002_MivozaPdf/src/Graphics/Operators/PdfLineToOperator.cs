using Mivoza.Pdf.Pcl;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (l) (LineTo).
    /// </summary>
    public class PdfLineToOperator : PdfContentStreamOperator
	{
        /// <summary>
        /// End point of a straight segment from the current point.
        /// </summary>
        private double m_x;
        private double m_y;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfLineToOperator()
            : base(PdfContentStreamOperatorType.LineTo)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfLineToOperator(double x, double y)
            : base(PdfContentStreamOperatorType.LineTo)
        {
            m_x = x;
            m_y = y;
        }

        /// <summary>
        /// Gets or sets X coordinate of the end point.
        /// </summary>
        public double X
        {
            get { return m_x; }
            set { m_x = value; }
        }

        /// <summary>
        /// Gets or sets Y coordinate of the end point.
        /// </summary>
        public double Y
        {
            get { return m_y; }
            set { m_y = value; }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            // Writes "x y" before the opcode, e.g. "100 200 l".
            PdfTokenWriter.WriteNumber(stream, m_x, m_y);

            base.Write(stream);
        }
	}
}
