/*
 * Rebuilds one optional-content layer as a standalone content stream. The parser passes each
 * operator to HandleOperator. That method first updates the stack of graphics states and the
 * resource dictionaries, then copies the operator to the output while extraction is active.
 * Extraction depth rises on the BDC that names the wanted layer and on marked-content sections
 * nested in it, and falls on each EMC. At the layer's start the stacked states are replayed as
 * q-nested operators, and at its end the matching ET and Q operators are written. Inline images
 * are copied byte by byte straight from the parser's stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Copies the drawing of one optional-content layer, picked by its /Name, out of a content
    /// stream while the parser walks every operator. Every operator, inside the layer or not,
    /// updates the tracked graphics and text state. When the layer starts, that state is written
    /// out first so the copied operators draw as they did in the source. Resources the copied
    /// operators use are gathered into Resources, and the new stream is exposed as OutputStream.
    /// </summary>
    internal class LayerContentExtractor : PdfContentParser
    {
        /// <summary>
        /// Compared with the /Name entry of each /OC property dictionary met at a BDC; only an
        /// exact string match starts extraction, so it has to be set before the stream is parsed.
        /// </summary>
        private string layerName;

        /// <summary>
        /// Zero outside the layer. The matching BDC raises it to 1, each BDC or BMC nested inside
        /// adds one and each EMC removes one, so it returns to 0 at the layer's own EMC. Operators
        /// are copied only while it is above 0.
        /// </summary>
        private int extractionDepth;

        /// <summary>
        /// Tracks whether the parser is between BT and ET, in or out of the layer, so a layer that
        /// starts or ends inside a text object can reopen it with BT and close it with ET.
        /// </summary>
        private bool insideTextObject;

        /// <summary>
        /// Writes COS objects, such as operands and inline image dictionaries, into outputStream
        /// through a null security handler.
        /// </summary>
        private PdfWriteContext outputWriter;

        private PdfBlockStream outputStream;
        private PdfCosDictionary resources;

        /// <summary>
        /// One dictionary per resource kind, keyed by the resource name used in the source stream;
        /// a repeated name overwrites its entry.
        /// </summary>
        private PdfCosDictionary xObjects;
        private PdfCosDictionary fonts;
        private PdfCosDictionary colorSpaces;
        private PdfCosDictionary extGStates;
        private PdfCosDictionary shadings;
        private PdfCosDictionary patterns;
        private PdfCosDictionary properties;

        /// <summary>
        /// Uses a new default PdfGraphicsState as the starting state.
        /// </summary>
        internal LayerContentExtractor() : this(new PdfGraphicsState())
        {
        }

        /// <summary>
        /// Sets up an empty output stream and empty resource dictionaries; inputParams is handed to
        /// the base parser as the starting graphics state.
        /// </summary>
        internal LayerContentExtractor(PdfGraphicsState inputParams) : base(inputParams)
        {
            this.outputStream = new PdfBlockStream();
            this.outputWriter = new PdfWriteContext(0, this.outputStream, new PdfNullSecurityHandler(), false);
            this.extractionDepth = 0;
            insideTextObject = false;

            this.xObjects = new PdfCosDictionary();
            this.fonts = new PdfCosDictionary();
            this.colorSpaces = new PdfCosDictionary();
            this.extGStates = new PdfCosDictionary();
            this.shadings = new PdfCosDictionary();
            this.patterns = new PdfCosDictionary();
            this.properties = new PdfCosDictionary();

            // Each resource kind is a shared dictionary registered once here. The operator
            // handlers fill these dictionaries, so Resources reflects everything gathered.
            this.resources = new PdfCosDictionary();

            this.resources[PdfNames.XObject] = this.xObjects;
            this.resources[PdfNames.Font] = this.fonts;
            this.resources[PdfNames.ColorSpace] = this.colorSpaces;
            this.resources[PdfNames.ExtGState] = this.extGStates;
            this.resources[PdfNames.Shading] = this.shadings;
            this.resources[PdfNames.Pattern] = this.patterns;
            this.resources[PdfNames.Properties] = this.properties;
        }

        internal string LayerName
        {
            get
            {
                return this.layerName;
            }

            set
            {
                this.layerName = value;
            }
        }

        /// <summary>
        /// Holds the copied content; it is complete only after the layer's closing EMC, which
        /// writes the ET and Q operators.
        /// </summary>
        internal PdfBlockStream OutputStream
        {
            get
            {
                return this.outputStream;
            }

            set
            {
                this.outputStream = value;
            }
        }

        /// <summary>
        /// The resource dictionary for the copied stream, with one sub-dictionary per kind
        /// registered in the constructor; kinds the layer never used stay as empty dictionaries.
        /// </summary>
        internal PdfCosDictionary Resources
        {
            get
            {
                return this.resources;
            }

            set
            {
                this.resources = value;
            }
        }

        /// <summary>
        /// Called once per operator. The branches are independent ifs, each matching one operator
        /// kind: bookkeeping runs first, then the block at the end copies the operator if
        /// extraction is active. BDC raises the depth before that block and EMC lowers it before
        /// it. So the layer's opening BDC is copied by the generic block, while its closing EMC is
        /// written by the EMC branch itself.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // gs is the state on top of the stack before this operator; handlers below change it
            // in place, so each change lands in the current q level.
            PdfGraphicsState gs = this.graphicsState.Peek();

            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // A copy is pushed so that changes made after q are discarded by the matching Q.
                this.graphicsState.Push(new PdfGraphicsState(gs));
            }

            if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                this.graphicsState.Pop();
            }

            if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                this.HandleConcatenateMatrix(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                this.HandleSetLineWidth(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                this.HandleSetLineCap(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                this.HandleSetLineJoin(gs, doubleOperands);
            }

            // XObjects are only collected while inside the layer, because a Do outside it is never
            // copied. Fonts, color spaces and patterns are collected at any depth, as the state
            // replayed at the layer's start can refer to them by name.
            if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                if (this.extractionDepth > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;

                    // When the lookup finds nothing, xObjects is left as is, but the Do operator
                    // itself is still copied by the block at the end.
                    PdfCosStream xObject = this.FindXObjectInResources(this.context as PdfCosDictionary, name);
                    if (xObject != null)
                    {
                        this.xObjects[name] = xObject;
                    }
                }
            }

            if (op == PdfContentStreamOperatorType.BeginText)
            {
                insideTextObject = true;
                // The text and line matrices start as the identity matrix.
                this.HandleBeginText(gs);
            }

            if (op == PdfContentStreamOperatorType.EndText)
            {
                insideTextObject = false;
            }

            if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                this.HandleSetTextRendering(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                this.HandleSetTextMatrix(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                this.HandleMoveStartNextTextLine(gs);
            }

            if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                this.HandleMoveTextPosition(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                this.HandleMoveTextPositionSetLeading(gs, doubleOperands);
            }

            // The name's Value keeps its leading slash (the color-space checks below compare
            // against "/DeviceRGB"), so FontDictionaryID can be written back verbatim before Tf
            // when state is replayed. doubleOperands[1] is the first numeric operand, the size.
            if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;

                PdfCosDictionary font = this.FindFontInResources(this.context as PdfCosDictionary, name);
                if (font != null)
                {
                    this.fonts[name] = font;
                }

                gs.FontSize = doubleOperands[1];
                gs.FontDictionaryID = name.Value;
            }

            // ExtGStates are gathered at any depth, though the gs operator itself is only copied
            // inside the layer.
            if (op == PdfContentStreamOperatorType.SetGraphicsState)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;

                PdfCosDictionary gSState = this.FindExtGStateInResources(this.context as PdfCosDictionary, name);
                if (gSState != null)
                {
                    this.extGStates[name] = gSState;
                }
            }

            // The base handler resolves the space onto gs; the name is also kept as
            // StrokeColorSpaceID because WriteGraphicsState writes the space back by that name.
            if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                this.HandleSetStrokeColorSpace(gs, this.context as PdfCosDictionary, objectOperands[0] as PdfCosName);

                PdfCosName name = objectOperands[0] as PdfCosName;

                gs.StrokeColorSpaceID = name.Value;


                // Device spaces are built in and need no resource entry, so only other names are
                // looked up.
                if (name.Value != "/DeviceRGB" &&
                    name.Value != "/DeviceCMYK" &&
                    name.Value != "/DeviceGray")
                {
                    PdfCosObject colorSpace = this.FindColorSpaceInResources(this.context as PdfCosDictionary, name);
                    if (colorSpace != null)
                    {
                        this.colorSpaces[name] = colorSpace;
                    }
                }
            }

            // Same as the stroke case, for the fill color space.
            if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                this.HandleSetFillColorSpace(gs, this.context as PdfCosDictionary, objectOperands[0] as PdfCosName);

                PdfCosName name = objectOperands[0] as PdfCosName;

                gs.FillColorSpaceID = name.Value;

                if (name.Value != "/DeviceRGB" &&
                    name.Value != "/DeviceCMYK" &&
                    name.Value != "/DeviceGray")
                {
                    PdfCosObject colorSpace = this.FindColorSpaceInResources(this.context as PdfCosDictionary, name);
                    if (colorSpace != null)
                    {
                        this.colorSpaces[name] = colorSpace;
                    }
                }
            }

            // Like Do, sh paints, so its shading is collected only when the operator will be
            // copied.
            if (op == PdfContentStreamOperatorType.SetShading)
            {
                if (this.extractionDepth > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;

                    PdfCosDictionary shading = this.FindShadingInResources(this.context as PdfCosDictionary, name);
                    if (shading != null)
                    {
                        this.shadings[name] = shading;
                    }
                }
            }

            // The inline image dictionary is read here, and the data and EI that follow are pulled
            // straight from the parser's stream. They are consumed in full whether or not the
            // image is copied, so parsing resumes after EI.
            if (op == PdfContentStreamOperatorType.BeginImage)
            {
                PdfCosDictionary imageDictionary = this.objectParser.ReadDictionary(this.workBuffer, 0, 0);

                if (this.extractionDepth > 0)
                {
                    // BI, the dictionary entries and ID are written by hand here, which is why
                    // BeginImage is skipped by the block at the end.
                    PdfTokenWriter.WriteText(this.outputStream, "\nBI\n");

                    imageDictionary.WriteEntries(this.outputWriter, 0);

                    PdfTokenWriter.WriteText(this.outputStream, "\nID");
                }

                // Reads the single byte after ID; a CR followed by LF takes the LF too, so a CRLF
                // separator is copied whole and not counted as image data.
                int c = this.objectParser.Stream.ReadByte();

                if (this.extractionDepth > 0)
                {
                    this.outputStream.WriteByte((byte)c);
                }

                if (c == (int)'\r' && this.objectParser.Stream.Peek() == '\n')
                {
                    c = this.objectParser.Stream.ReadByte();

                    if (this.extractionDepth > 0)
                    {
                        this.outputStream.WriteByte((byte)c);
                    }
                }

                int imageDataLength = 0;

                // The data length is computed only for simple unfiltered forms: 8-bit RGB, CMYK or
                // Gray, and 1-bit Gray or masks. Any other form gives 0, and the code falls back to
                // scanning for EI.
                long width = imageDictionary.GetKeyValueAsInt(PdfNames.W, 0);
                long height = imageDictionary.GetKeyValueAsInt(PdfNames.H, 0);
                long bitsPerComponent = imageDictionary.GetInt("/BPC", 0);
                // A missing /CS defaults to "/Mask", so a 1-bit image with no color space is sized
                // as one channel; an 8-bit image without /CS falls to the default case and keeps
                // length 0.
                string colorSpace = imageDictionary.GetString("/CS", "/Mask");
                // Either spelling of the filter key marks the data as encoded, and its length
                // can't be derived from the dictionary.
                bool filtered = imageDictionary.GetString("/F", "") != "" || imageDictionary.GetString("/Filter", "") != "";

                if (width != 0 && height != 0 && bitsPerComponent != 0 && !filtered)
                {
                    if (bitsPerComponent == 8)
                    {
                        switch (colorSpace)
                        {
                            case "/RGB":
                                {
                                    // Example: W 100, H 50 gives 100 * 3 * 50 = 15000 bytes.
                                    imageDataLength = ImageDataLength(width, height, 3);

                                    break;
                                }

                            case "/CMYK":
                                {
                                    imageDataLength = ImageDataLength(width, height, 4);

                                    break;
                                }

                            case "/Gray":
                                {
                                    imageDataLength = ImageDataLength(width, height, 1);

                                    break;
                                }

                            default:
                                break;
                        }
                    }

                    if (bitsPerComponent == 1)
                    {
                        if (colorSpace == "/Gray" || colorSpace == "/Mask")
                        {
                            // Rows are padded to whole bytes: W 10 gives (10 - 1) / 8 + 1 = 2
                            // bytes per row, so H 4 gives 8 bytes.
                            imageDataLength = ImageDataLength(width > 0 ? (width - 1) / 8 + 1 : 0, height, 1);
                        }
                    }
                }

                if (imageDataLength > 0)
                {
                    // The buffer holds at most 4096 bytes; 15000 bytes are read as 4096, 4096,
                    // 4096 and 2712 unless a read returns fewer.
                    byte[] imageData = new byte[Math.Min(imageDataLength, 4096)];

                    int remaining = imageDataLength;

                    while (remaining > 0)
                    {
                        int read = this.objectParser.Stream.Read(imageData, 0, Math.Min(remaining, imageData.Length));

                        // A read of 0 or less means the stream ended early; the loop stops and the
                        // EI scan below handles what is left.
                        if (read <= 0)
                        {
                            break;
                        }

                        if (this.extractionDepth > 0)
                        {
                            this.outputStream.Write(imageData, 0, read);
                        }

                        remaining -= read;
                    }
                }
                else
                {
                    // With no known length, the first data byte is read here so the EI scan starts
                    // inside the data; with a known length, c still holds the separator and the
                    // scan starts after the data.
                    c = this.objectParser.Stream.ReadByte();

                    if (this.extractionDepth > 0)
                    {
                        this.outputStream.WriteByte((byte)c);
                    }
                }

                int o = 0;

                while (c != -1)
                {
                    if (c == (int)'E')
                    {
                        c = this.objectParser.Stream.ReadByte();

                        if (this.extractionDepth > 0)
                        {
                            this.outputStream.WriteByte((byte)c);
                        }

                        if (c == (int)'I' && PdfByteUtility.IsWhitespace(this.objectParser.Stream.Peek()))
                        {
                            if (PdfByteUtility.IsWhitespace(o) || o == (int)'>' || o == (int)'~')
                            {
                                if (this.extractionDepth > 0)
                                {
                                    // A newline follows the copied EI so the next operator starts
                                    // on its own line.
                                    this.outputStream.WriteByte((byte)'\n');
                                }

                                break;
                            }
                        }
                    }

                    o = c;

                    c = this.objectParser.Stream.ReadByte();

                    if (this.extractionDepth > 0)
                    {
                        this.outputStream.WriteByte((byte)c);
                    }
                }
            }

            if (op == PdfContentStreamOperatorType.SetStrokeColor)
            {
                this.HandleSetStrokeColor(gs, doubleOperands);
            }

            // With a pattern name operand, the pattern is collected and its name kept so
            // WriteGraphicsState can write the pattern color back.
            if (op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                this.HandleSetStrokeColor(gs, doubleOperands);

                if (objectOperands.Count > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;

                    PdfCosDictionary pattern = this.FindPatternInResources(this.context as PdfCosDictionary, name);
                    if (pattern != null)
                    {
                        this.patterns[name] = pattern;
                    }

                    gs.StrokePatternColorID = name.Value;
                }
            }

            if (op == PdfContentStreamOperatorType.SetFillColor)
            {
                this.HandleSetFillColor(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetFillColorN)
            {
                this.HandleSetFillColor(gs, doubleOperands);

                if (objectOperands.Count > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;

                    PdfCosDictionary pattern = this.FindPatternInResources(this.context as PdfCosDictionary, name);
                    if (pattern != null)
                    {
                        this.patterns[name] = pattern;
                    }

                    gs.FillPatternColorID = name.Value;
                }
            }

            if (op == PdfContentStreamOperatorType.SetRgbStroke)
            {
                this.HandleSetRgbStroke(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetRgbFill)
            {
                this.HandleSetRgbFill(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetCmykStroke)
            {
                this.HandleSetCmykStroke(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetCmykFill)
            {
                this.HandleSetCmykFill(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetGrayStroke)
            {
                this.HandleSetGrayStroke(gs, doubleOperands);
            }

            if (op == PdfContentStreamOperatorType.SetGrayFill)
            {
                this.HandleSetGrayFill(gs, doubleOperands);
            }

            // checkProperty starts true inside the layer, so any nested BDC, whatever its tag,
            // raises the depth and is balanced by its EMC.
            if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                bool checkProperty = this.extractionDepth > 0;

                PdfCosDictionary cosProperties = null;

                // objectOperands[0] is the tag and objectOperands[1] the properties operand; only
                // a name is looked up in /Properties, while an inline dictionary leaves
                // cosProperties null.
                PdfCosName tag = objectOperands[0] as PdfCosName;

                PdfCosName name = objectOperands[1] as PdfCosName;

                if (name != null)
                {
                    cosProperties = this.FindPropertyInResources(this.context as PdfCosDictionary, name);
                }

                if (tag.Value == "/OC" && cosProperties != null)
                {
                    string cosName = cosProperties.GetString("/Name", "");

                    if (cosName == layerName)
                    {
                        checkProperty = true;

                        // Only the outermost match writes the prefix; a nested BDC of the same
                        // layer just deepens.
                        if (this.extractionDepth == 0)
                        {
                            PdfTokenWriter.WriteText(this.outputStream, "\n");

                            // The stack is drained into a list ordered bottom to top. Each level
                            // but the top is written, followed by q, and then the stack is rebuilt
                            // in the same order. Example: with 3 states, the output gets state 0,
                            // q, state 1, q, then the current state, leaving two q levels open for
                            // EMC to close.
                            int cIndex = this.graphicsState.Count;

                            List<PdfGraphicsState> stack = new List<PdfGraphicsState>();

                            while (this.graphicsState.Count > 0)
                            {
                                stack.Insert(0, this.graphicsState.Pop());
                            }

                            // Skip initial state - q/Q operators pushed a copy of initial state.
                            for (int t = 0; t < cIndex - 1; t++)
                            {
                                this.WriteGraphicsState(this.outputStream, stack[t]);

                                PdfTokenWriter.WriteText(this.outputStream, "q\n");
                            }

                            for (int z = 0; z < stack.Count; z++)
                            {
                                this.graphicsState.Push(stack[z]);
                            }

                            this.WriteGraphicsState(this.outputStream, gs);

                            // If the layer starts inside a text object, BT is reopened after the
                            // state, and font, rendering mode and text matrix are set so the
                            // copied text operators continue from the tracked state.
                            if (this.insideTextObject)
                            {
                                PdfTokenWriter.WriteText(this.outputStream, "BT\n");

                                if (!string.IsNullOrEmpty(gs.FontDictionaryID))
                                {
                                    PdfTokenWriter.WriteText(this.outputStream, gs.FontDictionaryID + " ");

                                    PdfTokenWriter.WriteNumber(this.outputStream, new double[1] { gs.FontSize });

                                    PdfTokenWriter.WriteText(this.outputStream, "Tf\n");
                                }

                                PdfTokenWriter.WriteInteger(this.outputStream, new long[1] { (int)gs.TextRenderingMode });

                                PdfTokenWriter.WriteText(this.outputStream, "Tr\n");

                                PdfTokenWriter.WriteNumber(this.outputStream, new double[6]
                                {
                                    gs.Tm.M11,
                                    gs.Tm.M12,
                                    gs.Tm.M21,
                                    gs.Tm.M22,
                                    gs.Tm.TX,
                                    gs.Tm.TY
                                });

                                PdfTokenWriter.WriteText(this.outputStream, "Tm\n");
                            }
                        }
                    }
                }

                if (checkProperty)
                {
                    this.extractionDepth++;
                }

                // A properties entry is kept only for BDCs that open the layer or lie inside it,
                // so the names in the copied BDC operands resolve in Resources.
                if (this.extractionDepth > 0 && cosProperties != null)
                {
                    this.properties[name] = cosProperties;
                }
            }

            // BMC has no properties; inside the layer it still deepens, so its EMC does not end
            // extraction early.
            if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                if (this.extractionDepth > 0)
                {
                    this.extractionDepth++;
                }
            }

            if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                // Depth 1 means this EMC closes the layer. ET closes a text object left open, and
                // EMC is written here since the block at the end won't run once depth drops to 0.
                // Then one Q per stack level above the bottom matches the q operators written at
                // the start.
                if (this.extractionDepth == 1)
                {
                    if (insideTextObject)
                    {
                        PdfTokenWriter.WriteText(this.outputStream, "ET\n");
                    }

                    PdfTokenWriter.WriteText(this.outputStream, "\nEMC\n");

                    for (int za = 0; za < this.graphicsState.Count - 1; za++)
                    {
                        PdfTokenWriter.WriteText(this.outputStream, "Q\n");
                    }
                }

                if (this.extractionDepth > 0)
                {
                    this.extractionDepth--;
                }
            }

            // doubleOperands[0] holds the count of numeric operands, which start at index 1; "1 0
            // 0 1 50 50 cm" arrives as [6, 1, 0, 0, 1, 50, 50].
            if (this.extractionDepth > 0 && op != PdfContentStreamOperatorType.BeginImage)
            {
                // SCN and scn put color components before the pattern name, so numbers go first
                // here; other operators write object operands first, as in "/F1 12 Tf".
                if (op == PdfContentStreamOperatorType.SetStrokeColorN ||
                    op == PdfContentStreamOperatorType.SetFillColorN)
                {
                    if (doubleOperands[0] > 0)
                    {
                        PdfTokenWriter.WriteNumber(this.outputStream, doubleOperands, 1, (int)(doubleOperands[0]));
                    }

                    for (int za = 0; za < objectOperands.Count; za++)
                    {
                        objectOperands[za].WriteTo(this.outputWriter, 0);

                        this.outputStream.WriteByte((byte)' ');
                    }
                }
                else
                {
                    for (int za = 0; za < objectOperands.Count; za++)
                    {
                        objectOperands[za].WriteTo(this.outputWriter, 0);

                        this.outputStream.WriteByte((byte)' ');
                    }

                    if (doubleOperands[0] > 0)
                    {
                        PdfTokenWriter.WriteNumber(this.outputStream, doubleOperands, 1, (int)(doubleOperands[0]));
                    }
                }

                // GetOpCode maps the operator kind back to its text; each copied operator ends its
                // own line.
                string operatorName = PdfContentStreamOperator.GetOpCode(op);

                PdfTokenWriter.WriteText(this.outputStream, operatorName + "\n");
            }
        }

        /// <summary>
        /// Returns width * bytesPerPixel * height, or 0 when an input is not positive or the
        /// product would exceed int.MaxValue; 0 sends BeginImage to the EI scan. Example: width
        /// 100000, 4 bytes, height 10000 gives rows of 400000, and 10000 &gt; int.MaxValue / 400000
        /// = 5368, so 0.
        /// </summary>
        private static int ImageDataLength(long width, long height, int bytesPerPixel)
        {
            if (width <= 0 || height <= 0 || width > int.MaxValue / bytesPerPixel)
            {
                return 0;
            }

            long rowLength = width * bytesPerPixel;

            if (height > int.MaxValue / rowLength)
            {
                return 0;
            }

            return (int)(rowLength * height);
        }

        /// <summary>
        /// Writes a state as operators in a fixed order: CTM via cm, line cap, join, width and
        /// miter limit, stroke then fill color space and color, dash, then text state. The text
        /// operators are wrapped in their own BT and ET; Tf and Tr are text-state parameters that
        /// carry over past ET.
        /// </summary>
        private void WriteGraphicsState(Stream stream, PdfGraphicsState state)
        {
            PdfContentStreamUtility.ConcatMatrix(stream, state.CTM.M11, state.CTM.M12, state.CTM.M21, state.CTM.M22, state.CTM.TX, state.CTM.TY);

            PdfContentStreamUtility.SetLineCap(stream, (int)state.LineCap);

            PdfContentStreamUtility.SetLineJoin(stream, (int)state.LineJoin);

            PdfContentStreamUtility.SetLineWidth(stream, state.LineWidth);

            PdfContentStreamUtility.SetMiterLimit(stream, state.MiterLimit);

            PdfContentStreamUtility.SetStrokeColorSpace(stream, state.StrokeColorSpaceID);

            // A pattern color needs SCN with the pattern name; that case is picked either by the
            // space name /Pattern or by a named space that resolved to the Pattern type.
            if (state.StrokeColorSpaceID == "/Pattern" ||
                (state.StrokeColorSpace != null && state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                PdfContentStreamUtility.SetStrokeColorN(stream, state.StrokeColorSpace, state.StrokePatternColorID, state.StrokeColor, 0, state.StrokeColor.Length);
            }
            else
            {
                PdfContentStreamUtility.SetStrokeColor(stream, state.StrokeColorSpace, state.StrokeColor, 0, state.StrokeColor.Length);
            }

            PdfContentStreamUtility.SetFillColorSpace(stream, state.FillColorSpaceID);

            if (state.FillColorSpaceID == "/Pattern" ||
                (state.FillColorSpace != null && state.FillColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                PdfContentStreamUtility.SetFillColorN(stream, state.FillColorSpace, state.FillPatternColorID, state.FillColor, 0, state.FillColor.Length);
            }
            else
            {
                PdfContentStreamUtility.SetFillColor(stream, state.FillColorSpace, state.FillColor, 0, state.FillColor.Length);
            }

            PdfContentStreamUtility.SetDashPattern(stream, state.DashPattern, state.DashPhase);

            PdfTokenWriter.WriteText(stream, "BT\n");

            if (!string.IsNullOrEmpty(state.FontDictionaryID))
            {
                PdfTokenWriter.WriteText(stream, state.FontDictionaryID + " ");

                PdfTokenWriter.WriteNumber(stream, new double[1] { state.FontSize });

                PdfTokenWriter.WriteText(stream, "Tf\n");
            }

            PdfTokenWriter.WriteInteger(stream, new long[1] { (int)state.TextRenderingMode });

            PdfTokenWriter.WriteText(stream, "Tr\n");

            PdfTokenWriter.WriteNumber(stream, new double[6]
            {
                state.Tm.M11,
                state.Tm.M12,
                state.Tm.M21,
                state.Tm.M22,
                state.Tm.TX,
                state.Tm.TY
            });

            PdfTokenWriter.WriteText(stream, "Tm\n");

            PdfTokenWriter.WriteText(stream, "ET\n");
        }
    }
}
