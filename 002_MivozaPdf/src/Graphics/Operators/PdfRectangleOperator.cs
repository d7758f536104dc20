using Mivoza.Pdf.Pcl;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (re) (Rectangle).
    /// </summary>
    public class PdfRectangleOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// The origin corner comes first, then the size; a negative width or height extends the
        /// rectangle the other way from the origin.
        /// </summary>
        private double m_x;
        private double m_y;
        private double m_width;
        private double m_height;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfRectangleOperator()
            : base(PdfContentStreamOperatorType.Rectangle)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfRectangleOperator(double x, double y, double width, double height)
            : base(PdfContentStreamOperatorType.Rectangle)
        {
            m_x = x;
            m_y = y;
            m_width = width;
            m_height = height;
        }

        /// <summary>
        /// Gets or sets X coordinate of the start point.
        /// </summary>
        public double X
        {
            get { return m_x; }
            set { m_x = value; }
        }
        /// <summary>
        /// Gets or sets Y coordinate of the start point.
        /// </summary>
        public double Y
        {
            get { return m_y; }
            set { m_y = value; }
        }
        /// <summary>
        /// Gets or sets width of the rectangle.
        /// </summary>
        public double Width
        {
            get { return m_width; }
            set { m_width = value; }
        }
        /// <summary>
        /// Gets or sets height of the rectangle.
        /// </summary>
        public double Height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            // Operand order x y width height, e.g. "0 0 100 50 re".
            PdfTokenWriter.WriteNumber(stream, m_x, m_y, m_width, m_height);

            base.Write(stream);
        }
    }
}
