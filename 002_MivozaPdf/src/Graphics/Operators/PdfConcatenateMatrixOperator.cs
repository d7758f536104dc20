using Mivoza.Pdf.Pcl;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
    /// Represents PDF content stream operator (cm) (Concatenate Path Matrix).
    /// </summary>
    public class PdfConcatenateMatrixOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// The six values form the PDF matrix [a b c d e f], where m11 and m22 scale, m12 and m21
        /// rotate or skew, and dx and dy translate.
        /// </summary>
        private double m_m11;
        private double m_m12;
        private double m_m21;
        private double m_m22;
        private double m_dx;
        private double m_dy;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfConcatenateMatrixOperator()
            : base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfConcatenateMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy)
            : base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
            // Fields default to zero in the parameterless constructor, which yields a degenerate
            // matrix; identity needs m11 = m22 = 1.
            m_m11 = m11;
            m_m12 = m12;
            m_m21 = m21;
            m_m22 = m22;
            m_dx = dx;
            m_dy = dy;
        }

        /// <summary>
        /// Gets or sets transformation matrix m11 value.
        /// </summary>
        public double M11
        {
            get { return m_m11; }
            set { m_m11 = value; }
        }
        /// <summary>
        /// Gets or sets transformation matrix m12 value.
        /// </summary>
        public double M12
        {
            get { return m_m12; }
            set { m_m12 = value; }
        }
        /// <summary>
        /// Gets or sets transformation matrix m21 value.
        /// </summary>
        public double M21
        {
            get { return m_m21; }
            set { m_m21 = value; }
        }
        /// <summary>
        /// Gets or sets transformation matrix m22 value.
        /// </summary>
        public double M22
        {
            get { return m_m22; }
            set { m_m22 = value; }
        }
        /// <summary>
        /// Gets or sets transformation matrix dx value.
        /// </summary>
        public double DX
        {
            get { return m_dx; }
            set { m_dx = value; }
        }
        /// <summary>
        /// Gets or sets transformation matrix dy value.
        /// </summary>
        public double DY
        {
            get { return m_dy; }
            set { m_dy = value; }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            // Written in array order a b c d e f, e.g. "1 0 0 1 72 72 cm" shifts by 72 units on
            // each axis. The opcode follows the operands.
            PdfTokenWriter.WriteNumber(stream, m_m11, m_m12, m_m21, m_m22, m_dx, m_dy);

            base.Write(stream);
        }
    }
}
