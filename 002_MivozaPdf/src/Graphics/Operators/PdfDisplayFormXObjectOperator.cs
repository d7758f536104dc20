/*
 * Writes a Do operator that names an XObject and, when asked, resolves that name to a form object
 * through the resources of the operator's container. The name is the only thing written; Write
 * never reads the FormXObject property, which serves only for lookup.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents PDF content stream operator (Do) (DisplayXObject).
    /// </summary>
    public class PdfDisplayFormXObjectOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// The resource name; Write emits nothing while it is null.
        /// </summary>
        private PdfCosName m_formXObjectID;
        /// <summary>
        /// Holds the cached result of the resource lookup, or a value assigned through the setter.
        /// </summary>
        private PdfFormXObject m_formXObject;

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfDisplayFormXObjectOperator()
            : base(PdfContentStreamOperatorType.DisplayXObject)
        {
        }

        /// <summary>
        /// Creates PdfContentStreamOperator instance.
        /// </summary>
        public PdfDisplayFormXObjectOperator(PdfCosName formXObjectID)
            : base(PdfContentStreamOperatorType.DisplayXObject)
        {
            m_formXObjectID = formXObjectID;
        }

        /// <summary>
        /// Gets or sets form XObject identifier.
        /// </summary>
        public PdfCosName FormXObjectID
        {
            get { return m_formXObjectID; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FormXObjectID");
                }
                m_formXObjectID = value;
            }
        }

        /// <summary>
        /// Gets or sets PdfFormXObject instance.
        /// </summary>
        public PdfFormXObject FormXObject
        {
            get
            {
                if (m_formXObject == null)
                {
                    // Requires Context to be set. The lookup goes from the container to its
                    // Resources dictionary, then the XObject dictionary, then the entry under this
                    // name, and stops at the first step that is missing or of the wrong type.
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary xObject = resources[PdfNames.XObject] as PdfCosDictionary;
                        if (xObject != null)
                        {
                            PdfCosStream formXObject = xObject[m_formXObjectID] as PdfCosStream;
                            if (formXObject != null)
                            {
                                // Only a stream entry is wrapped; when any step fails the field
                                // stays null, so the next read repeats the whole lookup.
                                m_formXObject = new PdfFormXObject(formXObject);
                            }
                        }
                    }
                }

                return m_formXObject;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FormXObject");
                }
                // Assigning an object does not change FormXObjectID, so the written name may refer
                // to a different resource than the object held here.
                m_formXObject = value;
            }
        }

        /// <summary>
        /// Used internally by library and not intended to be called by user. Writes operator instance to PDF stream.
        /// </summary>
        internal override void Write(Stream stream)
        {
            if (m_formXObjectID != null)
            {
                PdfTokenWriter.WriteText(stream, m_formXObjectID.Value);
                stream.WriteByte((byte)' ');

                base.Write(stream);
            }
        }
    }
}
