/*
 * Wraps a page's content as a form XObject. The constructor builds a fresh stream and gives it a
 * unique name, then LoadPageContents fills it from the page dictionary. It gathers the page's
 * Contents, uses the crop box (or the media box) as the bounding box, and builds a matrix that
 * turns that box by the page's Rotate value and moves it to the origin. The rotated width and
 * height are stored under custom keys on the stream, and Width and Height read them back.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a page content in a Portable Document Format (PDF).
    /// </summary>
    public class PdfPageContent : PdfFormXObject
    {
        #region Constructors

        internal PdfPageContent(PdfCosDictionary pageDictionary)
            : base(new PdfCosStream())
        {
            // Formatted as 32 upper-case hex digits with no hyphens, so each instance gets its own
            // form name.
            string uuid = Guid.NewGuid().ToString("N").ToUpperInvariant();
            this.ContentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
            this.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/PageContent_" + uuid);
            LoadPageContents(pageDictionary);
        }

        #endregion

        #region Private Implementation

        private void LoadPageContents(PdfCosDictionary input)
        {
            PdfCosArray sourceContents = null;
            PdfCosStream sourceContentsStream;
            // Contents may be a single stream, an array of streams, or absent; all three are
            // turned into an array below.
            object contentsObject = input[PdfNames.Contents];

            sourceContentsStream = contentsObject as PdfCosStream;
            if (sourceContentsStream == null)
            {
                sourceContents = contentsObject as PdfCosArray;
                if (sourceContents == null)
                {
                    sourceContents = new PdfCosArray();
                }
            }
            else
            {
                sourceContents = new PdfCosArray();
                sourceContents.Add(sourceContentsStream);
            }

            var mediaBox = input[PdfNames.MediaBox] as PdfCosArray;
            var cropBox = input[PdfNames.CropBox] as PdfCosArray;
            if (cropBox == null)
            {
                cropBox = mediaBox;
            }

            var targetStream = ContentStreamContainer as PdfCosStream;

            // Create external object wrapper around content stream to be rendered as content by pages dictionary
            targetStream[PdfNames.Type] = PdfNames.XObject;
            targetStream[PdfNames.Subtype] = PdfNames.Form;
            targetStream[PdfNames.BBox] = cropBox;

            // Several streams are joined in order from their decoded bytes, then compressed once
            // as a whole, so the result has a single FlateDecode filter.
            if (sourceContents.Length > 1)
            {
                targetStream.InternalStream = new PdfBlockStream();

                for (int i = 0; i < sourceContents.Length; i++)
                {
                    sourceContentsStream = sourceContents[i] as PdfCosStream;
                    sourceContentsStream.DecodedStream.WriteTo(targetStream.InternalStream);

                    // The space keeps the last token of one stream from running into the first
                    // token of the next.
                    targetStream.InternalStream.WriteByte((byte)' ');
                }

                targetStream.InternalStream = StreamFilters.FlateEncode(targetStream.InternalStream);
                targetStream[PdfNames.Filter] = PdfNames.FlateDecode;
            }
            else if (sourceContents.Length == 1 && sourceContents[0] is PdfCosStream)
            {
                // A single stream is shared as is, still encoded, so its Filter entry must be
                // copied with it or the bytes would be misread.
                targetStream.InternalStream = (sourceContents[0] as PdfCosStream).InternalStream;
                targetStream[PdfNames.Filter] = (sourceContents[0] as PdfCosStream)[PdfNames.Filter];
            }
            else
            {
                // No usable content stream: the form is left empty.
                targetStream.InternalStream = new PdfBlockStream();
            }

            // Resources are copied only when present, so the form can resolve the fonts and images
            // its operators name.
            var targetResources = input[PdfNames.Resources] as PdfCosDictionary;
            if (targetResources != null)
            {
                targetStream[PdfNames.Resources] = targetResources;
            }

            var left = cropBox.GetElementAsNumber(0); // left
            var bottom = cropBox.GetElementAsNumber(1); // bottom
            var right = cropBox.GetElementAsNumber(2); // right
            var top = cropBox.GetElementAsNumber(3); // top

            double[] bbox = new double[4];
            double[] matrix = null;

            bbox[0] = left;
            bbox[1] = bottom;
            bbox[2] = right;
            bbox[3] = top;

            // A missing Rotate entry gives 0, and any value not listed below falls into the same
            // branch as 0.
            int rotate = input.GetInt("/Rotate", 0);

            switch (rotate)
            {
                default:
                case 0:
                    {
                        targetStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(right - left));
                        targetStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(top - bottom));
                        // Only a shift: for a crop box of [10 20 622 812], the corner (10, 20)
                        // moves to (0, 0), and width and height are 612 and 792.
                        matrix = new double[6] { 1, 0, 0, 1, -left, -bottom };
                        break;
                    }
                case 90:
                case -270:
                    {
                        targetStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(top - bottom));
                        targetStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(right - left));
                        // Maps (x, y) to (y - bottom, right - x). For a crop box of [0 0 612 792],
                        // the corner (612, 792) goes to (792, 0) and (0, 0) goes to (0, 612), so
                        // the result is 792 wide and 612 high, matching the swapped size above.
                        matrix = new double[6] { 0, -1, 1, 0, -bottom, right };
                        break;
                    }
                case 180:
                case -180:
                    {
                        targetStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(right - left));
                        targetStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(top - bottom));
                        // Maps (x, y) to (right - x, top - y), so the upper right corner lands at
                        // the origin and the size is unchanged.
                        matrix = new double[6] { -1, 0, 0, -1, right, top };
                        break;
                    }
                case 270:
                case -90:
                    {
                        targetStream["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(top - bottom));
                        targetStream["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(right - left));
                        // Maps (x, y) to (top - y, x - left), turning the box the other way from
                        // the 90 case, with width and height swapped.
                        matrix = new double[6] { 0, 1, -1, 0, top, -left };
                        break;
                    }
            }

            // BBox keeps the untransformed crop box numbers, and Matrix carries the rotation and
            // shift that map them.
            targetStream[PdfNames.BBox] = new PdfCosArray(bbox);
            targetStream[PdfNames.Matrix] = new PdfCosArray(matrix);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public override double Width
        {
            // Reads the width stored by LoadPageContents, which is already swapped for a 90 or 270
            // rotation; it gives 0 if the key is missing.
            get { return ContentStreamContainer.GetNumber("/XFSPDF:SourceWidth", 0); }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public override double Height
        {
            get { return ContentStreamContainer.GetNumber("/XFSPDF:SourceHeight", 0); }
        }
        #endregion
    }
}
