using Mivoza.Pdf.Pcl;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (TD) (MoveTextPositionSetLeading).
    /// </summary>
    public class PdfMoveTextPositionSetLeadingOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Same operands as Td, but a reader also sets leading to -ty.
        /// </summary>
        private double m_tx;
        private double m_ty;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfMoveTextPositionSetLeadingOperator()
            : base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfMoveTextPositionSetLeadingOperator(double tx, double ty)
            : base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
        {
            m_tx = tx;
            m_ty = ty;
        }

        /// <summary>
        /// Gets or sets amount to shift current text position in horizontal axes.
        /// </summary>
        public double TX
        {
            get { return m_tx; }
            set { m_tx = value; }
        }
        /// <summary>
        /// Gets or sets amount to shift current text position in vertical axes.
        /// </summary>
        public double TY
        {
            get { return m_ty; }
            set { m_ty = value; }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            // Writes "tx ty TD", e.g. "0 -14 TD" moves down and sets leading to 14.
            PdfTokenWriter.WriteNumber(stream, m_tx, m_ty);

            base.Write(stream);
        }
    }
}
