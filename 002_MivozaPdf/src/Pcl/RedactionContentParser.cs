/*
 * Rewrites a content stream while parsing it, so that text, images and form XObjects under
 * redaction rectangles are removed or masked, and other operators are copied through byte for
 * byte. HandleOperator receives each parsed operator. Most operators go to the base parser and are
 * then copied from the source stream between operatorStartIndex and operatorEndIndex. TJ arrays
 * are rebuilt by WriteRedactedTextArray, and Do operators trigger RedactImage or RedactFormXObject
 * before being written again. Text rewriting rests on RedactEncodedString, which replaces each
 * redacted run of glyphs with a negative TJ number computed from the run's width, while image and
 * form streams are edited in place and re-encoded.
 */
namespace Mivoza.Pdf.Pcl
{
    using System;
    using System.Collections.Generic;

    using Mivoza.Pdf;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Filters;
    using Mivoza.Pdf.Imaging;
    using Mivoza.Pdf.Content;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Redaction;
    using Mivoza.Pdf.Graphics.Operators;
        
    /// <summary>
    /// This scope is derived from common scope and contains additional information about objects in the list.
    /// </summary>
    internal class RedactionContentParser : StyledTextContentParser
    {
        /// <summary>
        /// Scratch buffer for copying an operator's original bytes to the output; copies longer
        /// than 16384 bytes take several passes.
        /// </summary>
        private byte[] copyBuffer = new byte[16384];
        /// <summary>
        /// Receives the rewritten content; each constructor creates a stream, and RedactFormXObject
        /// replaces a child parser's stream through OutputStream before parsing.
        /// </summary>
        private PdfBlockStream outputStream;

        /// <summary>
        /// Creates a new instance of the RedactionContentParser class.
        /// </summary>
        internal RedactionContentParser()
        {
            outputStream = new PdfBlockStream();
        }

        /// <summary>
        /// Starts from a given graphics state, which RedactFormXObject uses to carry the caller's
        /// CTM, multiplied by the form's /Matrix when present, into the form's content.
        /// </summary>
        internal RedactionContentParser(PdfGraphicsState initialGraphicsState) : base(initialGraphicsState)
        {
            outputStream = new PdfBlockStream();
        }

        /// <summary>
        /// Gets or sets the rebuild node.
        /// </summary>
        /// <value>The rebuild node.</value>
        internal PdfBlockStream OutputStream
        {
            get
            {
                return outputStream;
            }
            set
            {
                outputStream = value;
            }
        }

        /// <summary>
        /// Processes a content stream operator and writes it, redacted where needed, to the output stream.
        /// </summary>
        /// <param name="op">Operator type.</param>
        /// <param name="doubleOperands">An array of real operands.</param>
        /// <param name="objectOperands">List of all operands.</param>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Byte length of the current operator in the source stream, from the base parser's
            // start and end indexes; only the final else branch uses it.
            long contentLength = operatorEndIndex - operatorStartIndex;

