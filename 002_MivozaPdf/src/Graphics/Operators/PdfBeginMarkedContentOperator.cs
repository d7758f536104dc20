using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (BMC) (BeginMarkedContent).
    /// </summary>
    public class PdfBeginMarkedContentOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// The tag name is written ahead of BMC; the setter refuses null, but the constructors
        /// accept it.
        /// </summary>
        private PdfCosName m_tag;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfBeginMarkedContentOperator()
            : base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfBeginMarkedContentOperator(PdfCosName tag)
            : base(PdfContentStreamOperatorType.BeginMarkedContent)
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
            // A null tag from a constructor is skipped, which writes a bare BMC with no operand.
            if (m_tag != null)
            {
                PdfTokenWriter.WriteText(stream, m_tag.Value);
                stream.WriteByte((byte)' ');
            }

            // Emits the opcode after the tag, e.g. "/Span BMC".
            base.Write(stream);
        }
    }
}
