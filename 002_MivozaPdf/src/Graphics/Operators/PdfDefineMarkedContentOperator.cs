using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (MP) (DefineMarkedContent).
    /// </summary>
    public class PdfDefineMarkedContentOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// The tag name is written ahead of MP; the setter refuses null, but the constructors
        /// accept it.
        /// </summary>
        private PdfCosName m_tag;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfDefineMarkedContentOperator()
            : base(PdfContentStreamOperatorType.DefineMarkedContent)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfDefineMarkedContentOperator(PdfCosName tag)
            : base(PdfContentStreamOperatorType.DefineMarkedContent)
        {
            m_tag = tag;
        }

        /// <summary>
        /// Gets or sets marked content operator tag.
        /// </summary>
        public PdfCosName Tag
        {
            get { return m_tag; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Tag");
                }
                m_tag = value;
            }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            // A null tag is skipped, which writes a bare MP with no operand.
            if (m_tag != null)
            {
                PdfTokenWriter.WriteText(stream, m_tag.Value);
                stream.WriteByte((byte)' ');
            }

            // Emits the opcode after the tag, e.g. "/Artifact MP".
            base.Write(stream);
        }
    }
}