            // No bytes are copied in this branch, so anything these operators add to the output is
            // written by the AddTextFragment override below when the base handling calls it.
            if (op == PdfContentStreamOperatorType.ShowText
                || op == PdfContentStreamOperatorType.ShowText3
                || op == PdfContentStreamOperatorType.ShowText4)
            {
                base.HandleOperator(op, doubleOperands, objectOperands);
            }
            else if (op == PdfContentStreamOperatorType.ShowText2)
            {
                // The TJ operand array is rebuilt rather than copied, and base.HandleOperator is
                // not called for it; the top of the graphics-state stack supplies the font and
                // size for glyph layout.
                this.WriteRedactedTextArray(graphicsState.Peek(), context as TextExtractionContext, objectOperands[0] as PdfCosArray);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject) 
            {
                // The Do operand names an XObject, which is looked up in the current context's
                // resource dictionary.
                TextExtractionContext array = context as TextExtractionContext;
                PdfCosDictionary origin = array.Resources;
                PdfCosName start = objectOperands[0] as PdfCosName;
                PdfCosStream end = FindXObjectInResources(origin, start);

                // When the name does not resolve, or the subtype is neither /Image nor /Form,
                // nothing is written and the Do operator is absent from the output.
                if (end != null)
                {
                    string codeToCheck = end.GetString("/Subtype", "");

                    if (codeToCheck == "/Image")
                    {
                        // The image stream is changed in place, so the same name can be written
                        // back with Do.
                        RedactImage(graphicsState.Peek(), context as RedactionScope, end);
                        PdfTokenWriter.WriteText(outputStream, start.Value + " Do\n");
                    }
                    else if (codeToCheck == "/Form")
                    {
                        // The form's stream is replaced by its redacted content before the same Do
                        // is written.
                        RedactFormXObject(graphicsState.Peek(), context as RedactionScope, end);
                        PdfTokenWriter.WriteText(outputStream, start.Value + " Do\n");
                    }
                }
            }
            else
            {
                // The base class processes the operator first. The stream is then rewound to the
                // operator's first byte, wherever parsing left it, and the original text is copied
                // unchanged.
                base.HandleOperator(op, doubleOperands, objectOperands);

                objectParser.Stream.Position = operatorStartIndex;              
                
                // Example: an operator spanning 40000 bytes is copied in passes of 16384, 16384
                // and 7232 bytes, each pass subtracting the count Read returned.
                while (contentLength > 0)
                {
                    int badgeCorners = (int)Math.Min(contentLength, copyBuffer.Length);
                    
                    badgeCorners = objectParser.Stream.Read(copyBuffer, 0, badgeCorners);
                    outputStream.Write(copyBuffer, 0, badgeCorners);

                    contentLength -= badgeCorners;
                }
            }
        }
        
        /// <summary>
        /// Called from HandleOperator method when it finds out shows text that had been previously marked for redaction.
        /// </summary>
        /// <param name="graphicsState">Current graphics state.</param>
        /// <param name="scope">Current scope.</param>
        /// <param name="encodedString">Underlying text.</param>
        /// <param name="imageRedact">Parent operator.</param>
        protected internal override void AddTextFragment(PdfGraphicsState graphicsState, TextExtractionContext scope, PdfCosString encodedString, PdfContentStreamOperatorType imageRedact)
        {
            // Offset 0 is passed because a single string has no preceding TJ number. A null
            // result, meaning nothing was redacted or the font could not be decoded, keeps the
            // original operator.
            PdfCosArray arrayToWrite = RedactEncodedString(graphicsState, scope, encodedString, 0);
            
            if (arrayToWrite != null)
            {
                // A non-null result is written as a TJ array, so the operator becomes TJ whatever
                // operator showed the text.
                PdfWriteContext stream = new PdfWriteContext(0, outputStream, new PdfNullSecurityHandler(), false);

                arrayToWrite.WriteTo(stream, 0);

                PdfTokenWriter.WriteText(outputStream, "TJ\n");
            }
            else
            {
                // The same chunked verbatim copy as in HandleOperator, restarting at the
                // operator's first byte.
                objectParser.Stream.Position = operatorStartIndex;
                long contentLength = operatorEndIndex - operatorStartIndex;

                while (contentLength > 0)
                {
                    int badgeCorners = (int)Math.Min(contentLength, copyBuffer.Length);

                    badgeCorners = objectParser.Stream.Read(copyBuffer, 0, badgeCorners);
                    outputStream.Write(copyBuffer, 0, badgeCorners);

                    contentLength -= badgeCorners;
                }
            }
        }
        
