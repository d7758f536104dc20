using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (BDC) (BeginMarkedContent).
    /// </summary>
    public class PdfBeginMarkedContentPropertyListOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Tag and properties are both operands of BDC and are written in that order before the
        /// opcode.
        /// </summary>
        private PdfCosName m_tag;
        private PdfCosObject m_properties;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfBeginMarkedContentPropertyListOperator()
            : base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfBeginMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
            : base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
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
                // PDF allows only a resource name or an inline dictionary here; the constructor
                // bypasses this check.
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
            // Each missing operand is skipped silently, so the output can lack operands that BDC
            // requires.
            if (m_tag != null)
            {
                PdfTokenWriter.WriteText(stream, m_tag.Value);
                stream.WriteByte((byte)' ');
            }

            if (m_properties != null)
            {
                // Properties go through the common object serializer, so a dictionary is written
                // inline rather than by reference.
                PdfWriteContext functionStream = new PdfWriteContext(0, stream, new PdfNullSecurityHandler(), false);
                m_properties.WriteTo(functionStream, 0);
                stream.WriteByte((byte)' ');
            }

            // Result looks like "/Span /MC0 BDC" or "/Span <<...>> BDC".
            base.Write(stream);
        }
    }
}
