using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the graphics of the page, on which you can draw text and graphics.
    /// </summary>
    public class PdfPageGraphics : PdfGraphics
    {
        #region Fields

        /// <summary>
        /// Both streams use IsGeneratedContent, and the Q stream is filled with " Q\n" once at
        /// construction. The GS stream is rewritten by SetPageClip.
        /// </summary>
        private PdfCosStream m_ContentGSStream;
        private PdfCosStream m_ContentQStream;

        #endregion

        #region Ctor

        internal PdfPageGraphics(PdfPage page)
            : base(page)
        {
            m_ContentGSStream = new PdfCosStream();
            m_ContentGSStream.InternalStream = new PdfBlockStream();
            m_ContentGSStream.IsGeneratedContent = true;

            m_ContentQStream = new PdfCosStream();
            m_ContentQStream.InternalStream = new PdfBlockStream();
            m_ContentQStream.IsGeneratedContent = true;

            // Writing " Q\n" here once pairs this stream with the " q\n" written into the GS
            // stream in SetPageClip.
            PdfTokenWriter.WriteText(m_ContentQStream.InternalStream, " Q\n");
        }

        #endregion

        #region Properties

        internal PdfCosStream ClipStream
        {
            get
            {
                return m_ContentGSStream;
            }

            set
            {
                m_ContentGSStream = value;
            }
        }

        internal PdfCosStream RestoreStream
        {
            get
            {
                return m_ContentQStream;
            }

            set
            {
                m_ContentQStream = value;
            }
        }

        #endregion

        #region Methods

        internal void SetPageClip(PdfStandardRectangle clipRectangle)
        {
            // Rewinding and truncating the stream replaces any earlier clip, so calling this
            // repeatedly never piles up q operators.
            m_ContentGSStream.InternalStream.Position = 0;
            m_ContentGSStream.InternalStream.SetLength(0);

            PdfTokenWriter.WriteText(m_ContentGSStream.InternalStream, " q\n");
            int rotation = ((PdfPage)graphicsContainer).Rotation;
            // The page rotation is passed along so the clip rectangle is applied in the rotated
            // page space.
            PdfContentStreamUtility.WriteRotation(m_ContentGSStream.InternalStream, clipRectangle.LLX, clipRectangle.LLY, clipRectangle.URX, clipRectangle.URY, rotation);
        }


        internal override void ResetContent()
        {
            ((PdfPage)graphicsContainer).EditedAfterParsing = false;
            ((PdfPage)graphicsContainer).SetGraphicsPosition(PdfPageGraphicsPosition.UnderExistingPageContent);
            ((PdfPage)graphicsContainer).Graphics = null;
            // This assumes Contents is a PdfCosArray; the cast throws if it is a single stream,
            // and a missing key gives null.
            PdfCosArray contentsArray = (PdfCosArray)graphicsContainer.ContentStreamContainer[PdfNames.Contents];
            contentsArray.Clear();

            PdfCosStream tempStream = new PdfCosStream();
            tempStream.InternalStream = new PdfBlockStream();
            tempStream.IsGeneratedContent = true;
            // After the page content is cleared, a single fresh stream becomes the drawing target.
            contentsArray.Add(tempStream);
            ContentStream = tempStream;
        }


        public void Compress()
        {
            // Only the current stream is flagged FlateDecode and encoded. A new empty stream is
            // then inserted right after it, so later drawing goes uncompressed into a separate
            // stream.
            ContentStream[PdfNames.Filter] = PdfNames.FlateDecode;
            ContentStream.InternalStream = StreamFilters.FlateEncode(ContentStream.InternalStream);

            PdfCosArray contentsArray = (PdfCosArray)graphicsContainer.ContentStreamContainer[PdfNames.Contents];
            // IndexOf returns -1 if ContentStream is not in Contents, and the insert then goes to
            // position 0.
            int index = contentsArray.IndexOf(ContentStream);

            ContentStream = new PdfCosStream();
            ContentStream.InternalStream = new PdfBlockStream();
            ContentStream.IsGeneratedContent = true;
            contentsArray.Insert(index + 1, ContentStream);
        }


        /// <summary>
        /// Declaring marked content with Optional Content Group.
        /// </summary>
        /// <param name="ocg">The optional content group.</param>
        public void BeginOptionalContentGroup(PdfOptionalContentGroup ocg)
        {
            PdfPage page = (PdfPage)graphicsContainer;

            // Optional content has to be registered in the document-level properties, so a page
            // without a document is refused.
            if (page.Document == null)
            {
                throw new InvalidOperationException("The page must be included in a document before creating optional content.");
            }

            PdfCosDictionary resourcesDictionary = (PdfCosDictionary)graphicsContainer.ContentStreamContainer[PdfNames.Resources];

            if (resourcesDictionary == null)
            {
                resourcesDictionary = new PdfCosDictionary();
                graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resourcesDictionary;
            }

            PdfCosDictionary propertiesDictionary = (PdfCosDictionary)resourcesDictionary[PdfNames.Properties];

            if (propertiesDictionary == null)
            {
                propertiesDictionary = new PdfCosDictionary();
                resourcesDictionary[PdfNames.Properties] = propertiesDictionary;
            }

            // The group is stored in /Resources /Properties under its resource name so that the
            // marked-content operator written below can refer to it.
            propertiesDictionary[ocg.ResourceKey] = ocg.CosDictionary;

            // add optional content groups to document

            page.Document.OptionalContentProperties.GroupList.Add(ocg);

            // The AllowAddRemoveItem flag is raised around the Add and lowered afterwards, and the
            // IndexOf check prevents a page from listing the same group twice.
            if (page.OptionalContentGroups.IndexOf(ocg) == -1)
            {
                page.OptionalContentGroups.AllowAddRemoveItem = true;
                page.OptionalContentGroups.Add(ocg);
                page.OptionalContentGroups.AllowAddRemoveItem = false;
            }

            PdfContentStreamUtility.BeginOptionalContent(ContentStream.InternalStream, ocg.ResourceKey);
        }


        /// <summary>
        /// Finalizing marked content with Optional Content Group.
        /// </summary>
        public void EndOptionalContentGroup()
        {
            // Every BeginOptionalContentGroup call should be matched by exactly one call to this
            // method, or the marked-content sections stay unbalanced.
            PdfContentStreamUtility.EndMarkedContent(ContentStream.InternalStream);
        }

        #endregion
    }
}
