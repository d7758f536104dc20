using Mivoza.Pdf.Pcl;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (Td) (MoveTextPosition).
    /// </summary>
    public class PdfMoveTextPositionOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Offsets are relative to the start of the current line, not absolute positions.
        /// </summary>
        private double m_tx;
        private double m_ty;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfMoveTextPositionOperator()
            : base(PdfContentStreamOperatorType.MoveTextPosition)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfMoveTextPositionOperator(double tx, double ty)
            : base(PdfContentStreamOperatorType.MoveTextPosition)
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
            // Writes "tx ty Td", e.g. "0 -14 Td" moves down one 14-unit line.
            PdfTokenWriter.WriteNumber(stream, m_tx, m_ty);

            base.Write(stream);
        }
    }
}
