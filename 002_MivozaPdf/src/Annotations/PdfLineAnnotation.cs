/*
 * Builds and edits a PDF line annotation by reading and writing entries of the annotation
 * dictionary held in ProcessActivity: /L for the two end points, /C and /IC for line and interior
 * colors, /BS for the width, /LE for the end symbols and /Rect for the bounds. Every setter that
 * changes geometry or style writes the new entry and then calls BuildAppearance, which regenerates
 * the /AP normal appearance stream from the current entries. The point and width setters also
 * recompute /Rect as the line's box grown by five line widths on every side, and the point setters
 * require the annotation to be on a page so coordinates can be converted. BuildAppearance draws
 * the end symbols first via DrawStartSymbol and DrawEndSymbol, which return where the line itself
 * should begin and end, and then paints everything with one operator.
 */
namespace Mivoza.Pdf.Annotations
{
    using System;
    using System.IO;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Pcl;
    
    /// <summary>
    /// Represents a line annotation in a PDF document.
    /// </summary>
    public class PdfLineAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfLineAnnotation"/> class.
        /// </summary>
        public PdfLineAnnotation()
            : base()
        {
            // Defaults give a red RGB line from 0,0 to 1,1 with a unit Rect; these entries must
            // exist before BuildAppearance runs below, since it reads them back.
            this.ProcessActivity[PdfNames.Subtype] = PdfNames.Line;
			// Three components, so LineColor reads this back as an RGB color of 255, 0, 0.
			this.ProcessActivity[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
			this.ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			this.ProcessActivity[PdfNames.L] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            this.annotationType = PdfAnnotationType.Line;

            // Called last so the generated appearance reflects the defaults set above.
            this.BuildAppearance();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfLineAnnotation"/> class.
        /// </summary>
        /// <remarks>This constructor is used by internal artifacts to construct a new annotation based on a dictionary.</remarks>
        /// <param name="dictionary">The dictionary.</param>
        internal PdfLineAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            // Only the type is set; the existing dictionary, including any /AP it carries, is left
            // as loaded and no appearance is rebuilt here.
            this.annotationType = PdfAnnotationType.Line;
        }

        /// <summary>
        /// Gets or set the interior color for the line annotation.
        /// </summary>
        public PdfColor InteriorColor
        {
            // The /IC array length selects the color space: 1 gives gray, 3 gives RGB and 4 gives
            // CMYK; a missing entry or any other length yields null.
            get
            {
                PdfColor result = null;
                PdfCosArray colorArray = this.ProcessActivity[PdfNames.IC] as PdfCosArray;
                if (colorArray != null)
                {
                    double[] values = colorArray.ToDoubleArray();
                    switch (values.Length)
                    {
                        case 1:
                            result = new PdfGrayColor(values[0]);
                            break;

                        case 3:
                            // Each RGB component is scaled to a byte with rounding, so 0.5 becomes
                            // 255 * 0.5 + 0.5 = 128.
                            result = new PdfRgbColor((byte)(255 * values[0] + 0.5), (byte)(255 * values[1] + 0.5), (byte)(255 * values[2] + 0.5));
                            break;

                        case 4:
                            result = new PdfCmykColor(values[0], values[1], values[2], values[3]);
                            break;
                    }
                }

                return result;
            }

            set
            {
                // Assigning a value equal to the current one by the != operator skips both the
                // write and the appearance rebuild.
                if (this.InteriorColor != value)
                {
                    if (value != null)
                    {
                        // Only gray, RGB and CMYK colors can be stored, because the getter maps
                        // array lengths 1, 3 and 4 back to exactly these three.
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] values = value.Components;
                        this.ProcessActivity[PdfNames.IC] = new PdfCosArray(values);
                    }
                    else
                    {
                        // With no array under /IC the getter returns null, and BuildAppearance
                        // then emits no fill color.
                        this.ProcessActivity[PdfNames.IC] = null;
                    }

                    // The interior color changes both the fill color and the paint operator chosen
                    // in BuildAppearance, so the stream must be regenerated.
                    this.BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or set the line color.
        /// </summary>
        public PdfColor LineColor
        {
            // Same length-to-color mapping as InteriorColor, but read from /C.
            get
            {
                PdfColor result = null;
                PdfCosArray colorArray = this.ProcessActivity[PdfNames.C] as PdfCosArray;
                if (colorArray != null)
                {
                    double[] values = colorArray.ToDoubleArray();
                    switch (values.Length)
                    {
                        case 1:
                            result = new PdfGrayColor(values[0]);
                            break;

                        case 3:
                            result = new PdfRgbColor((byte)(255 * values[0] + 0.5), (byte)(255 * values[1] + 0.5), (byte)(255 * values[2] + 0.5));
                            break;

                        case 4:
                            result = new PdfCmykColor(values[0], values[1], values[2], values[3]);
                            break;
                    }
                }

                return result;
            }

            set
            {
                // This setter has no equality check, so every assignment rewrites /C and rebuilds
                // the appearance.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("LineColor", "LineColor must be Gray, RGB or CMYK.");
                    }

                    double[] values = value.Components;
                    this.ProcessActivity[PdfNames.C] = new PdfCosArray(values);
                }
                else
                {
                    // A null line color means BuildAppearance writes no stroke color and does not
                    // pick the stroke operator.
                    this.ProcessActivity[PdfNames.C] = null;
                }

                this.BuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the width of the line.
        /// </summary>
        public double LineWidth
        {
            // Falls back to 1 when there is no /BS dictionary or it has no /W number.
            get
            {
                double width = 1;

                PdfCosDictionary borderStyle = this.ProcessActivity[PdfNames.BS] as PdfCosDictionary;
                if (borderStyle != null)
                {
                    width = borderStyle.GetNumber("/W", 1);
                }

                return width;
            }

            set
            {
                // Zero is accepted; BuildAppearance then omits the stroke color and the width
                // operator.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                if (value != this.LineWidth)
                {
                    PdfCosDictionary borderStyle = this.ProcessActivity[PdfNames.BS] as PdfCosDictionary;
                    // A new /BS dictionary is created on first use and stored before /W is written
                    // into it.
                    if (borderStyle == null)
                    {
                        borderStyle = new PdfCosDictionary();
                        this.ProcessActivity[PdfNames.BS] = borderStyle;
                        borderStyle[PdfNames.S] = PdfNames.S;
                    }

                    borderStyle[PdfNames.W] = new PdfCosNumber(value);

                    //// adjust the bounding box by extending it five line widths outwards
                    PdfCosArray linePoints = this.ProcessActivity[PdfNames.L] as PdfCosArray;
                    // Rect is recomputed only when /L holds exactly four numbers; for L = 10 20
                    // 110 60 and width 2 the margin is 10, giving Rect 0 10 120 70.
                    if (linePoints != null && linePoints.Length == 4)
                    {
                        double x1 = linePoints.GetElementAsNumber(0);
                        double y1 = linePoints.GetElementAsNumber(1);
                        double x2 = linePoints.GetElementAsNumber(2);
                        double y2 = linePoints.GetElementAsNumber(3);
                        // Reads the width back through the getter, which now returns the /W just
                        // written.
                        double width = this.LineWidth;

                        this.ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(x1, x2) - 5 * width, Math.Min(y1, y2) - 5 * width, Math.Max(x1, x2) + 5 * width, Math.Max(y1, y2) + 5 * width });
                    }

                    // The width affects the stroke width and the size of arrow and circle symbols,
                    // so the appearance is regenerated.
                    this.BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the symbol to draw at the beginning of the line.
        /// </summary>
        public PdfLineEndSymbol StartLineSymbol
        {
            // The first /LE entry is the start symbol; a missing array or an unrecognised name
            // leaves None.
            get
            {
                PdfLineEndSymbol symbol = PdfLineEndSymbol.None;

                PdfCosArray symbolArray = this.ProcessActivity.GetArray("/LE", null);
                if (symbolArray != null)
                {
                    PdfCosName symbolName = symbolArray[0] as PdfCosName;
                    switch (symbolName.Value)
                    {
                        case "/None":
                            symbol = PdfLineEndSymbol.None;
                            break;
                        case "/Circle":
                            symbol = PdfLineEndSymbol.Circle;
                            break;
                        case "/ClosedArrow":
                            symbol = PdfLineEndSymbol.ClosedArrow;
                            break;
                        case "/OpenArrow":
                            symbol = PdfLineEndSymbol.OpenArrow;
                            break;
                    }
                }

                return symbol;
            }

            set
            {
                if (value != this.StartLineSymbol)
                {
                    PdfCosArray symbolArray = this.ProcessActivity[PdfNames.LE] as PdfCosArray;
                    // A new /LE array starts with both ends as /None so setting one end leaves the
                    // other unchanged in meaning.
                    if (symbolArray == null)
                    {
                        symbolArray = new PdfCosArray();
                        symbolArray.Add(new PdfCosName("/None"));
                        symbolArray.Add(new PdfCosName("/None"));
                        this.ProcessActivity[PdfNames.LE] = symbolArray;
                    }

                    // The enum name is prefixed with a slash, so ClosedArrow is stored as
                    // /ClosedArrow, matching the names the getter recognises.
                    symbolArray[0] = new PdfCosName("/" + value);
                    this.BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the symbol to draw at the end of the line.
        /// </summary>
        public PdfLineEndSymbol EndLineSymbol
        {
            // The second /LE entry is the end symbol, decoded the same way as StartLineSymbol.
            get
            {
                PdfLineEndSymbol symbol = PdfLineEndSymbol.None;

                PdfCosArray symbolArray = this.ProcessActivity.GetArray("/LE", null);
                if (symbolArray != null)
                {
                    PdfCosName symbolName = symbolArray[1] as PdfCosName;
                    switch (symbolName.Value)
                    {
                        case "/None":
                            symbol = PdfLineEndSymbol.None;
                            break;
                        case "/Circle":
                            symbol = PdfLineEndSymbol.Circle;
                            break;
                        case "/ClosedArrow":
                            symbol = PdfLineEndSymbol.ClosedArrow;
                            break;
                        case "/OpenArrow":
                            symbol = PdfLineEndSymbol.OpenArrow;
                            break;
                    }
                }

                return symbol;
            }

            set
            {
                if (value != this.EndLineSymbol)
                {
                    PdfCosArray symbolArray = this.ProcessActivity[PdfNames.LE] as PdfCosArray;
                    if (symbolArray == null)
                    {
                        symbolArray = new PdfCosArray();
                        symbolArray.Add(new PdfCosName("/None"));
                        symbolArray.Add(new PdfCosName("/None"));
                        this.ProcessActivity[PdfNames.LE] = symbolArray;
                    }

                    // Only index 1 is replaced; the start symbol at index 0 is kept.
                    symbolArray[1] = new PdfCosName("/" + value);
                    this.BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual rectangle of the annotation.
        /// </summary>
        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }

            set
            {
                // Rect for a line is always derived from the end points and the line width by the
                // point and width setters, so a direct assignment is rejected.
                throw new InvalidOperationException("VisualRectangle property cannot be set for line annotations, use the StartPoint / EndPoint properties instead.");
            }
        }

        /// <summary>
        /// Gets or sets the start point of the line.
        /// </summary>
        public PdfPoint StartPoint
        {
            // Returns null when /L is missing or not four numbers; when the annotation is not on a
            // page the stored coordinates are returned without conversion.
            get
            {
                PdfPoint point = null;

                PdfCosArray coordinates = this.ProcessActivity[PdfNames.L] as PdfCosArray;
                if (coordinates != null && coordinates.Length == 4)
                {
                    point = new PdfPoint();
                    point.X = coordinates.GetElementAsNumber(0);
                    point.Y = coordinates.GetElementAsNumber(1);
                    if (this.Page != null)
                    {
                        point = PdfPageUtility.ToVisualPoint(point, this.Page);
                    }
                }

                return point;
            }

            set
            {
                // A page is required because the incoming point is converted with that page's
                // ToStandardPoint.
                if (this.Page == null)
                {
                    throw new ArgumentException("The annotation must be added to a page before setting the StartPoint property.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("StartPoint");
                }

                PdfCosArray coordinates = this.ProcessActivity[PdfNames.L] as PdfCosArray;
                // A missing or malformed /L is replaced with the default 0 0 1 1, so the end point
                // becomes 1,1 until EndPoint is set.
                if (coordinates == null || coordinates.Length != 4)
                {
                    coordinates = new PdfCosArray();
                    coordinates.Add(new PdfCosNumber(0));
                    coordinates.Add(new PdfCosNumber(0));
                    coordinates.Add(new PdfCosNumber(1));
                    coordinates.Add(new PdfCosNumber(1));
                    this.ProcessActivity[PdfNames.L] = coordinates;
                }

                // Page coordinates are converted to the stored form before writing; the getters
                // convert them back with ToVisualPoint.
                value = PdfPageUtility.ToStandardPoint(value, this.Page);

                // Only the first two entries change; the stored end point at indices 2 and 3 is
                // kept.
                coordinates[0] = new PdfCosNumber(value.X);
                coordinates[1] = new PdfCosNumber(value.Y);

                //// adjust the bounding box by extending it five line widths outwards
                double x2 = coordinates.GetElementAsNumber(2);
                double y2 = coordinates.GetElementAsNumber(3);
                double width = this.LineWidth;
                // Rect spans both end points plus five line widths on each side; start 10,20,
                // stored end 110,60 and width 1 give Rect 5 15 115 65.
                this.ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(value.X, x2) - 5 * width, Math.Min(value.Y, y2) - 5 * width, Math.Max(value.X, x2) + 5 * width, Math.Max(value.Y, y2) + 5 * width });
                // The line moved, so the drawn path and its offsets from Rect must be regenerated.
                this.BuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the end point of the line.
        /// </summary>
        public PdfPoint EndPoint
        {
            // Mirror of StartPoint, reading indices 2 and 3 of /L.
            get
            {
                PdfPoint point = null;

                PdfCosArray coordinates = this.ProcessActivity[PdfNames.L] as PdfCosArray;
                if (coordinates != null && coordinates.Length == 4)
                {
                    point = new PdfPoint();
                    point.X = coordinates.GetElementAsNumber(2);
                    point.Y = coordinates.GetElementAsNumber(3);

                    if (this.Page != null)
                    {
                        point = PdfPageUtility.ToVisualPoint(point, this.Page);
                    }
                }

                return point;
            }

            set
            {
                if (this.Page == null)
                {
                    throw new ArgumentException("The annotation must be added to a page before setting the EndPoint property.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("EndPoint");
                }

                PdfCosArray coordinates = this.ProcessActivity[PdfNames.L] as PdfCosArray;
                if (coordinates == null || coordinates.Length != 4)
                {
                    coordinates = new PdfCosArray();
                    coordinates.Add(new PdfCosNumber(0));
                    coordinates.Add(new PdfCosNumber(0));
                    coordinates.Add(new PdfCosNumber(1));
                    coordinates.Add(new PdfCosNumber(1));
                    this.ProcessActivity[PdfNames.L] = coordinates;
                }

                // Converted to stored coordinates before writing, matching the ToVisualPoint
                // conversion in the getter.
                value = PdfPageUtility.ToStandardPoint(value, this.Page);

                coordinates[2] = new PdfCosNumber(value.X);
                coordinates[3] = new PdfCosNumber(value.Y);

                //// adjust the bounding box by extending it five line widths outwards
                double x1 = coordinates.GetElementAsNumber(0);
                double y1 = coordinates.GetElementAsNumber(1);
                double width = this.LineWidth;
                // Same five-width margin as StartPoint, now combining the new end point with the
                // stored start point.
                this.ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(value.X, x1) - 5 * width, Math.Min(value.Y, y1) - 5 * width, Math.Max(value.X, x1) + 5 * width, Math.Max(value.Y, y1) + 5 * width });
                this.BuildAppearance();
            }
        }

        /// <summary>
        /// Inserts appearance definition in the file.
        /// </summary>
        internal override void BuildAppearance()
        {
            // Builds a new Form XObject for the normal appearance; the content stream is written
            // in order as graphics-state opacity, optional rotation transform, colors, line width,
            // end-symbol subpaths, then the line with a single paint operator.
            PdfCosStream appearanceStream = new PdfCosStream();
            appearanceStream[PdfNames.Type] = PdfNames.XObject;
            appearanceStream[PdfNames.Subtype] = PdfNames.Form;
            appearanceStream[PdfNames.FormType] = new PdfCosNumber(1);

			// The resources always list the /PDF procedure set, with an ExtGState entry added only
			// when opacity applies.
			PdfCosArray procSets = new PdfCosArray();
            procSets.Add(PdfNames.PDF);
			PdfCosDictionary resourceDictionary = new PdfCosDictionary();
            resourceDictionary[PdfNames.ProcSet] = procSets;

			string opacityCommand = String.Empty;
            
			// Transparency is emitted only for opacity in the range 0 to below 1; at 1 or outside
			// that range no graphics state is written and opacityCommand stays empty.
			if (this.Opacity < 1 && this.Opacity >= 0)
            {
				PdfCosDictionaryContainer extGStateDictionary = new PdfCosDictionaryContainer();
                extGStateDictionary[PdfNames.Type] = PdfNames.ExtGState;
                // CA sets stroking alpha and ca sets non-stroking alpha, so line and fill share
                // the same opacity, for example 0.5.
                extGStateDictionary[PdfNames.CA] = new PdfCosNumber(this.Opacity); 
                extGStateDictionary[PdfNames.ca] = new PdfCosNumber(this.Opacity);

				PdfCosDictionary opacityDictionary = new PdfCosDictionary();
				opacityDictionary["/Opacity"] = extGStateDictionary;

				resourceDictionary[PdfNames.ExtGState] = opacityDictionary;
                // The gs operator references the /Opacity resource name registered just above.
                opacityCommand = "/Opacity gs\r\n";
            }

            appearanceStream[PdfNames.Resources] = resourceDictionary;
            appearanceStream.InternalStream = new PdfBlockStream();

			// Written first so the alpha applies to every following drawing operator.
			PdfTokenWriter.WriteText(appearanceStream.InternalStream, opacityCommand);

			PdfStandardRectangle pageRectangle = this.Rectangle;
			double calculatedWidth = pageRectangle.Width;
			double calculatedHeight = pageRectangle.Height;

			int rotation = this.Rotation;
			// For quarter-turn rotations width and height swap; Rect 0 0 100 50 with rotation 90
			// gives calculatedWidth 50, calculatedHeight 100, scaleX 2 and scaleY 0.5.
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				calculatedWidth = pageRectangle.Height;
				calculatedHeight = pageRectangle.Width;
				//// rotating
				double scaleX = pageRectangle.Width / calculatedWidth;
				double scaleY = pageRectangle.Height / calculatedHeight;
                // These four numbers followed by "0 0 cm" form a transform matrix with scaleY on x
                // and scaleX on y and no translation.
                PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, new double[] { scaleY, 0, 0, scaleX });
                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "0 0 cm\n");
			}

            // The form's bounding box starts at 0,0 and uses the possibly swapped dimensions.
            appearanceStream[PdfNames.BBox] = new PdfCosArray(new double[] { 0, 0, calculatedWidth, calculatedHeight });
			// The form's /Matrix comes from the rotation angle and the box computed above.
			appearanceStream[PdfNames.Matrix] = new PdfCosArray(PdfContentStreamUtility.GetRotationMatrix(new double[] { 0, 0, calculatedWidth, calculatedHeight }, rotation));

			double lineWidth = this.LineWidth;
			// Index 0 leaves the path unpainted, 1 fills, 2 strokes and 3 fills and strokes; a
			// line color alone gives 2, an interior color alone gives 1, both give 3, and neither
			// gives 0.
			string[] drawCommand = { "", "f", "S", "B" };
			int commandIndex = 0;
			// The stroke color is written only when there is something to stroke, that is a line
			// color and a positive width.
			if (this.LineColor != null && lineWidth > 0)
			{
				int lineColorLength = this.LineColor.GetComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, lineColorLength, true);
				commandIndex = 2;
			}
			
			if (this.InteriorColor != null)
			{
				// The interior color is written as the non-stroking color and moves the operator
				// one step, from stroke to fill-and-stroke or from none to fill.
				int interiorColorLength = this.InteriorColor.GetComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, interiorColorLength, false);
				commandIndex++;
			}

            // A zero width writes no w operator, matching the stroke being skipped above.
            if (lineWidth > 0)
            {
				PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, new double[] { lineWidth });
				PdfTokenWriter.WriteText(appearanceStream.InternalStream, "w\n");
			}
			
			PdfCosArray coordinates = this.ProcessActivity[PdfNames.L] as PdfCosArray;
            // With no valid /L nothing is drawn, though the colors and width already written stay
            // in the stream.
            if (coordinates != null && coordinates.Length == 4)
            {
				// Coordinates are shifted by the lower-left corner of Rectangle, so the drawing
				// is relative to the form's BBox origin of 0,0.
				PdfPoint start = new PdfPoint(coordinates.GetElementAsNumber(0) - pageRectangle.LLX, coordinates.GetElementAsNumber(1) - pageRectangle.LLY); 
                PdfPoint end = new PdfPoint(coordinates.GetElementAsNumber(2) - pageRectangle.LLX, coordinates.GetElementAsNumber(3) - pageRectangle.LLY);

                //// Draw the begin symbol, and return the starting point of the line.
                PdfPoint innerStart = this.DrawStartSymbol(appearanceStream.InternalStream, start, end);
                //// Draw the end symbol, and return the ending point of the line.
                PdfPoint innerEnd = this.DrawEndSymbol(appearanceStream.InternalStream, start, end);

				// The line runs between the points returned by the symbol drawers, which may be
				// pulled back from the true end points.
				PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, new double[] { innerStart.X, innerStart.Y });
                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "m\n");
				PdfTokenWriter.WriteNumber(appearanceStream.InternalStream, new double[] { innerEnd.X, innerEnd.Y });
                // One paint operator ends the whole path, so fill and stroke apply to the symbol
                // subpaths and the line together.
                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "l " + drawCommand[commandIndex] + "\n");
            }

