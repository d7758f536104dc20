/*
 * Rewrites PDF page content so that colours are drawn as single gray levels. TransformOperator
 * receives each content-stream operator in turn and tracks the current stroke and fill colour
 * spaces on stacks that follow q/Q nesting. It emits exactly one operator per input: colour-space
 * selections become DeviceGray (Pattern spaces excepted), and colour values are mapped through the
 * source space and weighted 0.21/0.72/0.07 into one gray component. Resolved colour spaces are
 * cached per content-stream container by resource name. Inline and XObject images go through
 * ConvertImageToGray, which either rewrites an Indexed palette or decodes the pixels and rebuilds
 * them as an 8-bit DeviceGray stream using GrayCosStream and ReadSample.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Converts document or page to gray.
    /// </summary>
    public class PdfConvertToGrayTransform : PdfPageTransform
    {
        /// <summary>
        /// Stroke and fill colour-space stacks hold one entry per open q level, and the last entry
        /// is the current space. They keep the source colour space that was selected, not the
        /// DeviceGray written to the output, so later sc/scn operands can still be decoded in their
        /// original model.
        /// </summary>
        private List<PdfColorSpace> m_strokeColorSpaceStack;
        private List<PdfColorSpace> m_fillColorSpaceStack;
        /// <summary>
        /// Scratch buffer that NormalizeComponents writes into. It is allocated once and shared by
        /// every colour conversion in this class, so each result must be read before the next
        /// NormalizeComponents call overwrites it.
        /// </summary>
        private double[] m_colorComponents;
        /// <summary>
        /// Cache of resolved colour spaces, keyed first by the content-stream container being
        /// transformed and then by the resource name used in the cs/CS operator.
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> m_colorSpaceByContainer;

        /// <summary>
        /// Creates PdfConvertToGrayTransform object.
        /// </summary>
        public PdfConvertToGrayTransform()
        {
            // Each stack starts with one DeviceGray entry, which gives the current space before
            // any cs/CS operator or q has been seen.
            m_strokeColorSpaceStack = new List<PdfColorSpace>();
            m_strokeColorSpaceStack.Add(new PdfGrayColorSpace());

            m_fillColorSpaceStack = new List<PdfColorSpace>();
            m_fillColorSpaceStack.Add(new PdfGrayColorSpace());

            m_colorSpaceByContainer = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();

            m_colorComponents = new double[8];
        }

        /// <summary>
        /// Transforms operator.
        /// </summary>
        /// <param name="input">Input operator.</param>
        /// <param name="output">Ouput operator.</param>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            // q pushes a copy of the current stroke and fill spaces, so a cs inside the saved
            // state changes only the new top entry.
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                m_strokeColorSpaceStack.Add(m_strokeColorSpaceStack[m_strokeColorSpaceStack.Count - 1]);
                m_fillColorSpaceStack.Add(m_fillColorSpaceStack[m_fillColorSpaceStack.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // Q pops the entry pushed by the matching q, and the space that was current before
                // that q becomes current again.
                m_strokeColorSpaceStack.RemoveAt(m_strokeColorSpaceStack.Count - 1);
                m_fillColorSpaceStack.RemoveAt(m_fillColorSpaceStack.Count - 1);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                PdfColorSpace colorSpace = null;

                PdfCosName colorSpaceID = null;

                // This branch is entered only for the two colour-space operator types, so when the
                // cast to the stroke operator fails, the input is taken to be the fill operator.
                var strokeCs = input as PdfSetStrokeColorSpaceOperator;

                if (strokeCs != null)
                {
                    colorSpaceID = strokeCs.ColorSpaceID;
                }
                else
                {
                    var fillCs = input as PdfSetFillColorSpaceOperator;
                    colorSpaceID = fillCs.ColorSpaceID;
                }

                // The cache is keyed by the current Context, so the same name used in different
                // containers resolves against each container's own resources.
                if (!m_colorSpaceByContainer.ContainsKey(this.Context))
                {
                    m_colorSpaceByContainer[this.Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                }

                var csDictionary = m_colorSpaceByContainer[this.Context];

                // Only spaces that resolved to a non-null object are stored, so a cached hit
                // always yields a usable colour space.
                if (csDictionary.ContainsKey(colorSpaceID))
                {
                    colorSpace = csDictionary[colorSpaceID];
                }
                else
                {
                    // Device colour spaces and the plain Pattern space are built straight from
                    // their names. Every other name must be looked up in the container's
                    // ColorSpace resources.
                    if (colorSpaceID.Value == "/DeviceRGB" || colorSpaceID.Value == "/DeviceCMYK" || colorSpaceID.Value == "/DeviceGray")
                    {
                        colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceID);
                    }
                    else if (colorSpaceID.Value == "/Pattern")
                    {
                        colorSpace = new PdfPatternColorSpace(null);
                    }
                    else
                    {
                        // The name is looked up in Resources, then in ColorSpace, then under the
                        // name itself. If any of these levels is missing, colorSpace stays null.
                        var resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

                        if (resources != null)
                        {
                            var colorSpacesDictionary = resources[PdfNames.ColorSpace] as PdfCosDictionary;

                            if (colorSpacesDictionary != null)
                            {
                                var cosColoSpace = colorSpacesDictionary[colorSpaceID];

                                if (cosColoSpace != null)
                                {
                                    colorSpace = PdfColorSpace.CreateFromCosColorSpace(cosColoSpace);
                                }
                            }
                        }
                    }
                }

                // If nothing was resolved, the operator is emitted unchanged, the stacks keep
                // their previous space, and nothing is cached.
                if (colorSpace != null)
                {
                    // Indexed spaces get Init called every time they are selected, whether they
                    // came from the cache or were just created, before any sc/scn value is decoded
                    // through them.
                    if (colorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        colorSpace.Init();
                    }

                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        // The stack records the resolved source space while the output operator is
                        // switched to DeviceGray. This is what lets the later sc/SC branches
                        // decode the original operands and emit a one-component gray value.
                        m_strokeColorSpaceStack[m_strokeColorSpaceStack.Count - 1] = colorSpace;

                        // For a Pattern space the cs operator is kept as written, so that the scn
                        // operands that follow can still name a pattern.
                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }
                    else
                    {
                        m_fillColorSpaceStack[m_fillColorSpaceStack.Count - 1] = colorSpace;

                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }

                    // The space is stored after the Init call, so a later lookup of the same name
                    // in this container reuses the same object.
                    csDictionary[colorSpaceID] = colorSpace;
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                var setStrokeColorOperator = input as PdfSetStrokeColorOperator;

                // Operands are interpreted in the space on top of the stroke stack, which the
                // cs/CS branch above has kept up to date.
                PdfColorSpace colorSpace = m_strokeColorSpaceStack[m_strokeColorSpaceStack.Count - 1];

                // NormalizeComponents writes its result into the shared m_colorComponents buffer.
                // BaseType tells which model that result is in.
                colorSpace.NormalizeComponents(setStrokeColorOperator.ColorComponents, 0, m_colorComponents, 0);

                // One component is enough because the output colour space was switched to
                // DeviceGray when CS was rewritten.
                double[] processedComponents = new double[1];

                // If BaseType is none of RGB, CMYK or gray, the gray value stays 0.
                if (colorSpace.BaseType == PdfColorSpaceType.Rgb)
                {
                    // Weights sum to 1, so white (1, 1, 1) stays 1 and pure red (1, 0, 0) becomes
                    // 0.21.
                    processedComponents[0] = 0.21 * m_colorComponents[0] + 0.72 * m_colorComponents[1] + 0.07 * m_colorComponents[2];
                }
                else if (colorSpace.BaseType == PdfColorSpaceType.Cmyk)
                {
                    double r = 0;
                    double g = 0;
                    double b = 0;

                    // CMYK values are first converted to RGB by PdfColorUtility and then weighted
                    // the same way as RGB.
                    PdfColorUtility.ConvertCmykToRgb(m_colorComponents, 0, ref r, ref g, ref b);

                    processedComponents[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                }
                else if (colorSpace.BaseType == PdfColorSpaceType.Gray)
                {
                    processedComponents[0] = m_colorComponents[0];
                }

                // The original operator is replaced by an SC with the single gray value.
                input = new PdfSetStrokeColorOperator(processedComponents);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                // The fill path mirrors the stroke path, using the fill stack and emitting sc.
                var setFillColorOperator = input as PdfSetFillColorOperator;

                PdfColorSpace colorSpace = m_fillColorSpaceStack[m_fillColorSpaceStack.Count - 1];

                colorSpace.NormalizeComponents(setFillColorOperator.ColorComponents, 0, m_colorComponents, 0);

                double[] processedComponents = new double[1];

                if (colorSpace.BaseType == PdfColorSpaceType.Rgb)
                {
                    processedComponents[0] = 0.21 * m_colorComponents[0] + 0.72 * m_colorComponents[1] + 0.07 * m_colorComponents[2];
                }
                else if (colorSpace.BaseType == PdfColorSpaceType.Cmyk)
                {
                    double r = 0;
                    double g = 0;
                    double b = 0;

                    PdfColorUtility.ConvertCmykToRgb(m_colorComponents, 0, ref r, ref g, ref b);

                    processedComponents[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                }
                else if (colorSpace.BaseType == PdfColorSpaceType.Gray)
                {
                    processedComponents[0] = m_colorComponents[0];
                }

                input = new PdfSetFillColorOperator(processedComponents);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                var setStrokeColorNOperator = input as PdfSetStrokeColorNOperator;

                PdfColorSpace colorSpace = m_strokeColorSpaceStack[m_strokeColorSpaceStack.Count - 1];

                // Under a Pattern space the scn/SCN operands name a pattern, so the operator is
                // passed through untouched.
                if (colorSpace.Type != PdfColorSpaceType.Pattern)
                {
                    colorSpace.NormalizeComponents(setStrokeColorNOperator.ColorComponents, 0, m_colorComponents, 0);

                    double[] processedComponents = new double[1];

                    if (colorSpace.BaseType == PdfColorSpaceType.Rgb)
                    {
                        processedComponents[0] = 0.21 * m_colorComponents[0] + 0.72 * m_colorComponents[1] + 0.07 * m_colorComponents[2];
                    }
                    else if (colorSpace.BaseType == PdfColorSpaceType.Cmyk)
                    {
                        double r = 0;
                        double g = 0;
                        double b = 0;

                        PdfColorUtility.ConvertCmykToRgb(m_colorComponents, 0, ref r, ref g, ref b);

                        processedComponents[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                    }
                    else if (colorSpace.BaseType == PdfColorSpaceType.Gray)
                    {
                        processedComponents[0] = m_colorComponents[0];
                    }

                    // The SCN is replaced by plain SC carrying one gray component, which is valid
                    // because the current output space is DeviceGray.
                    input = new PdfSetStrokeColorOperator(processedComponents);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                var setFillColorNOperator = input as PdfSetFillColorNOperator;

                PdfColorSpace colorSpace = m_fillColorSpaceStack[m_fillColorSpaceStack.Count - 1];

                // Same handling as the stroke case: pattern fills pass through, and other values
                // become sc with one gray component.
                if (colorSpace.Type != PdfColorSpaceType.Pattern)
                {
                    colorSpace.NormalizeComponents(setFillColorNOperator.ColorComponents, 0, m_colorComponents, 0);

                    double[] processedComponents = new double[1];

                    if (colorSpace.BaseType == PdfColorSpaceType.Rgb)
                    {
                        processedComponents[0] = 0.21 * m_colorComponents[0] + 0.72 * m_colorComponents[1] + 0.07 * m_colorComponents[2];
                    }
                    else if (colorSpace.BaseType == PdfColorSpaceType.Cmyk)
                    {
                        double r = 0;
                        double g = 0;
                        double b = 0;

                        PdfColorUtility.ConvertCmykToRgb(m_colorComponents, 0, ref r, ref g, ref b);

                        processedComponents[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                    }
                    else if (colorSpace.BaseType == PdfColorSpaceType.Gray)
                    {
                        processedComponents[0] = m_colorComponents[0];
                    }

                    input = new PdfSetFillColorOperator(processedComponents);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykStroke)
            {
                var setCmykStrokeOperator = input as PdfSetCmykStrokeOperator;

                // The four operator values are packed into an array so the shared CMYK-to-RGB
                // helper can read them from offset 0.
                double[] components = new double[] { setCmykStrokeOperator.C, setCmykStrokeOperator.M, setCmykStrokeOperator.Y, setCmykStrokeOperator.K };

                double r = 0;
                double g = 0;
                double b = 0;

                PdfColorUtility.ConvertCmykToRgb(components, 0, ref r, ref g, ref b);

                double value = 0.21 * r + 0.72 * g + 0.07 * b;

                // K becomes G, which sets DeviceGray for stroking implicitly, so no separate CS is
                // needed.
                input = new PdfSetGrayStrokeOperator(value);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykFill)
            {
                var setCmykFillOperator = input as PdfSetCmykFillOperator;

                double[] components = new double[] { setCmykFillOperator.C, setCmykFillOperator.M, setCmykFillOperator.Y, setCmykFillOperator.K };

                double r = 0;
                double g = 0;
                double b = 0;

                PdfColorUtility.ConvertCmykToRgb(components, 0, ref r, ref g, ref b);

                double value = 0.21 * r + 0.72 * g + 0.07 * b;

                // k becomes g in the same way.
                input = new PdfSetGrayFillOperator(value);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
            {
                var setRgbStrokeOperator = input as PdfSetRgbStrokeOperator;

                // Example: RG 0.2 0.4 0.6 gives 0.042 + 0.288 + 0.042 = 0.372, which is emitted as
                // G 0.372.
                double value = 0.21 * setRgbStrokeOperator.R + 0.72 * setRgbStrokeOperator.G + 0.07 * setRgbStrokeOperator.B;

                input = new PdfSetGrayStrokeOperator(value);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
            {
                var setRgbFillOperator = input as PdfSetRgbFillOperator;

                double value = 0.21 * setRgbFillOperator.R + 0.72 * setRgbFillOperator.G + 0.07 * setRgbFillOperator.B;

                input = new PdfSetGrayFillOperator(value);
            }
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                var beginImgDataOperator = input as PdfBeginImageDataOperator;
                // An inline image carries its colour space in its own dictionary rather than in
                // the page resources.
                var colorSpace = PdfColorSpace.CreateFromCosColorSpace(beginImgDataOperator.ImageDictionary[PdfNames.ColorSpace]);

                // Gray images, inline images whose ColorSpace cannot be resolved, and images
                // without data pass through unchanged.
                if (colorSpace != null && colorSpace.Type != PdfColorSpaceType.Gray && beginImgDataOperator.ImageData != null)
                {
                    // A temporary stream is built from the inline dictionary entries and the raw
                    // data bytes, so the same conversion code as for image XObjects can be used.
                    PdfCosStream imgStream = new PdfCosStream(beginImgDataOperator.ImageDictionary.Items);
                    imgStream.InternalStream = new PdfBlockStream();
                    imgStream.InternalStream.Write(beginImgDataOperator.ImageData, 0, beginImgDataOperator.ImageData.Length);

                    // false makes GrayCosStream leave the output bytes unencoded, so the data can
                    // be placed back inline as is.
                    var img = ConvertImageToGray(imgStream, colorSpace, false);

                    // The converted bytes and the ColorSpace, BitsPerComponent and Filter entries
                    // of the result are written back into the inline image operator, so the
                    // emitted operator describes the new data.
                    beginImgDataOperator.ImageData = ((PdfBlockStream)img.DecodedStream).ToArray();
                    beginImgDataOperator.ImageDictionary[PdfNames.ColorSpace] = img[PdfNames.ColorSpace];
                    beginImgDataOperator.ImageDictionary[PdfNames.BitsPerComponent] = img[PdfNames.BitsPerComponent];
                    beginImgDataOperator.ImageDictionary[PdfNames.Filter] = img[PdfNames.Filter];
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                var diplayImagexObjectOperator = input as PdfDisplayImageXObjectOperator;

                if (diplayImagexObjectOperator != null)
                {
                    var resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

                    if (resources != null)
                    {
                        var xObjectDictionary = resources[PdfNames.XObject] as PdfCosDictionary;

                        if (xObjectDictionary != null)
                        {
                            // The operand names an entry in the container's XObject resources. A
                            // missing entry or a non-stream entry is left alone.
                            var img = xObjectDictionary[diplayImagexObjectOperator.ImageID] as PdfCosStream;

                            if (img != null)
                            {
                                var cs = PdfColorSpace.CreateFromCosColorSpace(img[PdfNames.ColorSpace]);

                                // A replaced entry has DeviceGray as its ColorSpace, so this check
                                // keeps a later Do of the same name from converting the image
                                // again.
                                if (cs != null && cs.Type != PdfColorSpaceType.Gray)
                                {
                                    var image = ConvertImageToGray(img, cs, true);

                                    // The resource dictionary entry is overwritten, so every later
                                    // Do of this name in the container draws the converted image,
                                    // while the Do operator itself is emitted unchanged.
                                    xObjectDictionary[diplayImagexObjectOperator.ImageID] = image;
                                }
                            }
                        }
                    }
                }
            }

            // Every input yields exactly one output operator, either the original one or its
            // replacement.
            output.Add(input);
        }

        /// <summary>
        /// Clean up resources.
        /// </summary>
        protected override void CleanUp()
        {
            var resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        }

        /// <summary>
        /// Indexed images keep their pixel indices and only have their palette changed, and the
        /// source stream is returned. All other images are decoded and rebuilt as new 8-bit
        /// DeviceGray streams that keep the masks.
        /// </summary>
        private PdfCosStream ConvertImageToGray(PdfCosStream source, PdfColorSpace colorSpace, bool deleteOriginalImageStream)
        {
            // An Indexed image keeps its sample indices, and only the palette is rewritten on the
            // colour space object that was passed in. The source stream is returned.
            if (colorSpace.Type == PdfColorSpaceType.Indexed)
            {
                PdfIndexedColorSpace indexedColorSpace = colorSpace as PdfIndexedColorSpace;

                // A palette whose base is already gray is left as it is.
                if (indexedColorSpace.BaseColorSpace.BaseType != PdfColorSpaceType.Gray)
                {
                    indexedColorSpace.Init();

                    var rgbColorTable = indexedColorSpace.RgbColorTable;

                    // RgbColorTable holds three bytes per palette entry, so a 768-byte table gives
                    // 256 gray entries.
                    int count = rgbColorTable.Length / 3;

                    byte[] grayColorTable = new byte[count];

                    for (int i = 0; i < count; i++)
                    {
                        // Adding 0.5 before the byte cast rounds to the nearest value. Example:
                        // entry (255, 0, 0) gives 53.55 + 0.5 = 54.05, which becomes 54, and white
                        // gives 255.5, which becomes 255.
                        grayColorTable[i] = (byte)(0.21 * rgbColorTable[3 * i] + 0.72 * rgbColorTable[3 * i + 1] + 0.07 * rgbColorTable[3 * i + 2] + 0.5);
                    }

                    // With a gray base, each palette entry is now a single byte, matching the new
                    // table.
                    indexedColorSpace.BaseColorSpace = new PdfGrayColorSpace();
                    indexedColorSpace.ColorTable = grayColorTable;
                }
            }
            else
            {
                // Every other image is decoded so that GrayCosStream can read its samples row by
                // row.
                var img = PdfImageDecoder.DecodeImage(source, true);

                // source now refers to the new stream, so the mask entries below are set on the
                // converted image and not on the original.
                source = GrayCosStream(img, deleteOriginalImageStream);
                // The soft mask and a stencil mask stay with the new image. A colour key mask is
                // given in the old colour space, so it is not carried over.
                source[PdfNames.SMask] = img.ImageXObject[PdfNames.SMask];
                source[PdfNames.Mask] = img.ImageXObject[PdfNames.Mask] as PdfCosStream;
            }

            return source;
        }

        /// <summary>
        /// Reads sample number index from a packed row, most significant bits first. Sixteen-bit
        /// samples are read as two big-endian bytes. For smaller depths the byte and the shift come
        /// from the bit offset: for example, with 4 bits per component, index 3 is at bit 12, so it
        /// is byte 1 with shift 8-4-4 = 0, which is the low nibble.
        /// </summary>
        internal static int ReadSample(byte[] line, int index, int bitsPerComponent)
        {
            if (bitsPerComponent == 16)
            {
                return (line[2 * index] << 8) | line[2 * index + 1];
            }

            int bitOffset = index * bitsPerComponent;
            // With 2 bits per component, index 1 gives bit offset 2 and shift 4, so the byte is
            // shifted right 4 and masked with 3.
            int shift = 8 - bitsPerComponent - (bitOffset & 7);
            return (line[bitOffset >> 3] >> shift) & ((1 << bitsPerComponent) - 1);
        }

        private PdfCosStream GrayCosStream(PdfVisualImage img, bool deleteOriginalImageStream)
        {
            // Receives one output byte per pixel, so a full image gives width × height bytes.
            PdfBlockStream imgStream = new PdfBlockStream();

            int y, x, j;

            int componentsCount = img.ColorSpace.ColorComponentCount;
            int width = img.Width;
            int height = img.Height;

            // RGB images at 8 bits take a shortcut that weights the raw bytes directly, without
            // calling NormalizeComponents.
            bool isRgb = img.ColorSpace.Type == PdfColorSpaceType.Rgb;

            if (img.BitsPerComponent == 8)
            {
                double[] toolbar = new double[componentsCount];

                double r = 0;
                double g = 0;
                double b = 0;

                double outValue = 0;

                // One row at 8 bits is width × components bytes, and each Read call takes exactly
                // one row.
                byte[] wline = new byte[img.Width * componentsCount];

                for (y = 0; y < height; y++)
                {
                    img.ImageStream.Read(wline, 0, wline.Length);

                    for (x = 0; x < width; x++)
                    {
                        if (isRgb)
                        {
                            // This works on raw 0–255 values, so only the rounding step is needed.
                            // Example: (255, 255, 255) gives 255 + 0.5, which becomes 255.
                            outValue = 0.21 * wline[x * 3] + 0.72 * wline[x * 3 + 1] + 0.07 * wline[x * 3 + 2];
                            imgStream.WriteByte((byte)(outValue + 0.5));
                        }
                        else
                        {
                            for (j = 0; j < componentsCount; j++)
                            {
                                // Other spaces get their samples scaled to the range 0–1 before
                                // NormalizeComponents is called, and the result is scaled back by 255
                                // below.
                                toolbar[j] = wline[x * componentsCount + j] / 255.0;
                            }

                            // The result is read from the shared buffer before the next pixel
                            // overwrites it.
                            img.ColorSpace.NormalizeComponents(toolbar, 0, m_colorComponents, 0);

                            if (img.ColorSpace.BaseType == PdfColorSpaceType.Rgb)
                            {
                                outValue = 0.21 * m_colorComponents[0] + 0.72 * m_colorComponents[1] + 0.07 * m_colorComponents[2];
                            }
                            else if (img.ColorSpace.BaseType == PdfColorSpaceType.Cmyk)
                            {
                                PdfColorUtility.ConvertCmykToRgb(m_colorComponents, 0, ref r, ref g, ref b);

                                outValue = 0.21 * r + 0.72 * g + 0.07 * b;
                            }
                            else if (img.ColorSpace.BaseType == PdfColorSpaceType.Gray)
                            {
                                outValue = m_colorComponents[0];
                            }

                            // outValue is in 0–1 here, so multiplying by 255 and adding 0.5 gives
                            // the rounded output byte.
                            imgStream.WriteByte((byte)(outValue * 255.0 + 0.5));
                        }
                    }
                }
            }
            else
            {
                double[] toolbar = new double[componentsCount];

                double r = 0;
                double g = 0;
                double b = 0;

                double outValue = 0;

                int bpc = img.BitsPerComponent;
                // The largest sample at this depth, used to scale samples to 0–1. For example, it
                // is 15 at 4 bits, so a sample of 15 becomes 1.0.
                double maxValue = (1 << bpc) - 1;

                // Rows are padded to whole bytes. Example: width 5, 3 components, 4 bits per
                // component is 60 bits, giving (60+7)/8 = 8 bytes. Reading one padded row at a
                // time skips the padding bits.
                byte[] wline = new byte[(img.Width * componentsCount * bpc + 7) / 8];

                for (y = 0; y < height; y++)
                {
                    img.ImageStream.Read(wline, 0, wline.Length);

                    for (x = 0; x < width; x++)
                    {
                        for (j = 0; j < componentsCount; j++)
                        {
                            // Samples are unpacked with ReadSample and divided by the depth's
                            // maximum, so every depth other than 8, including 16, shares this
                            // path.
                            toolbar[j] = ReadSample(wline, x * componentsCount + j, bpc) / maxValue;
                        }

                        img.ColorSpace.NormalizeComponents(toolbar, 0, m_colorComponents, 0);

                        if (img.ColorSpace.BaseType == PdfColorSpaceType.Rgb)
                        {
                            outValue = 0.21 * m_colorComponents[0] + 0.72 * m_colorComponents[1] + 0.07 * m_colorComponents[2];
                        }
                        else if (img.ColorSpace.BaseType == PdfColorSpaceType.Cmyk)
                        {
                            PdfColorUtility.ConvertCmykToRgb(m_colorComponents, 0, ref r, ref g, ref b);

                            outValue = 0.21 * r + 0.72 * g + 0.07 * b;
                        }
                        else if (img.ColorSpace.BaseType == PdfColorSpaceType.Gray)
                        {
                            outValue = m_colorComponents[0];
                        }

                        imgStream.WriteByte((byte)(outValue * 255.0 + 0.5));
                    }
                }
            }

            // The buffer is rewound so that encoding, or a later reader, starts at the first
            // pixel.
            imgStream.Position = 0;

            PdfCosStream cosStream = new PdfCosStream();

            cosStream[PdfNames.Type] = PdfNames.XObject;
            cosStream[PdfNames.Subtype] = PdfNames.Image;
            cosStream[PdfNames.Width] = new PdfCosNumber(img.Width);
            cosStream[PdfNames.Height] = new PdfCosNumber(img.Height);
            cosStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
            // The output is always 8-bit DeviceGray, whatever the source depth or colour space
            // was.
            cosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            // When the flag is set, the pixels are Flate-encoded and the Filter entry is added.
            if (deleteOriginalImageStream)
            {
                cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
                cosStream.InternalStream = StreamFilters.FlateEncode(imgStream);
            }
            else
            {
                // Otherwise the raw bytes are attached and no Filter entry is set.
                cosStream.InternalStream = imgStream;
            }

            return cosStream;
        }
    }
}