        /// <summary>
        /// Writes a TJ operator which add text redact glyphs if they had been marked.
        /// </summary>
        /// <param name="graphicsState">Current graphics state.</param>
        /// <param name="scope">The object where processing takes place.</param>
        /// <param name="encodedStringsArray">Text operands.</param>
        private void WriteRedactedTextArray(PdfGraphicsState graphicsState, TextExtractionContext scope, PdfCosArray encodedStringsArray)
        {
            // A leading newline separates the rebuilt array from whatever was written before it.
            PdfTokenWriter.WriteText(outputStream, "\n");

            PdfCosArray resultArray = new PdfCosArray();
            // Holds the most recent number seen in the TJ array, passed as the adjustment for the
            // next string; it is not reset after use, so a later string keeps the last value seen.
            double parent_count = 0;

            for (int idx = 0; idx < encodedStringsArray.Length; idx++)
            {
                PdfCosString encodedString = encodedStringsArray[idx] as PdfCosString;

                // A redacted string is spliced in as its pieces, which are kept strings and
                // negative offsets; an unaffected string is kept whole.
                if (encodedString != null)
                {
                    PdfCosArray tmpResult = this.RedactEncodedString(graphicsState, scope, encodedString, parent_count);

                    if (tmpResult != null)
                    {
                        for (int i = 0; i < tmpResult.Length; i++)
                        {
                            resultArray.Add(tmpResult[i]);
                        }
                    }
                    else
                    {
                        resultArray.Add(encodedString);
                    }
                }
                else
                {
                    // Non-string elements such as spacing numbers stay in their place in the
                    // array.
                    resultArray.Add(encodedStringsArray[idx]);

                    PdfCosNumber number = encodedStringsArray[idx] as PdfCosNumber;
                    if (number != null)
                    {
                        parent_count = number.Value;
                    }
                }
            }

            PdfWriteContext stream = new PdfWriteContext(0, outputStream, new PdfNullSecurityHandler(), false);

            resultArray.WriteTo(stream, 0);

            PdfTokenWriter.WriteText(outputStream, "TJ\n");
        }

