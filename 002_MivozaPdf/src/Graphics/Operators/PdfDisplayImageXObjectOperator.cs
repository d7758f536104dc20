using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Pcl;
using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (Do) (DisplayXObject).
    /// </summary>
    public class PdfDisplayImageXObjectOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// The stream is filled only by the internal constructor; public construction leaves it
        /// null.
        /// </summary>
        private PdfCosStream m_imageStream;
        private PdfCosName m_imageID;
        private PdfVisualImage m_image;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfDisplayImageXObjectOperator()
            : base(PdfContentStreamOperatorType.DisplayXObject)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfDisplayImageXObjectOperator(PdfCosName imageID)
            : this(imageID, null)
        {
        }

        internal PdfDisplayImageXObjectOperator(PdfCosName imageID, PdfCosStream imageStream)
            : base(PdfContentStreamOperatorType.DisplayXObject)
        {
            m_imageID = imageID;
            m_imageStream = imageStream;
        }

        /// <summary>
        /// Gets or sets image XObject identifier.
        /// </summary>
        public PdfCosName ImageID
        {
            get { return m_imageID; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ImageID");
                }
                m_imageID = value;
            }
        }
        /// <summary>
        /// Gets image XObject image.
        /// </summary>
        public PdfVisualImage Image
        {
            get
            {
                if (m_image == null)
                {
                    // The decode happens once and the result is cached. The result with a null
                    // stream depends on DecodeImage.
                    m_image = PdfImageDecoder.DecodeImage(m_imageStream, false);
                }
                return m_image;
            }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            // Without an ID neither the name nor the opcode is written.
            if (m_imageID != null)
            {
                PdfTokenWriter.WriteText(stream, m_imageID.Value);
                stream.WriteByte((byte)' ');

                base.Write(stream);
            }
        }
    }
}
