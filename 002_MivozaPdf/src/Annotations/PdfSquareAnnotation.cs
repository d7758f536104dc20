/*
 * Represents a PDF Square annotation, a rectangle with an optional border and fill, keeping its
 * state in the annotation dictionary under /C (border), /IC (fill), /BS (border width) and /Rect.
 * Each setter that changes one of these writes the entry first and then calls BuildAppearance.
 * BuildAppearance reads the values back through the getters and produces a fresh Form XObject
 * stored as /AP /N. Because of this, a dictionary entry must be written before the rebuild, or the
 * appearance will show the old value.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Graphics.Drawing;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Resources;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// The square annotation object is represents instance of the squared annotation,
    /// which can be used to display a rectangle border on a PDF page. 
    /// </summary>
    public class PdfSquareAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Creates a new instance of the PdfSquareAnnotation class.
        /// </summary>
        public PdfSquareAnnotation()
        {
            ProcessActivity[PdfNames.Subtype] = PdfNames.Square;

            // A 1x1 default Rect; the appearance is rebuilt whenever Rectangle changes.
            ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });

            // The default border color is RGB red (1, 0, 0), read back by BorderColor;
            // InteriorColor has no default, so a new annotation is stroked but not filled.
            ProcessActivity[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });

            annotationType = PdfAnnotationType.Square;

            // The appearance is built last, after Subtype, Rect, C and annotationType are in
            // place, because BuildAppearance reads Rect and the colors through the getters.
            BuildAppearance();
        }

        /// <summary>
        /// Wraps a dictionary that already exists; no defaults are written and no rebuild happens,
        /// so any /AP it already carries is kept.
        /// </summary>
        internal PdfSquareAnnotation(PdfCosDictionary dict)
            : base(dict)
        {
            annotationType = PdfAnnotationType.Square;
        }

        /// <summary>
        /// Gets or sets the fill color of squared annotation.
        /// By default the property is not set.
        /// </summary>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;

                PdfCosArray colorArray = ProcessActivity[PdfNames.IC] as PdfCosArray;

                if (colorArray != null)
                {
                    // The array length picks the color space: 1 is gray, 3 is RGB and 4 is CMYK,
                    // and any other length yields null. RGB components in 0..1 are scaled to bytes
                    // and rounded: 0.5 gives 127.5 + 0.5 = 128 after truncation.
                    switch (colorArray.ToDoubleArray().Length)
                    {
                        case 1:
                            color = new PdfGrayColor(colorArray.ToDoubleArray()[0]); break;

                        case 3:
                            color = new PdfRgbColor(
                                    (byte)((255.0 * colorArray.ToDoubleArray()[0]) + 0.5),
                                    (byte)((255.0 * colorArray.ToDoubleArray()[1]) + 0.5),
                                    (byte)((255.0 * colorArray.ToDoubleArray()[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(
                                colorArray.ToDoubleArray()[0], colorArray.ToDoubleArray()[1], colorArray.ToDoubleArray()[2], colorArray.ToDoubleArray()[3]);
                            break;
                    }
                }

                return color;
            }

            set
            {
                // Setting a value the != operator treats as equal to the current color does
                // nothing, including not rebuilding; null to null is skipped as well.
                if (InteriorColor != value)
                {
                    if (value != null)
                    {
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                            value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                            value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] colorArray = value.Components;

                        ProcessActivity[PdfNames.IC] = new PdfCosArray(colorArray);
                    }
                    else
                    {
                        // With a null fill, BuildAppearance writes no fill color and leaves the
                        // fill bit out of the paint operator.
                        ProcessActivity[PdfNames.IC] = null;
                    }

                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the border color.
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor color = null;

                PdfCosArray colorArray = ProcessActivity[PdfNames.C] as PdfCosArray;

                if (colorArray != null)
                {
                    switch (colorArray.ToDoubleArray().Length)
                    {
                        case 1:
                            color = new PdfGrayColor(colorArray.ToDoubleArray()[0]); break;

                        case 3:
                            color = new PdfRgbColor(
                                    (byte)((255.0 * colorArray.ToDoubleArray()[0]) + 0.5),
                                    (byte)((255.0 * colorArray.ToDoubleArray()[1]) + 0.5),
                                    (byte)((255.0 * colorArray.ToDoubleArray()[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(
                                colorArray.ToDoubleArray()[0], colorArray.ToDoubleArray()[1], colorArray.ToDoubleArray()[2], colorArray.ToDoubleArray()[3]);
                            break;
                    }
                }

                return color;
            }

            set
            {
                // Unlike InteriorColor, this setter has no equality check and rebuilds the
                // appearance on every assignment.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }

                    double[] colorArray = value.Components;

                    ProcessActivity[PdfNames.C] = new PdfCosArray(colorArray);
                }
                else
                {
                    ProcessActivity[PdfNames.C] = null;
                }

                BuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the border width. The width of border in points. BorderWidth must be granter than or equal to zero. Default value is 1 point.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // The width is 1 when /BS is absent, and also when /BS has no /W.
                double bw = 1;

                PdfCosDictionary bs = ProcessActivity[PdfNames.BS] as PdfCosDictionary;

                if (bs != null)
                {
                    bw = bs.GetNumber("/W", 1);
                }

                return bw;
            }

            set
            {
                // Negative widths are rejected, but zero is accepted; at zero, BuildAppearance
                // strokes nothing and writes no w operator.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                if (value != BorderWidth)
                {
                    PdfCosDictionary bs = ProcessActivity[PdfNames.BS] as PdfCosDictionary;

                    if (bs == null)
                    {
                        bs = new PdfCosDictionary();
                        ProcessActivity[PdfNames.BS] = bs;

                        // A newly created /BS gets style /S (solid) along with the width written
                        // below.
                        bs[PdfNames.S] = PdfNames.S;
                    }

                    bs[PdfNames.W] = new PdfCosNumber(value);

                    BuildAppearance();
                }
            }
        }

        internal override PdfStandardRectangle Rectangle
        {
            get
            {
                return base.Rectangle;
            }

            set
            {
                // The appearance is rebuilt after the base setter stores the rectangle, so that
                // BBox and the drawn rectangle follow the new size.
                base.Rectangle = value;

                BuildAppearance();
            }
        }

        internal override void BuildAppearance()
        {
            PdfCosStream styleObject = new PdfCosStream();
            styleObject[PdfNames.Type] = PdfNames.XObject;
            styleObject[PdfNames.Subtype] = PdfNames.Form;
            styleObject[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSetOptions = new PdfCosArray();
            procSetOptions.Add(PdfNames.PDF);

            PdfCosDictionary resDict = new PdfCosDictionary();
            resDict[PdfNames.ProcSet] = procSetOptions;

            string extGStateString = ""; // gs state operator.

            // An Opacity in [0, 1) adds an ExtGState resource named /Opacity, setting both stroke
            // (CA) and fill (ca) alpha, and the content stream begins with "/Opacity gs". An
            // Opacity of 1 or more, or a negative one, adds no transparency.
            if (Opacity < 1 && Opacity >= 0)
            {
                PdfCosDictionaryContainer gsDict = new PdfCosDictionaryContainer();
                gsDict[PdfNames.Type] = PdfNames.ExtGState;
                gsDict[PdfNames.CA] = new PdfCosNumber(Opacity); // stroke alpha.
                gsDict[PdfNames.ca] = new PdfCosNumber(Opacity); // filling alpha.

                PdfCosDictionary extGStateOrig = new PdfCosDictionary();
                extGStateOrig["/Opacity"] = gsDict;

                resDict[PdfNames.ExtGState] = extGStateOrig;

                extGStateString = "/Opacity gs\r\n";
            }

            styleObject[PdfNames.Resources] = resDict; // set resource dictionary.

            PdfStandardRectangle parsedRectangle = Rectangle;

            double cropBoxWidth = parsedRectangle.Width;
            double cropBoxHeight = parsedRectangle.Height;

            int pageRotation = Rotation;

            // For quarter-turn rotations, width and height swap so that BBox is in the unrotated
            // frame. For example, a 100x50 Rect at rotation 90 gives BBox 0 0 50 100.
            if (pageRotation == 90 || pageRotation == -90 || pageRotation == 270 || pageRotation == -270)
            {
                cropBoxWidth = parsedRectangle.Height;
                cropBoxHeight = parsedRectangle.Width;
            }

            double[] pageBox = new double[] { 0, 0, cropBoxWidth, cropBoxHeight };
            styleObject[PdfNames.BBox] = new PdfCosArray(pageBox); // set bound box.

            // The matrix for this box and rotation is stored as /Matrix, which turns the form's
            // content to match the page rotation.
            double[] rotationMatrix = PdfContentStreamUtility.GetRotationMatrix(pageBox, pageRotation);
            styleObject[PdfNames.Matrix] = new PdfCosArray(rotationMatrix);

            styleObject.InternalStream = new PdfBlockStream(); // set an empty block stream to the object
            PdfTokenWriter.WriteText(styleObject.InternalStream, extGStateString);

            double borderWidth = BorderWidth;
            // The paint operator is chosen by index: a border adds 2 and a fill adds 1. Border and
            // fill give 3, which is "B"; fill only gives 1, "f"; border only gives 2, "S"; neither
            // gives 0, so the path is built but not painted.
            string[] pathConstructorOption = new string[] { "", "f", "S", "B" };
            int pcOption = 0;

            if (BorderColor != null && borderWidth > 0)
            {
                // GetComponents fills the shared doubleBuffer and returns how many components it
                // wrote. The true flag marks this as the stroking color, while the call below
                // passes false for the fill.
                int bufferSize = BorderColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(styleObject.InternalStream, doubleBuffer, 0, bufferSize, true);
                // pcOption is set to 2, not incremented, so the fill's ++ that follows lands on 3.
                pcOption = 2;
            }

            if (InteriorColor != null)
            {
                int bufferSize = InteriorColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(styleObject.InternalStream, doubleBuffer, 0, bufferSize, false);
                pcOption++;
            }

            if (borderWidth > 0)
            {
                PdfTokenWriter.WriteNumber(styleObject.InternalStream, new double[] { borderWidth });
                PdfTokenWriter.WriteText(styleObject.InternalStream, "w\n");
            }

            // The rectangle is inset by half the border width, because a stroke is centered on its
            // path and would otherwise spill outside BBox. For example, width 2 in a 20x10 box
            // gives "1 1 18 8 re".
            PdfTokenWriter.WriteNumber(styleObject.InternalStream, new double[] { borderWidth / 2, borderWidth / 2, cropBoxWidth - borderWidth, cropBoxHeight - borderWidth });
            PdfTokenWriter.WriteText(styleObject.InternalStream, "re\n");
            PdfTokenWriter.WriteText(styleObject.InternalStream, pathConstructorOption[pcOption] + "\n");

            // Compression happens only after all operators have been written, and /Filter records
            // it so that readers decode the stream.
            styleObject.InternalStream = StreamFilters.FlateEncode(styleObject.InternalStream);
            styleObject[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary container = new PdfCosDictionary();
            container[PdfNames.N] = styleObject; // normal appearance stream.

            // The whole /AP dictionary is replaced, so any appearance assigned earlier is
            // discarded. The appearance field is updated to match the new stream.
            ProcessActivity[PdfNames.AP] = container;

            appearance = new PdfAnnotationAppearance(styleObject);
        }
    }
}