        /// <summary>
        /// Forms encoded string array basing on encoded string which should be redacted. 
        /// </summary>
        /// <param name="graphicsState">Current graphics state.</param>
        /// <param name="scope">The object where processing takes place.</param>
        /// <param name="encodedString">Encoded string operand which should be redacted</param>
        /// <returns>Encoded strings array.</returns>
        private PdfCosArray RedactEncodedString(PdfGraphicsState graphicsState, TextExtractionContext scope, PdfCosString encodedString, double adjustment)
        {
            // Stays null, which callers treat as "keep the original", when the font has no decoder
            // or metrics in the scope, or when no glyph falls in a text redaction rectangle.
            PdfCosArray newStringArrayToWrite = null;

            byte[] codes = encodedString.BinaryValue;
                    
            // The rectangle loop reads RedactionRectangles and RedactionTypes from this cast, so
            // the context is expected to be a RedactionScope.
            RedactionScope renderingScope = scope as RedactionScope;

            if (scope.FontDecoders.ContainsKey(graphicsState.FontDictionary))
            {
                PdfFontDecoder textFont = scope.FontDecoders[graphicsState.FontDictionary];

                // The decoded glyphs keep their codes and byte counts, which are needed to
                // re-encode the parts that are kept.
                List<PdfTextGlyph> glyphs = textFont.DecodeGlyphs(codes);
                for (int i = 0; i < glyphs.Count; i++)
                {
                    // Every glyph's first corner X starts at the preceding TJ number before the
                    // fragment is laid out.
                    glyphs[i].GlyphCorners[0].X = adjustment;
                }
                PdfTextFragment fragment = new PdfTextFragment();
                fragment.FontSize = graphicsState.FontSize;
                fragment.Glyphs = new PdfTextGlyphCollection(glyphs);

                if (scope.FontMetrics.ContainsKey(graphicsState.FontDictionary))
                {
                    PdfFontMetrics metrics = scope.FontMetrics[graphicsState.FontDictionary];

                    // Layout uses the current graphics state and the font metrics; the corners and
                    // widths tested below are read from the glyph objects after this call.
                    ComputeGlyphLayout(fragment, graphicsState, metrics, null);

                    // Iterates backwards so that RemoveAt does not shift the entries still to be
                    // checked; the entries removed have code 0 and text " ".
                    for (int i = fragment.Glyphs.Count - 1; i >= 0; i--)
                    {
                        if (fragment.Glyphs[i].Code == 0 && fragment.Glyphs[i].Text == " ")
                        {
                            fragment.Glyphs.RemoveAt(i);
                        }
                    }

                    // A flat list of (start index, run length) pairs for consecutive redacted
                    // glyphs. Example: hits at glyphs 2, 3, 4 and 7 give [2, 3, 7, 1].
                    List<int> texts = new List<int>();

                    for (int idx = 0; idx < glyphs.Count; idx++)
                    {
                        for (int idx2 = 0; idx2 < renderingScope.RedactionRectangles.Count; idx2++)
                        {
                            // Only rectangles whose type includes Text count, and RedactionTypes
                            // is indexed in step with RedactionRectangles.
                            if ((renderingScope.RedactionTypes[idx2] & PdfContentRedactType.Text) != 0 &&
                              PdfContentStreamUtility.IntersectsPolygon(renderingScope.RedactionRectangles[idx2], glyphs[idx].GlyphCorners))
                            {
                                if (texts.Count == 0)
                                {
                                    texts.Add(idx);
                                    texts.Add(1);
                                }
                                else
                                {
                                    int lastContentsSize = texts.Count;

                                    // A glyph that directly follows the last run lengthens it;
                                    // otherwise a new pair starts.
                                    if (texts[lastContentsSize - 2] + texts[lastContentsSize - 1] == idx)
                                    {
                                        texts[lastContentsSize - 1]++;
                                    }
                                    else
                                    {
                                        texts.Add(idx);
                                        texts.Add(1);
                                    }
                                }

                                // One matching rectangle is enough, so each glyph is counted at
                                // most once.
                                break;
                            }
                        }
                    }

                    if (texts.Count > 0)
                    {
                        newStringArrayToWrite = new PdfCosArray();

                        PdfCosString charactersKeywordsPosition = null;
                        List<byte> logEntry = new List<byte>();
                        double width = 0;
                        int startIdx = 0;

                        // Each run adds up to two elements: a string of the kept glyphs before it,
                        // and a negative number in place of the redacted glyphs.
                        for (int i = 0; i < texts.Count; i += 2)
                        {
                            int keepRedactedText = texts[i];
                            int versionIdPosition = texts[i + 1];

                            logEntry.Clear();

                            for (int idx = startIdx; idx < keepRedactedText; idx++)
                            {
                                // Codes are written most significant byte first over ByteCount
                                // bytes. Example: Code 0x0102 with ByteCount 2 gives bytes 0x01
                                // then 0x02.
                                int offset = (glyphs[idx].ByteCount - 1) * 8;
                                for (int j = 0; j < glyphs[idx].ByteCount; j++)
                                {
                                    logEntry.Add((byte)((glyphs[idx].Code >> offset) & 0xFF));
                                    offset -= 8;
                                }
                            }

                            // An empty gap, as when a run starts at glyph 0 or follows another run
                            // directly, adds no empty string.
                            if (logEntry.Count > 0)
                            {
                                charactersKeywordsPosition = new PdfCosString();
                                charactersKeywordsPosition.BinaryValue = logEntry.ToArray();
                                newStringArrayToWrite.Add(charactersKeywordsPosition);
                            }

                            width = 0;
                            for (int idx = keepRedactedText; idx < keepRedactedText + versionIdPosition; idx++)
                            {
                                width = width + glyphs[idx].Width;
                            }

                            // A TJ number is subtracted in thousandths of the font size, so this
                            // negative value moves later glyphs right across the removed run.
                            // Example: width 6 at font size 12 gives -500, a shift of 6 at 100%
                            // horizontal scaling. A zero-width run adds no number.
                            if (width > 0)
                            {
                                var glyphsCorners = new PdfCosNumber(-width * 1000 / graphicsState.FontSize);
                                newStringArrayToWrite.Add(glyphsCorners);
                            }

                            // The next kept section begins right after this run.
                            startIdx = keepRedactedText + versionIdPosition;
                        }

                        // Glyphs after the last run are added as a final string.
                        width = 0;
                        logEntry.Clear();
                        for (int idx = startIdx; idx < glyphs.Count; idx++)
                        {
                            int offset = (glyphs[idx].ByteCount - 1) * 8;
                            for (int j = 0; j < glyphs[idx].ByteCount; j++)
                            {
                                logEntry.Add((byte)((glyphs[idx].Code >> offset) & 0xFF));
                                offset -= 8;
                            }
                        }

                        if (logEntry.Count > 0)
                        {
                            charactersKeywordsPosition = new PdfCosString();
                            charactersKeywordsPosition.BinaryValue = logEntry.ToArray();
                            newStringArrayToWrite.Add(charactersKeywordsPosition);
                        }
                    }
                }                
            }           

            return newStringArrayToWrite;
        }

