/*
 * An internal action that fills a /Rendition action dictionary. It exposes the media rendition
 * under /R, the screen annotation under /AN and the operation number under /OP.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf.Pcl
{
    internal class PdfRenditionAction : PdfAction
    {
        #region protected memebers

        protected PdfMediaRendition m_rendition;

        #endregion


        #region internal members

        /// <summary>
        /// Builds a /Type /Action, /S /Rendition dictionary with a new media rendition and
        /// operation 0, and removes /Next.
        /// </summary>
        internal PdfRenditionAction()
            : this(new PdfCosDictionaryContainer())
        {
            this.CosAction[PdfNames.Type] = PdfNames.Action;
            this.CosAction[PdfNames.S] = PdfNames.Rendition;

            this.Rendition = new PdfMediaRendition();
            this.Operation = 0;
            this.CosAction[PdfNames.Next] = null;
        }

        internal PdfRenditionAction(PdfCosDictionary cosMemory)
            : base(cosMemory)
        {
            // /R is used only when it is a PdfCosDictionaryContainer. Any other value leaves
            // m_rendition null.
            PdfCosDictionaryContainer cosRendition = cosMemory[PdfNames.R] as PdfCosDictionaryContainer;
            if (cosRendition != null)
            {
                m_rendition = new PdfMediaRendition(cosRendition);
            }
        }

        internal PdfMediaRendition Rendition
        {
            get
            {
                return m_rendition;
            }

            set
            {
                m_rendition = value;
                if (m_rendition != null)
                {
                    this.CosAction[PdfNames.R] = m_rendition.CosDictionary;
                }
                else
                {
                    this.CosAction[PdfNames.R] = null;
                }
            }
        }

        internal PdfScreenAnnotation ScreenAnnotation
        {
            set
            {
                // Writes the annotation's ProcessActivity value under /AN. The property has no
                // getter.
                this.CosAction[PdfNames.AN] = value.ProcessActivity;
            }
        }

        internal int Operation
        {
            get
            {
                // Returns 0 when /OP is absent.
                return this.CosAction.GetInt("/OP", 0);
            }
            set
            {
                this.CosAction[PdfNames.OP] = new PdfCosNumber(value);
            }
        }



        #endregion
    }
}
