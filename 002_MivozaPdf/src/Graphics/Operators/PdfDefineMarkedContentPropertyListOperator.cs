using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (DP) (DefineMarkedContentPropertyList).
    /// </summary>
    public class PdfDefineMarkedContentPropertyListOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Tag and properties are both operands of DP and are written in that order before the
        /// opcode.
        /// </summary>
        private PdfCosName m_tag;
        private PdfCosObject m_properties;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfDefineMarkedContentPropertyListOperator()
            : base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfDefineMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
            : base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
        {
            m_tag = tag;
            m_properties = properties;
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
        /// Gets or sets marked content operator properties.
        /// </summary>
        public PdfCosObject Properties
        {
            get { return m_properties; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Properties");
                }
                // Only a name or a dictionary is accepted; the constructor stores its argument
                // without this check.
                if (value.Type != PdfCosObjectType.Name && value.Type != PdfCosObjectType.Dictionary)
                {
                    throw new ArgumentOutOfRangeException("Properties", "Properties must be either a COS name or a COS dictionary.");
                }
                m_properties = value;
            }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            // Each missing operand is skipped, so the output can lack operands that DP requires.
            if (m_tag != null)
            {
                PdfTokenWriter.WriteText(stream, m_tag.Value);
                stream.WriteByte((byte)' ');
            }

            if (m_properties != null)
            {
                // The dictionary is written inline through a temporary writer on the same stream.
                PdfWriteContext functionStream = new PdfWriteContext(0, stream, new PdfNullSecurityHandler(), false);
                m_properties.WriteTo(functionStream, 0);
                stream.WriteByte((byte)' ');
            }

            // Result looks like "/Tag /Prop DP" or "/Tag <<...>> DP".
            base.Write(stream);
        }
    }
}