        /// <summary>
        /// Enforces image redaction.
        /// </summary>
        /// <param name="graphicsState">Current graphics state.</param>
        /// <param name="scope">The object where processing takes place.</param>
        /// <param name="xObjectImage">Image which should be redacted</param>
        private void RedactImage(PdfGraphicsState graphicsState, RedactionScope scope, PdfCosStream xObjectImage)
        {
            // An image fills the unit square of its own space, so these corners mapped through the
            // CTM give its outline on the page.
            PdfPoint[] imagePixelCorners =
            {
                new PdfPoint(0, 0), // lower-left corner
                new PdfPoint(1, 0), // lower-right corner 
                new PdfPoint(1, 1), // upper-right corner
                new PdfPoint(0, 1) // upper-left corner
            };

            graphicsState.CTM.TransformPoints(imagePixelCorners);

            // Decoded only when the first rectangle produces points, then shared by later
            // rectangles so that every mask lands on the same bitmap.
            PdfVisualImage newVisualImage = null;

            for (int idx1 = 0; idx1 < scope.RedactionRectangles.Count; idx1++)
            {
                // Only rectangles whose type includes Image are applied.
                if ((scope.RedactionTypes[idx1] & PdfContentRedactType.Image) != 0)
                {
                    PdfPoint[] redactionAreaPageCoordinates = scope.RedactionRectangles[idx1].ProcessPoints(imagePixelCorners);

                    // A null or empty result from ProcessPoints skips this rectangle.
                    if (redactionAreaPageCoordinates != null && redactionAreaPageCoordinates.Length > 0)
                    {
                        // The inverse CTM takes the points back into unit image space, where 0 to
                        // 1 spans the image.
                        graphicsState.CTM.InverseTransformPoints(redactionAreaPageCoordinates);

                        if (newVisualImage == null)
                        {
                            newVisualImage = PdfImageDecoder.DecodeImage(xObjectImage, true);

                            // A JPEG 2000 image leaves the method at once, so no rectangle is
                            // applied and its stream is not rewritten.
                            if (newVisualImage.ImageFormat == PdfVisualImageFormat.Jpeg2000)
                            {                                
                                return;
                            }
                        }

                        // The bounds start inverted so that the first point sets all four.
                        int y_min = newVisualImage.Height - 1;
                        int y_max = 0;
                        int x_min = newVisualImage.Width - 1;
                        int x_max = 0;

                        for (int i = 0; i < redactionAreaPageCoordinates.Length; i++)
                        {
                            // Unit X is scaled to Width - 1, rounded with + 0.5 and clamped. Y is
                            // flipped because unit space grows upward while pixel rows grow
                            // downward. Example: Width 100 and X 0.5 give column 50, and Height
                            // 201 and Y 0.25 give row 150.
                            redactionAreaPageCoordinates[i].X = (int)(redactionAreaPageCoordinates[i].X * (newVisualImage.Width - 1) + 0.5);
                            redactionAreaPageCoordinates[i].X = (redactionAreaPageCoordinates[i].X < 0) ? 0 : ((redactionAreaPageCoordinates[i].X > (newVisualImage.Width - 1)) ? (newVisualImage.Width - 1) : redactionAreaPageCoordinates[i].X);

                            redactionAreaPageCoordinates[i].Y = (int)((1 - redactionAreaPageCoordinates[i].Y) * (newVisualImage.Height - 1) + 0.5);
                            redactionAreaPageCoordinates[i].Y = (redactionAreaPageCoordinates[i].Y < 0) ? 0 : ((redactionAreaPageCoordinates[i].Y > (newVisualImage.Height - 1)) ? (newVisualImage.Height - 1) : redactionAreaPageCoordinates[i].Y);

                            if (redactionAreaPageCoordinates[i].X < x_min)
                            {
                                x_min = (int)redactionAreaPageCoordinates[i].X;
                            }

                            if (redactionAreaPageCoordinates[i].X > x_max)
                            {
                                x_max = (int)redactionAreaPageCoordinates[i].X;
                            }

                            if (redactionAreaPageCoordinates[i].Y < y_min)
                            {
                                y_min = (int)redactionAreaPageCoordinates[i].Y;
                            }

                            if (redactionAreaPageCoordinates[i].Y > y_max)
                            {
                                y_max = (int)redactionAreaPageCoordinates[i].Y;
                            }
                        }

                        // An area counts as rectangular when it has four points and both diagonals
                        // span equal horizontal and vertical distances; it is then masked as its
                        // bounding box.
                        if (redactionAreaPageCoordinates.Length == 4 &&
                          Math.Abs(redactionAreaPageCoordinates[0].X - redactionAreaPageCoordinates[2].X) == Math.Abs(redactionAreaPageCoordinates[1].X - redactionAreaPageCoordinates[3].X) &&
                          Math.Abs(redactionAreaPageCoordinates[0].Y - redactionAreaPageCoordinates[2].Y) == Math.Abs(redactionAreaPageCoordinates[1].Y - redactionAreaPageCoordinates[3].Y))
                          //Rectangular area
                        {
                            // A box that covers every pixel clears the whole image instead of
                            // masking an area.
                            if (x_min == 0 && x_max == newVisualImage.Width - 1 && y_min == 0 && y_max == newVisualImage.Height - 1)
                            {
                                newVisualImage.Clear();
                            }
                            else
                            {
                                newVisualImage.MaskArea(x_min, y_min, x_max, y_max);
                            }
                        
                        }
                        else
                        {
                            // Other shapes are filled by scanlines: one slot per row from y_min to
                            // y_max, each filled by DrawEdge with the x values where the outline
                            // crosses that row.
                            int[][] startEndPoints = new int[y_max - y_min + 1][];

                            for (int i = 0; i < redactionAreaPageCoordinates.Length - 1; i++)
                            {
                                DrawEdge((int)redactionAreaPageCoordinates[i].X, (int)redactionAreaPageCoordinates[i].Y, (int)redactionAreaPageCoordinates[i + 1].X, (int)redactionAreaPageCoordinates[i + 1].Y, startEndPoints, y_min);
                            }
                            // Closing edge, from the last point back to the first.
                            DrawEdge((int)redactionAreaPageCoordinates[redactionAreaPageCoordinates.Length - 1].X, (int)redactionAreaPageCoordinates[redactionAreaPageCoordinates.Length - 1].Y, (int)redactionAreaPageCoordinates[0].X, (int)redactionAreaPageCoordinates[0].Y, startEndPoints, y_min);

                            for (int i = 0; i < startEndPoints.Length; i++)
                            {
                                // Rows that no edge touched stay null and are skipped; slot i
                                // stands for image row i + y_min.
                                if (startEndPoints[i] != null)
                                {
                                    newVisualImage.MaskLine(startEndPoints[i][0], startEndPoints[i][1], i + y_min);
                                }
                            }                            
                        }                        
                    }
                }
            }

            if (newVisualImage != null)
            {
                // At one bit per pixel, a CCITT-filtered original is re-encoded with CCITT; all
                // other images are Flate-encoded.
                if (newVisualImage.BitsPerComponent*newVisualImage.ColorSpace.ColorComponentCount == 1)
                {
                    string filter = xObjectImage.GetString("/Filter", "");

                    // "CCF" also matches, the abbreviated form of CCITTFaxDecode.
                    if (filter.IndexOf("CCITT") != -1 || filter.IndexOf("CCF") != -1)
                    {
                        CcittEncoder encoder = new CcittEncoder(newVisualImage.Width, newVisualImage.Height, newVisualImage.ImageStream);

                        xObjectImage.InternalStream = encoder.Encode();
                        xObjectImage[Core.PdfNames.Filter] = Core.PdfNames.CCITTFaxDecode;
                    }
                    else
                    {
                        // DecodeParms is cleared so that the new Flate data is not read with the
                        // previous filter's parameters.
                        xObjectImage.InternalStream = StreamFilters.FlateEncode(newVisualImage.ImageStream);
                        xObjectImage[Core.PdfNames.Filter] = Core.PdfNames.FlateDecode;
                        xObjectImage[Core.PdfNames.DecodeParms] = null;
                    }
                }
                else
                {
                    xObjectImage.InternalStream = StreamFilters.FlateEncode(newVisualImage.ImageStream);
                    xObjectImage[Core.PdfNames.Filter] = Core.PdfNames.FlateDecode;
                    xObjectImage[Core.PdfNames.DecodeParms] = null;
                }
            }        
        }