            // The finished content is Flate-compressed and /Filter is set to match so readers
            // decompress it.
            appearanceStream.InternalStream = StreamFilters.FlateEncode(appearanceStream.InternalStream);
            appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = appearanceStream;

            // Replaces any earlier /AP with a dictionary holding only the normal appearance.
            this.ProcessActivity[PdfNames.AP] = appearanceDictionary;
            // The cached appearance object is refreshed to match the dictionary entry just
            // written.
            this.appearance = new PdfAnnotationAppearance(appearanceStream);
        }

        /// <summary>
        /// Draws the line ending for the begin symbol and returns the start point of the line.
        /// </summary>
        /// <param name="contentStream">The stream used to write the appearance stream.</param>
        /// <param name="start">The coordinates of the start point of the line.</param>
        /// <param name="end">The coordinates of the end point of the line.</param>
        /// <returns>
        /// The start point of the line.
        /// </returns>
		private PdfPoint DrawStartSymbol(Stream contentStream, PdfPoint start, PdfPoint end)
        {
			// Dispatches on the start symbol; None draws nothing and returns the start unchanged,
			// other symbols are drawn at start pointing toward end.
			PdfLineEndSymbol startSymbol = this.StartLineSymbol;

			PdfPoint output = null;
			
			switch (startSymbol)
			{
                case PdfLineEndSymbol.None:
				{
                    output = start;
					break;
				}
                case PdfLineEndSymbol.Circle:
				{
                    output = this.DrawCircle(contentStream, start, end);
					break;
				}
                case PdfLineEndSymbol.ClosedArrow:
				{
                    // False draws a closed arrow, which closes its subpath and ends the line at
                    // the arrow's base.
                    output = this.DrawArrow(contentStream, start, end, false);
					break;
				}
                case PdfLineEndSymbol.OpenArrow:
				{
                    output = this.DrawArrow(contentStream, start, end, true);
					break;
				}
			}

            return output;
        }
		
        /// <summary>
        /// Draws the line ending for the end symbol and returns the ending point of the line.
        /// </summary>
        /// <param name="contentStream">The stream used to write the appearance stream.</param>
        /// <param name="start">The coordinates of the start point of the line.</param>
        /// <param name="end">The coordinates of the end point of the line.</param>
        /// <returns>
        /// The ending point of the line.
        /// </returns>
        private PdfPoint DrawEndSymbol(Stream contentStream, PdfPoint start, PdfPoint end)
        {
			// Arguments are swapped when calling the drawers so the symbol is placed at the end
			// point and oriented back toward the start.
			PdfLineEndSymbol endSymbol = this.EndLineSymbol;

			PdfPoint output = null;
			
			switch (endSymbol)
			{
                case PdfLineEndSymbol.None:
				{
                    output = end;
					break;
				}
                case PdfLineEndSymbol.Circle:
				{
                    output = this.DrawCircle(contentStream, end, start);
					break;
				}
                case PdfLineEndSymbol.ClosedArrow:
				{
                    output = this.DrawArrow(contentStream, end, start, false);
					break;
				}
                case PdfLineEndSymbol.OpenArrow:
				{
                    output = this.DrawArrow(contentStream, end, start, true);
					break;
				}
			}
			
			return output;
        }

        /// <summary>
        /// Draws an arrow and returns a proper line ending point.
        /// </summary>
        /// <param name="contentStream">The stream used to write the appearance stream.</param>
        /// <param name="start">The coordinates of the start point of the line.</param>
        /// <param name="end">The coordinates of the end point of the line.</param>
        /// <param name="open">If set to <c>true</c>, the arrow will be open.</param>
        /// <returns>The line ending.</returns>
        private PdfPoint DrawArrow(Stream contentStream, PdfPoint start, PdfPoint end, bool open)
        {
            // Draws an arrowhead with its tip at start, pointing away from end, and returns where
            // the line should meet it.
            double width = this.LineWidth;

            ////calculate distance
            double lineLength = Math.Sqrt((start.X - end.X) * (start.X - end.X) + (start.Y - end.Y) * (start.Y - end.Y));

            // Arrow length is five line widths but never more than a third of the line; a 30-unit
            // line at width 1 gives min(10, 5) = 5.
            double arrowHeight = Math.Min(lineLength / 3, width * 5);

            // The y difference is negated, so stepping by +cos on x and -sin on y moves from start
            // toward end; start 0,0 and end 30,0 give angle 0.
            double angle = Math.Atan2(start.Y - end.Y, end.X - start.X);

            // x,y is the centre of the arrow base, arrowHeight along the line from the tip; in the
            // example above it is 5,0.
            double x = start.X + arrowHeight * Math.Cos(angle);
            double y = start.Y - arrowHeight * Math.Sin(angle);

            // The two base corners lie half the arrow length to each side, perpendicular to the
            // line; in the example they are 5,-2.5 and 5,2.5.
            double x1 = x - (arrowHeight / 2) * Math.Sin(angle);
            double y1 = y - (arrowHeight / 2) * Math.Cos(angle);

            double x2 = x + (arrowHeight / 2) * Math.Sin(angle);
            double y2 = y + (arrowHeight / 2) * Math.Cos(angle);
			
			// The path goes corner, tip, other corner, so the arrow opens toward the line.
			PdfTokenWriter.WriteNumber(contentStream, new double[] { x1, y1 });
            PdfTokenWriter.WriteText(contentStream, "m ");
			PdfTokenWriter.WriteNumber(contentStream, new double[] { start.X, start.Y });
            PdfTokenWriter.WriteText(contentStream, "l ");
			PdfTokenWriter.WriteNumber(contentStream, new double[] { x2, y2 });
            PdfTokenWriter.WriteText(contentStream, "l ");

            if (!open)
            {
				// The h operator closes the triangle so it can be filled as well as stroked.
				PdfTokenWriter.WriteText(contentStream, "h ");
            }

            // An open arrow lets the line run to the tip; a closed one stops the line at the base
            // centre so it does not cross the triangle.
            PdfPoint point = open ? start : new PdfPoint(x, y);
            return point;
        }

        /// <summary>
        /// Draws a circle around the start point and returns the line ending.
        /// </summary>
        /// <param name="contentStream">The stream used to write the appearance stream.</param>
        /// <param name="start">The coordinates of the start point of the line.</param>
        /// <param name="end">The coordinates of the end point of the line.</param>
        /// <returns>The line ending.</returns>
        private PdfPoint DrawCircle(Stream contentStream, PdfPoint start, PdfPoint end)
        {
            // Draws a circle centred on start and returns the point where the line should leave
            // its edge toward end.
            double width = this.LineWidth;

            ////calculate distance
            double lineLength = Math.Sqrt((start.X - end.X) * (start.X - end.X) + (start.Y - end.Y) * (start.Y - end.Y));

            // The radius is three line widths but never more than a third of the line; width 2 on
            // a 60-unit line gives min(20, 6) = 6.
            double arrowHeight = Math.Min(lineLength / 3, width * 3);

            double angle = Math.Atan2(start.Y - end.Y, end.X - start.X);

            // The returned point lies on the circle's edge along the line direction, so the line
            // is not drawn inside the circle.
            double x = start.X + arrowHeight * Math.Cos(angle);
            double y = start.Y - arrowHeight * Math.Sin(angle);

            // Scales each control point's offset from the axis points in the four cubic curves
            // below, which together approximate a circle of radius arrowHeight.
            double c = 0.5522999763488770;
			
			// The circle starts at its rightmost point and runs counter-clockwise through top,
			// left and bottom back to the start, without an h operator.
			PdfTokenWriter.WriteNumber(contentStream, new double[] { start.X + arrowHeight, start.Y });
            PdfTokenWriter.WriteText(contentStream, "m\n");
			PdfTokenWriter.WriteNumber(contentStream, new double[] { start.X + arrowHeight, start.Y + arrowHeight * c, start.X + arrowHeight * c, start.Y + arrowHeight, start.X, start.Y + arrowHeight });
            PdfTokenWriter.WriteText(contentStream, "c\n");
			PdfTokenWriter.WriteNumber(contentStream, new double[] { start.X - arrowHeight * c, start.Y + arrowHeight, start.X - arrowHeight, start.Y + arrowHeight * c, start.X - arrowHeight, start.Y });
            PdfTokenWriter.WriteText(contentStream, "c\n");
			PdfTokenWriter.WriteNumber(contentStream, new double[] { start.X - arrowHeight, start.Y - arrowHeight * c, start.X - arrowHeight * c, start.Y - arrowHeight, start.X, start.Y - arrowHeight });
            PdfTokenWriter.WriteText(contentStream, "c\n");
			PdfTokenWriter.WriteNumber(contentStream, new double[] { start.X + arrowHeight * c, start.Y - arrowHeight, start.X + arrowHeight, start.Y - arrowHeight * c, start.X + arrowHeight, start.Y });
            PdfTokenWriter.WriteText(contentStream, "c\n");

			// Uses the edge point computed above, independent of where the circle path began.
			return new PdfPoint(x, y);
        }
    }
}
