/*
 * Serializes an inline image: the image dictionary entries are written one per line between the BI
 * and ID keywords, followed by the raw sample bytes and EI. Write emits the whole BI to EI block
 * itself instead of calling the base writer, so the table entry for BeginImageData is not used
 * when writing. When no dictionary is set, nothing at all is written.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (BI) (BeginImageData) and (ID) (ImageData).
    /// </summary>
    public class PdfBeginImageDataOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Null means the operator writes nothing; the setter refuses null, so only the
        /// parameterless constructor or a null constructor argument leaves it empty.
        /// </summary>
        private PdfCosDictionary m_imageDictionary;
        private byte[] m_imageData;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfBeginImageDataOperator()
            : base(PdfContentStreamOperatorType.BeginImageData)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfBeginImageDataOperator(PdfCosDictionary imageDictionary, byte[] imageData)
            : base(PdfContentStreamOperatorType.BeginImageData)
        {
            // Both values are stored as given, with no null check, unlike the ImageDictionary
            // setter.
            m_imageDictionary = imageDictionary;
            m_imageData = imageData;
        }

        /// <summary>
        /// Gets or sets inline image dictionary.
        /// </summary>
        public PdfCosDictionary ImageDictionary
        {
            get { return m_imageDictionary; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ImageDictionary");
                }
                m_imageDictionary = value;
            }
        }
        /// <summary>
        /// Gets or sets inline image data.
        /// </summary>
        public byte[] ImageData
        {
            get { return m_imageData; }
            set { m_imageData = value; }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            if (m_imageDictionary != null)
            {
                PdfTokenWriter.WriteText(stream, "BI\n");

                // One context wraps the target stream and is reused for every value in the loop
                // that is not written as a reference.
                PdfWriteContext functionStream = new PdfWriteContext(0, stream, new PdfNullSecurityHandler(), false);

                foreach (KeyValuePair<PdfCosName, PdfCosObject> item in m_imageDictionary.Items)
                {
                    PdfTokenWriter.WriteText(stream, item.Key.Value);
                    stream.WriteByte((byte)' ');

                    // Values that are dictionary containers are written as a reference by object
                    // number rather than inline.
                    PdfCosDictionaryContainer itemObjectReference = item.Value as PdfCosDictionaryContainer;
                    if (itemObjectReference != null)
                    {
                        PdfTokenWriter.WriteInteger(stream, itemObjectReference.ObjectNumber);
                        PdfTokenWriter.WriteText(stream, "0 R");
                    }
                    else
                    {
                        item.Value.WriteTo(functionStream, 0);
                    }

                    stream.WriteByte((byte)'\n');
                }

                PdfTokenWriter.WriteText(stream, "ID\n");

                // The bytes are copied as they are, with no encoding; ImageData must be set
                // whenever a dictionary is, because its Length is read here.
                stream.Write(m_imageData, 0, m_imageData.Length);

                // The newline separates the binary data from the EI keyword.
                stream.WriteByte((byte)'\n');

                PdfTokenWriter.WriteText(stream, "EI\n");
            }
        }
    }
}