        /// <summary>
        /// Draws vertical line on redaction area. It kind of imitates polygonal scanline algorithm.
        /// </summary>
        /// <param name="x1">Start X coordinate.</param>
        /// <param name="y1">Start Y Coordinate.</param>
        /// <param name="x2">End X Coordinate.</param>
        /// <param name="y2">End Y Coordinate.</param>
        /// <param name="values">Pixel table.</param>
        /// <param name="y_min">Y entry point.</param>
        private void DrawEdge(int x1, int y1, int x2, int y2, int[][] values, int y_min)
        {
            // For each row an edge spans, records the x where it crosses that row into values[y -
            // y_min]. The first edge to reach a row sets entry 0 and puts -1 in entry 1, and any
            // later edge overwrites entry 1.
            int dx, dy, e, step, small_step, y_max;

            // Endpoints are swapped so that the edge always runs from the lower y to the higher y.
            if (y1 > y2)
            {
                int tmp = y1;
                y1 = y2;
                y2 = tmp;

                tmp = x1;
                x1 = x2;
                x2 = tmp;
            }

            dx = x2 - x1;
            // dy holds the sign of the x step: +1 when x grows, -1 otherwise.
            dy = (dx > 0) ? 1 : -1;

            // tmp2 is the number of rows the edge covers.
            int tmp2 = y2 - y1;

            // After the swap, only a horizontal edge gets here; it records x1 on its single row.
            if (tmp2 <= 0)
            {
                if (values[y2 - y_min] == null)
                {
                    values[y2 - y_min] = new int[2];

                    values[y2 - y_min][0] = x1;
                    values[y2 - y_min][1] = -1;
                }
                else
                {
                    values[y2 - y_min][1] = x1;
                }

                return;
            }

            int abs_dx = Math.Abs(dx);

            if (abs_dx == 0)
            {
                // A vertical edge puts the same x on every row. Rows y1 through y2 - 1 are
                // written, and the end row is left to the next edge, which starts there.
                for (int i = tmp2; i > 0; i--)
                {
                    if (values[y1 - y_min + tmp2 - i] == null)
                    {
                        values[y1 - y_min + tmp2 - i] = new int[2];

                        values[y1 - y_min + tmp2 - i][0] = x1;
                        values[y1 - y_min + tmp2 - i][1] = -1;
                    }
                    else
                    {
                        values[y1 - y_min + tmp2 - i][1] = x1;
                    }
                }

                return;
            }

            // A 45-degree edge moves x by one column per row.
            if (abs_dx == tmp2)
            {
                for (int i = tmp2; i > 0; i--)
                {
                    if (values[y1 - y_min + tmp2 - i] == null)
                    {
                        values[y1 - y_min + tmp2 - i] = new int[2];

                        values[y1 - y_min + tmp2 - i][0] = x1;
                        values[y1 - y_min + tmp2 - i][1] = -1;
                    }
                    else
                    {
                        values[y1 - y_min + tmp2 - i][1] = x1;
                    }

                    x1 = x1 + dy;
                }

                return;
            }

            // On a steep edge, an error term adds abs_dx per row and steps x once it passes zero.
            // Example: (0,0) to (2,4) records x 0, 1, 1, 2 on rows 0 to 3.
            if (tmp2 > abs_dx)
            {
                if (dx >= 0)
                {
                    e = 0;
                }
                else
                {
                    // A start of -tmp2 + 1 for leftward edges delays the first x step compared
                    // with rightward edges.
                    e = -tmp2 + 1;
                }

                for (int i = tmp2; i > 0; i--)
                {
                    if (values[y1 - y_min + tmp2 - i] == null)
                    {
                        values[y1 - y_min + tmp2 - i] = new int[2];

                        values[y1 - y_min + tmp2 - i][0] = x1;
                        values[y1 - y_min + tmp2 - i][1] = -1;
                    }
                    else
                    {
                        values[y1 - y_min + tmp2 - i][1] = x1;
                    }

                    if ((e = e + abs_dx) > 0)
                    {
                        x1 = x1 + dy;
                        e = e - tmp2;
                    }
                }

                return;
            }

            // On a shallow edge, y_max is reused as the signed number of whole columns per row,
            // and small_step is the remainder fed to the error term. Example: (0,0) to (7,2) gives
            // 3 and 1 and records x 0, then 4.
            y_max = abs_dx / tmp2 * dy;
            small_step = abs_dx % tmp2;
            if (dx >= 0)
            {
                e = 0;
            }
            else
            {
                e = -tmp2 + 1;
            }

            for (int i = tmp2; i > 0; i--)
            {
                if (values[y1 - y_min + tmp2 - i] == null)
                {
                    values[y1 - y_min + tmp2 - i] = new int[2];

                    values[y1 - y_min + tmp2 - i][0] = x1;
                    values[y1 - y_min + tmp2 - i][1] = -1;
                }
                else
                {
                    values[y1 - y_min + tmp2 - i][1] = x1;
                }

                x1 = x1 + y_max;
                if ((e = e + small_step) > 0)
                {
                    x1 = x1 + dy;
                    e = e - tmp2;
                }
            }
        }

