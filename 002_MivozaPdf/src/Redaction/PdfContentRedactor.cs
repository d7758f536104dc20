using System.Collections.Generic;
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf.Redaction
{
    /// <summary>
    /// Represents the redactor of the page contents.
    /// </summary>
    public class PdfContentRedactor
    {
        private PdfPage page;
        private List<PdfStandardRectangle> redactionRectangles;
        private List<PdfColor> redactionColors;
        private List<PdfContentRedactType> redactionTypes;
        /// <summary>
        /// While true, RedactArea only collects areas; ApplyRedaction later applies them and resets
        /// this flag.
        /// </summary>
        private bool isRedactionStarted;

        /// <summary>
        /// Initializes new instance of PdfContentRedactor object.
        /// </summary>
        /// <param name="page">The page to redact.</param>
        public PdfContentRedactor(PdfPage page)
        {
            this.page = page;
            isRedactionStarted = false;
            redactionRectangles = new List<PdfStandardRectangle>();
            redactionColors = new List<PdfColor>();
            redactionTypes = new List<PdfContentRedactType>();
        }

        /// <summary>
        /// Begins a batch redaction. The areas added after this call are collected
        /// and redacted together when ApplyRedaction is called.
        /// </summary>
        public void BeginRedaction()
        {
            isRedactionStarted = true;
        }

        /// <summary>
        /// Applies the redaction for all the areas collected since BeginRedaction was called.
        /// </summary>
        public void ApplyRedaction()
        {
            // Both a missing BeginRedaction and an empty batch throw, so ApplyRedaction never runs
            // a pass with nothing to remove.
            if (!isRedactionStarted || redactionRectangles.Count == 0)
            {
                throw new InvalidOperationException("Redaction has not been initialized or no redaction areas have been created.");
            }
            ApplyRedactionAreas(redactionRectangles, redactionColors, redactionTypes);
            // The collected lists are not cleared here; the next RedactArea call outside a batch
            // clears them before adding its area.
            isRedactionStarted = false;
        }

        /// <summary>
        /// Redacts the area on the page.
        /// </summary>
        /// <param name="redactionArea">The area to redact.</param>
        public void RedactArea(PdfVisualRectangle redactionArea)
        {
            RedactArea(redactionArea, (PdfColor)null);
        }

        /// <summary>
        /// Redacts the area and fills the area with the color specified.
        /// </summary>
        /// <param name="redactionArea">The area to redact.</param>
        /// <param name="redactionColor">The color used to fill the area, or null to leave it unfilled.</param>
        public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor)
        {
            RedactArea(redactionArea, redactionColor, PdfContentRedactType.Text | PdfContentRedactType.Image);
        }

        /// <summary>
        /// Redacts the area and fills the area with color specified.
        /// </summary>
        /// <param name="redactionArea">The area to redact.</param>
        /// <param name="redactionColor">The color used to fill the area, or null to leave it unfilled.</param>
        /// <param name="contentRedactType">The types of content to remove from the area.</param>
        public void RedactArea(PdfVisualRectangle redactionArea, PdfColor redactionColor, PdfContentRedactType contentRedactType)
        {
            // Outside a batch the lists hold only this one area, so any areas left from an earlier
            // batch are dropped and not applied again.
            if (!isRedactionStarted)
            {
                redactionRectangles.Clear();
                redactionColors.Clear();
                redactionTypes.Clear();
            }
            // Converts the visible-page rectangle to the page's standard coordinates;
            // ApplyRedactionAreas converts back with ToVisualRectangle only for painting.
            PdfStandardRectangle redactionRectangle = PdfPageUtility.ToStandardRectangle(redactionArea, page);
            // The three lists grow together, one entry per area, so their indexes stay aligned.
            redactionRectangles.Add(redactionRectangle);
            redactionColors.Add(redactionColor);
            redactionTypes.Add(contentRedactType);
            if (!isRedactionStarted)
            {
                ApplyRedactionAreas(redactionRectangles, redactionColors, redactionTypes);
            }
        }

        /// <summary>
        /// Redacts the areas of all redaction annotations on the page.
        /// </summary>
        public void RedactAnnotations()
        {
            List<PdfStandardRectangle> list1 = new List<PdfStandardRectangle>();
            List<PdfColor> list2 = new List<PdfColor>();
            List<PdfContentRedactType> list3 = new List<PdfContentRedactType>();
            List<PdfRedactionAnnotation> redactionAnnotations = new List<PdfRedactionAnnotation>();

            for (int i = 0; i < page.Annotations.Count; i++)
            {
                PdfRedactionAnnotation redactionAnnotation = page.Annotations[i] as PdfRedactionAnnotation;

                if (redactionAnnotation != null)
                {
                    // A null colour means no fill rectangle is painted; the annotation's own
                    // appearance is drawn afterwards instead.
                    list1.Add(redactionAnnotation.Rectangle);
                    list2.Add(null);
                    list3.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);
                    redactionAnnotations.Add(redactionAnnotation);
                }
            }
            ApplyRedactionAreas(list1, list2, list3);

            // Appearances are drawn only after content removal, so the removal pass cannot strip
            // what is drawn here.
            for (int i = 0; i < redactionAnnotations.Count; i++)
            {
                PdfCosStream stream = redactionAnnotations[i].FormatTextFile();
                PdfFormXObject formObject = new PdfFormXObject(stream);
                PdfVisualRectangle visualRectangle = redactionAnnotations[i].VisualRectangle;
                page.Graphics.DrawFormXObject(formObject, visualRectangle.Left, visualRectangle.Top, visualRectangle.Width, visualRectangle.Height);
            }
        }

        /// <summary>
        /// Redacts the annotation.
        /// </summary>
        /// <param name="redactionAnnotation">The redaction annotation to redact.</param>
        public void RedactAnnotation(PdfRedactionAnnotation redactionAnnotation)
        {
            if (redactionAnnotation == null)
            {
                throw new ArgumentNullException("redactionAnnotation");
            }
            // Rejecting other pages keeps the annotation's rectangle in this page's coordinates
            // and its appearance drawn on this page.
            if (redactionAnnotation.Page != page)
            {
                throw new ArgumentException("The redaction annotation does not belong to current page.");
            }
            List<PdfStandardRectangle> list1 = new List<PdfStandardRectangle>();
            list1.Add(redactionAnnotation.Rectangle);
            List<PdfColor> list2 = new List<PdfColor>();
            list2.Add(null);
            List<PdfContentRedactType> list3 = new List<PdfContentRedactType>();
            list3.Add(PdfContentRedactType.Text | PdfContentRedactType.Image);
            ApplyRedactionAreas(list1, list2, list3);

            PdfCosStream stream = redactionAnnotation.FormatTextFile();
            PdfFormXObject formObject = new PdfFormXObject(stream);
            PdfVisualRectangle visualRectangle = redactionAnnotation.VisualRectangle;
            page.Graphics.DrawFormXObject(formObject, visualRectangle.Left, visualRectangle.Top, visualRectangle.Width, visualRectangle.Height);
        }

        /// <summary>
        /// The three lists must be the same length and index-aligned. Content is rewritten when
        /// the page's Contents is an array or a single stream; the colour fills are drawn in every case.
        /// </summary>
        private void ApplyRedactionAreas(List<PdfStandardRectangle> rectangles, List<PdfColor> colors, List<PdfContentRedactType> types)
        {
            PdfCosArray contentsArray = page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            PdfCosStream singleContents = page.ContentStreamContainer[PdfNames.Contents] as PdfCosStream;

            if (contentsArray != null || singleContents != null)
            {
                RedactionContentParser contentParser = new RedactionContentParser();
                RedactionScope context = new RedactionScope(page.ContentStreamContainer);
                context.RedactionRectangles.AddRange(rectangles);
                context.RedactionTypes.AddRange(types);
                contentParser.Context = context;
                PdfBlockStream stream = new PdfBlockStream();
                int pos = 0;
                int start = -1;
                int count = 0;
                // merge all streams
                do
                {
                    // Non-stream entries are skipped and left in place.
                    PdfCosStream contentStream = contentsArray != null ? contentsArray[pos] as PdfCosStream : singleContents;

                    if (contentStream != null)
                    {
                        // Consecutive streams with IsGeneratedContent false are concatenated, so an
                        // operator sequence spanning several streams is parsed as a whole. Start
                        // records the first one.
                        if (contentStream.IsGeneratedContent == false && contentsArray != null)
                        {
                            if (start == -1)
                            {
                                start = pos;
                            }
                            contentStream.DecodedStream.WriteTo(stream);
                            count++;
                        }
                        else
                        {
                            // An IsGeneratedContent stream first flushes the pending merged run: the run's
                            // streams are replaced by a single new Flate-compressed stream at
                            // start.
                            if (stream.Position > 0)
                            {
                                stream.Position = 0;
                                contentParser.OutputStream = new PdfBlockStream();
                                contentParser.ParseContent(stream, true, true);
                                contentParser.OutputStream.Position = 0;

                                PdfCosStream mergedStream = new PdfCosStream();
                                mergedStream[PdfNames.Filter] = PdfNames.FlateDecode;
                                mergedStream.InternalStream = StreamFilters.FlateEncode(contentParser.OutputStream);

                                // Removing at start each time works because the run is contiguous.
                                // Example: start 1, count 3 removes entries 1, 2, 3 and inserts
                                // the new stream at 1.
                                for (; count > 0; count--)
                                {
                                    contentsArray.RemoveAt(start);
                                }

                                // The array shrinks by count minus one. Pos is moved back to the
                                // split stream, which now follows the inserted stream.
                                contentsArray.Insert(start, mergedStream);
                                pos = start + 1;
                                start = -1;
                                stream.SetLength(0);
                            }
                            {
                                // The split stream itself is then rewritten in place. It is
                                // recompressed only if it already had a Filter; otherwise it stays
                                // uncompressed.
                                contentParser.OutputStream = new PdfBlockStream();
                                contentParser.ParseContent(contentStream.DecodedStream, true, true);
                                contentParser.OutputStream.Position = 0;

                                if (contentStream[PdfNames.Filter] != null)
                                {
                                    contentStream.InternalStream = StreamFilters.FlateEncode(contentParser.OutputStream);
                                }
                                else
                                {
                                    contentStream.InternalStream = contentParser.OutputStream;
                                }
                            }
                        }
                    }
                    // A merged run still pending when the loop ends is flushed after the
                    // loop.
                    pos++;
                }
                while (pos < (contentsArray != null ? contentsArray.Length : 1));

                if (stream.Position > 0)
                {
                    stream.Position = 0;
                    contentParser.OutputStream = new PdfBlockStream();
                    contentParser.ParseContent(stream, true, true);
                    contentParser.OutputStream.Position = 0;

                    PdfCosStream mergedStream = new PdfCosStream();
                    mergedStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    mergedStream.InternalStream = StreamFilters.FlateEncode(contentParser.OutputStream);

                    for (; count > 0; count--)
                    {
                        contentsArray.RemoveAt(start);
                    }
                    contentsArray.Insert(start, mergedStream);
                }
            }

            // Fills are painted after content removal, so the parser never sees them. Brush is
            // reused; only its colour changes.
            PdfBrush brush = new PdfBrush();
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (colors[i] != null)
                {
                    PdfVisualRectangle redactionArea = PdfPageUtility.ToVisualRectangle(rectangles[i], page);
                    brush.Color = colors[i];
                    page.Graphics.DrawRectangle(brush, redactionArea.Left, redactionArea.Top, redactionArea.Width, redactionArea.Height);
                }
            }
        }
    }
}