        /// <summary>
        /// Writes a form XObject to the infrastructure stream and processes it.
        /// </summary>
        /// <param name="graphicsState">Current graphics state.</param>
        /// <param name="scope">The object where processing takes place.</param>
        /// <param name="form">PdfCosStream representing a FormXObject to RedactionContentParser.</param>
        private void RedactFormXObject(PdfGraphicsState graphicsState, RedactionScope scope, PdfCosStream form)
        {
            // The form's /Matrix is multiplied into the CTM of a new graphics state built from the
            // caller's, so the form's text and images are placed in the same coordinates as the
            // redaction rectangles.
            PdfCosArray formMatrix = form[Core.PdfNames.Matrix] as PdfCosArray;
            if (formMatrix != null)
            {
                PdfMatrix graphicsMatrix = new PdfMatrix(formMatrix.ToDoubleArray());
                graphicsState = new PdfGraphicsState(graphicsState);
                graphicsState.CTM.Multiply(graphicsMatrix);
            }

            // A child parser gets a scope of its own for the form, with the same rectangles and
            // types added in the same order so that the two lists stay aligned.
            RedactionContentParser redactScope = new RedactionContentParser(graphicsState);           
            RedactionScope formRedScope = new RedactionScope(form);

            formRedScope.RedactionRectangles.AddRange(scope.RedactionRectangles);
            formRedScope.RedactionTypes.AddRange(scope.RedactionTypes);

            redactScope.Context = formRedScope;

            // Parses the decoded form content into a fresh stream; a nested form's Do comes back
            // through this same class.
            redactScope.OutputStream = new PdfBlockStream();
            redactScope.ParseContent(form.DecodedStream, true, true);

            // Rewound so that the encoder reads the child's output from its start. The form's
            // stream is then replaced with that output Flate-encoded, and DecodeParms is dropped.
            redactScope.OutputStream.Position = 0;
            form[Core.PdfNames.Filter] = Core.PdfNames.FlateDecode;
            form[Core.PdfNames.DecodeParms] = null;
            form.InternalStream = StreamFilters.FlateEncode(redactScope.OutputStream);
        }
    }
}
