/*
 * Rewrites a page's content stream so that its colours are expressed in DeviceCMYK.
 * TransformOperator is called once per operator and appends its result to the output list. Before
 * the first operator it emits a CMYK colour space and a black colour for both stroke and fill. Two
 * parallel stacks, pushed by q and popped by Q, track the current stroke and fill colour spaces,
 * so later colour operators are read in their source space and re-emitted as four CMYK values.
 * Inline images and image XObjects in other spaces are re-encoded through ConvertImage,
 * CreateCmykImage and ConvertMatte, which share componentBuffer with the operator code.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Provides functionality for color models conversion.
    /// </summary>
    public class PdfConvertToCmykTransform : PdfPageTransform
    {
        /// <summary>
        /// Stack of stroke colour spaces, one entry per open q level, where the last entry is the
        /// current space. Every lookup uses Count - 1, so the list must never become empty.
        /// </summary>
        private List<PdfColorSpace> strokeColorSpaces;
        /// <summary>
        /// Fill counterpart of strokeColorSpaces. It is pushed and popped in step with it, so both
        /// lists always have the same length.
        /// </summary>
        private List<PdfColorSpace> fillColorSpaces;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfConvertToCmykTransform"/> class.
        /// </summary>
        public PdfConvertToCmykTransform()
        {
            // Both stacks start with a gray space, the PDF initial colour space, so colour
            // operators seen before any cs or CS are read as gray.
            this.strokeColorSpaces = new List<PdfColorSpace>();
            this.strokeColorSpaces.Add(new PdfGrayColorSpace());
            this.fillColorSpaces = new List<PdfColorSpace>();
            this.fillColorSpaces.Add(new PdfGrayColorSpace());
            this.colorSpaceCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();

            // Scratch output for NormalizeComponents, reused by every conversion in the class.
            // Only its first one, three or four slots are read afterwards, depending on the base
            // family. Because it is shared, calls on one instance must not overlap.
            this.componentBuffer = new double[8];
            // Cleared once the preamble is emitted, and nothing sets it back. The preamble is
            // therefore written once per instance, before the first operator the instance sees.
            this.isFirstOperator = true;
        }

        private double[] componentBuffer;
        /// <summary>
        /// Maps each content stream container (the Context) to the colour spaces already resolved
        /// by name in it, so a name used by many cs or CS operators is built only once. Keying by
        /// container keeps the same name in different resource dictionaries apart.
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> colorSpaceCache;
        private bool isFirstOperator;

        /// <summary>
        /// Transforms PDF content stream operator.
        /// </summary>
        /// <param name="input"><see cref="PdfContentStreamOperator"/>.</param>
        /// <param name="output">The transformation results.</param>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            // The four preamble operators go ahead of the input operator. They make DeviceCMYK the
            // current space for stroke and fill, with colour (0, 0, 0, 1), which is black, so
            // content that sets no colour still draws black as it does in the source.
            if (isFirstOperator == true)
            {
                PdfSetStrokeColorSpaceOperator namedColor1;
                namedColor1 = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
                output.Add(namedColor1);

                PdfSetStrokeColorOperator namedColor2;
                double[] arrcheck = new double[4];
                arrcheck[3] = 1d;
                namedColor2 = new PdfSetStrokeColorOperator(arrcheck);
                output.Add(namedColor2);

                PdfSetFillColorSpaceOperator namedColor3;
                namedColor3 = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
                output.Add(namedColor3);

                PdfSetFillColorOperator namedColor4;
                double[] arrmin = new double[4];
                arrmin[3] = 1d;
                namedColor4 = new PdfSetFillColorOperator(arrmin);
                output.Add(namedColor4);
                isFirstOperator = false;
            }

            // q copies the current entry onto each stack, so a space set inside the saved state is
            // discarded by the matching Q. The q operator itself passes through unchanged.
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                this.strokeColorSpaces.Add(this.strokeColorSpaces[strokeColorSpaces.Count - 1]);
                this.fillColorSpaces.Add(this.fillColorSpaces[fillColorSpaces.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // Q drops the top entry. This relies on q and Q being balanced in the stream,
                // because each list must keep its base entry for the Count - 1 lookups.
                this.strokeColorSpaces.RemoveAt(strokeColorSpaces.Count - 1);
                this.fillColorSpaces.RemoveAt(fillColorSpaces.Count - 1);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                PdfColorSpace namedColor1 = null;
                PdfCosName namedColor2 = null;
                // One branch serves both CS and cs. The operator is first tried as the stroke
                // form, and otherwise it is taken as the fill form to read the space name.
                PdfSetStrokeColorSpaceOperator namedColor3 = input as PdfSetStrokeColorSpaceOperator;
                if (namedColor3 != null)
                {
                    namedColor2 = namedColor3.ColorSpaceID;
                }
                else
                {
                    PdfSetFillColorSpaceOperator namedColor4 = input as PdfSetFillColorSpaceOperator;
                    namedColor2 = namedColor4.ColorSpaceID;
                }

                // The name map for a container is created the first time a colour space operator
                // is seen in it.
                if (this.colorSpaceCache.ContainsKey(this.Context) == false)
                {
                    this.colorSpaceCache[this.Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                }
                var enabled = this.colorSpaceCache[this.Context];
                // Resolution order is the cached entry first, then the three device names and
                // Pattern built directly, then the ColorSpace subdictionary of the container's
                // Resources. Names keep their leading slash in Value, which is why the compared
                // strings include it.
                if (enabled.ContainsKey(namedColor2))
                {
                    namedColor1 = enabled[namedColor2];
                }
                else if (namedColor2.Value == "/DeviceRGB" || namedColor2.Value == "/DeviceCMYK" || namedColor2.Value == "/DeviceGray")
                {
                    namedColor1 = PdfColorSpace.CreateFromCosColorSpace(namedColor2);
                }
                else if (namedColor2.Value == "/Pattern")
                {
                    // A bare Pattern space is built with no underlying space.
                    namedColor1 = new PdfPatternColorSpace(null);
                }
                else
                {
                    // A name found nowhere leaves namedColor1 null. In that case the stacks keep
                    // their previous space and the operator is written out unchanged.
                    PdfCosDictionary check = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (check != null)
                    {
                        PdfCosDictionary vals = check[PdfNames.ColorSpace] as PdfCosDictionary;
                        if (vals != null)
                        {
                            PdfCosObject o = vals[namedColor2];
                            if (o != null)
                            {
                                namedColor1 = PdfColorSpace.CreateFromCosColorSpace(o);
                            }
                        }
                    }
                }

                if (namedColor1 != null)
                {
                    // Init is called each time an Indexed space is selected, whether it was
                    // freshly built or taken from the cache.
                    if (namedColor1.Type == PdfColorSpaceType.Indexed)
                    {
                        namedColor1.Init();
                    }

                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        // The source space is recorded on the stack so later SC or SCN values are
                        // read in it, while the emitted operator selects DeviceCMYK. A Pattern
                        // space keeps the original operator, so pattern names given by a later SCN
                        // still refer to a pattern space.
                        this.strokeColorSpaces[strokeColorSpaces.Count - 1] = namedColor1;
                        if (namedColor1.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
                        }
                    }
                    else
                    {
                        this.fillColorSpaces[fillColorSpaces.Count - 1] = namedColor1;
                        if (namedColor1.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
                        }
                    }

                    // The resolved space is cached under its name. CS and cs with the same name
                    // then share one object, whichever came first.
                    enabled[namedColor2] = namedColor1;
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                double[] left = new double[4];
                var namedColor1 = input as PdfSetStrokeColorOperator;
                // The components are read through the current stroke space into componentBuffer.
                // The family reported by BaseType then decides how those values become four
                // CMYK values. For any other family, the result stays (0, 0, 0, 0).
                strokeColorSpaces[strokeColorSpaces.Count - 1].NormalizeComponents(namedColor1.ColorComponents, 0, componentBuffer, 0);
                if (strokeColorSpaces[strokeColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Rgb)
                {
                    PdfColorUtility.RgbToCmyk(componentBuffer[0], componentBuffer[1], componentBuffer[2], out left[0], out left[1], out left[2], out left[3]);
                }
                else if (strokeColorSpaces[strokeColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Cmyk)
                {
                    for (int len = 0; len < left.Length; len++)
                    {
                        left[len] = componentBuffer[len];
                    }
                }
                else if (strokeColorSpaces[strokeColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Gray)
                {
                    left[3] = 1 - componentBuffer[0];
                }

                // SC is re-emitted with four values under the DeviceCMYK space selected by the
                // rewritten CS. For example, a gray value of 0.25 becomes (0, 0, 0, 0.75).
                input = new PdfSetStrokeColorOperator(left);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                // Fill twin of the SC branch. Components are normalised through the current fill
                // space and mapped according to its base family.
                double[] left = new double[4];
                PdfSetFillColorOperator namedColor1 = input as PdfSetFillColorOperator;
                fillColorSpaces[fillColorSpaces.Count - 1].NormalizeComponents(namedColor1.ColorComponents, 0, componentBuffer, 0);
                if (fillColorSpaces[fillColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Rgb)
                {
                    PdfColorUtility.RgbToCmyk(componentBuffer[0], componentBuffer[1], componentBuffer[2], out left[0], out left[1], out left[2], out left[3]);
                }
                else if (fillColorSpaces[fillColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Cmyk)
                {
                    for (int len = 0; len < left.Length; len++)
                    {
                        left[len] = componentBuffer[len];
                    }
                }
                else if (fillColorSpaces[fillColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Gray)
                {
                    left[3] = 1 - componentBuffer[0];
                }

                input = new PdfSetFillColorOperator(left);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                // SCN is handled like SC unless the current stroke space is a pattern. In that
                // case the operator and its pattern name are written untouched.
                double[] left = new double[4];
                PdfSetStrokeColorNOperator namedColor1 = input as PdfSetStrokeColorNOperator;
                if (strokeColorSpaces[strokeColorSpaces.Count - 1].Type != PdfColorSpaceType.Pattern)
                {
                    strokeColorSpaces[strokeColorSpaces.Count - 1].NormalizeComponents(namedColor1.ColorComponents, 0, componentBuffer, 0);
                    if (strokeColorSpaces[strokeColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Rgb)
                    {
                        PdfColorUtility.RgbToCmyk(componentBuffer[0], componentBuffer[1], componentBuffer[2], out left[0], out left[1], out left[2], out left[3]);
                    }
                    else if (strokeColorSpaces[strokeColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Cmyk)
                    {
                        for (int len = 0; len < left.Length; len++)
                        {
                            left[len] = componentBuffer[len];
                        }
                    }
                    else if (strokeColorSpaces[strokeColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Gray)
                    {
                        left[3] = 1 - componentBuffer[0];
                    }
                    // The result is written as a plain SC, because four numbers in DeviceCMYK need
                    // no pattern name.
                    input = new PdfSetStrokeColorOperator(left);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                double[] left = new double[4];
                PdfSetFillColorNOperator namedColor1 = input as PdfSetFillColorNOperator;
                // The same rule applies to scn under the current fill space: a pattern fill leaves
                // the operator as it is.
                if (fillColorSpaces[fillColorSpaces.Count - 1].Type != PdfColorSpaceType.Pattern)
                {
                    fillColorSpaces[fillColorSpaces.Count - 1].NormalizeComponents(namedColor1.ColorComponents, 0, componentBuffer, 0);
                    if (fillColorSpaces[fillColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Rgb)
                    {
                        PdfColorUtility.RgbToCmyk(componentBuffer[0], componentBuffer[1], componentBuffer[2], out left[0], out left[1], out left[2], out left[3]);
                    }
                    else if (fillColorSpaces[fillColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Cmyk)
                    {
                        for (int len = 0; len < left.Length; len++)
                        {
                            left[len] = componentBuffer[len];
                        }
                    }
                    else if (fillColorSpaces[fillColorSpaces.Count - 1].BaseType == PdfColorSpaceType.Gray)
                    {
                        left[3] = 1 - componentBuffer[0];
                    }
                    input = new PdfSetFillColorOperator(left);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetGrayStroke)
            {
                PdfSetGrayStrokeOperator namedColor1 = input as PdfSetGrayStrokeOperator;
                // G becomes K, with black equal to 1 minus the gray level. G 0.25 gives (0, 0, 0,
                // 0.75), and G 1, which is white, gives all zeros.
                input = new PdfSetCmykStrokeOperator(0, 0, 0, 1 - namedColor1.G);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetGrayFill)
            {
                PdfSetGrayFillOperator namedColor1 = input as PdfSetGrayFillOperator;
                // Fill form of the same rule, turning g into k.
                input = new PdfSetCmykFillOperator(0, 0, 0, 1 - namedColor1.G);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
            {
                PdfSetRgbStrokeOperator namedColor1 = input as PdfSetRgbStrokeOperator;
                // The three RGB values are gathered into an array before conversion, and RG is
                // replaced by K with the four results.
                double[] left = new double[3];
                left[0] = namedColor1.R;
                left[1] = namedColor1.G;
                left[2] = namedColor1.B;

                double[] right = new double[4];
                // Three RGB components are turned into four CMYK values by
                // PdfColorUtility.RgbToCmyk.
                PdfColorUtility.RgbToCmyk(left[0], left[1], left[2], out right[0], out right[1], out right[2], out right[3]);
                input = new PdfSetCmykStrokeOperator(right[0], right[1], right[2], right[3]);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
            {
                PdfSetRgbFillOperator namedColor1 = input as PdfSetRgbFillOperator;
                double[] left = new double[3];
                left[0] = namedColor1.R;
                left[1] = namedColor1.G;
                left[2] = namedColor1.B;

                double[] right = new double[4];
                PdfColorUtility.RgbToCmyk(left[0], left[1], left[2], out right[0], out right[1], out right[2], out right[3]);
                // rg becomes k by the same route as RG.
                input = new PdfSetCmykFillOperator(right[0], right[1], right[2], right[3]);
            }
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                PdfBeginImageDataOperator namedColor1 = input as PdfBeginImageDataOperator;
                // The space comes from the ColorSpace entry of the inline dictionary. A null
                // result leaves the image untouched.
                PdfColorSpace namedColor2 = PdfColorSpace.CreateFromCosColorSpace(namedColor1.ImageDictionary[PdfNames.ColorSpace]);
                // Inline images are rewritten only when their color space is recognised, is
                // neither gray nor CMYK, and the image carries data. The data is copied into a
                // temporary stream so that ConvertImage can handle it like an XObject. Compression
                // is off, and the converted bytes and their color space, depth and filter are
                // written back into the inline dictionary.
                if (namedColor2 != null && namedColor2.Type != PdfColorSpaceType.Gray && namedColor2.Type != PdfColorSpaceType.Cmyk && namedColor1.ImageData != null)
                {
                    // The temporary stream is built from the inline dictionary's items, so
                    // ConvertImage sees the same Width, Height and other entries as the inline
                    // image.
                    PdfCosStream check = new PdfCosStream(namedColor1.ImageDictionary.Items);
                    check.InternalStream = new PdfBlockStream();
                    check.InternalStream.Write(namedColor1.ImageData, 0, namedColor1.ImageData.Length);
                    PdfCosStream vals = ConvertImage(check, namedColor2, false);
                    namedColor1.ImageData = (vals.DecodedStream as PdfBlockStream).ToArray();
                    namedColor1.ImageDictionary[PdfNames.ColorSpace] = vals[PdfNames.ColorSpace];
                    namedColor1.ImageDictionary[PdfNames.BitsPerComponent] = vals[PdfNames.BitsPerComponent];
                    namedColor1.ImageDictionary[PdfNames.Filter] = vals[PdfNames.Filter];
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                // Only image XObjects are handled here. Other Do operators fail the cast and pass
                // through unchanged.
                PdfDisplayImageXObjectOperator namedColor1 = input as PdfDisplayImageXObjectOperator;
                if (namedColor1 != null)
                {
                    // The image is looked up by name in the XObject subdictionary of the
                    // container's Resources. If any level is missing, the operator is left
                    // unchanged.
                    PdfCosDictionary check = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (check != null)
                    {
                        PdfCosDictionary vals = check[PdfNames.XObject] as PdfCosDictionary;
                        if (vals != null)
                        {
                            PdfCosStream o = vals[namedColor1.ImageID] as PdfCosStream;
                            if (o != null)
                            {
                                PdfColorSpace rel = PdfColorSpace.CreateFromCosColorSpace(o[PdfNames.ColorSpace]);
                                if (rel != null && rel.Type != PdfColorSpaceType.Gray && rel.Type != PdfColorSpaceType.Cmyk)
                                {
                                    // The converted, Flate-compressed stream replaces the resource
                                    // entry under the same name, so the Do operator itself needs
                                    // no change. Once a non-Indexed image has been replaced, a
                                    // later Do of that name finds DeviceCMYK and is skipped.
                                    PdfCosStream left = ConvertImage(o, rel, true);
                                    vals[namedColor1.ImageID] = left;
                                }
                            }
                        }
                    }
                }
            }
            // Every input operator, rewritten or not, is added to output exactly once, after the
            // preamble on the first call.
            output.Add(input);
        }

        /// <summary>
        /// Cleanup function after page transformation.
        /// </summary>
        protected override void CleanUp()
        {
            PdfCosDictionary display = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        }

        /// <summary>
        /// Converts one image to CMYK and returns the stream to use. Indexed images keep their
        /// samples and only have their palette rewritten in the colour space object, while other
        /// images are fully decoded and rebuilt by CreateCmykImage. The soft mask is read first, so
        /// it can be reattached to a rebuilt image and have its Matte converted in either case.
        /// </summary>
        private PdfCosStream ConvertImage(PdfCosStream image, PdfColorSpace colorSpace, bool compress)
        {
            PdfCosDictionary display = image[PdfNames.SMask] as PdfCosDictionary;
            if (colorSpace.Type == PdfColorSpaceType.Indexed)
            {
                PdfIndexedColorSpace currImage = colorSpace as PdfIndexedColorSpace;
                // Palettes already based on gray or CMYK are left alone.
                if (currImage.BaseColorSpace.BaseType != PdfColorSpaceType.Gray && currImage.BaseColorSpace.BaseType != PdfColorSpaceType.Cmyk)
                {
                    currImage.Init();
                    double[] ctToken = currImage.EnableClient;
                    // The table is read as three values per entry. A table of 768 values gives 256
                    // entries and a CMYK table of 1024 bytes.
                    int index = ctToken.Length / 3;
                    double[] temp = new double[4];
                    byte[] cart = new byte[index * 4];
                    for (int i = 0; i < index; i++)
                    {
                        PdfColorUtility.RgbToCmyk(ctToken[3 * i], ctToken[3 * i + 1], ctToken[3 * i + 2], out temp[0], out temp[1], out temp[2], out temp[3]);
                        // Each value in the 0 to 1 range is scaled to a byte and rounded: 0.5
                        // gives 127.5 + 0.5 = 128.
                        cart[4 * i] = (byte)((temp[0] * 255) + 0.5);
                        cart[4 * i + 1] = (byte)((temp[1] * 255) + 0.5);
                        cart[4 * i + 2] = (byte)((temp[2] * 255) + 0.5);
                        cart[4 * i + 3] = (byte)((temp[3] * 255) + 0.5);
                    }
                    // The base is switched to CMYK after the new table is built. Sample indices
                    // stay valid because the number of entries does not change.
                    currImage.BaseColorSpace = new PdfCmykColorSpace();
                    currImage.ColorTable = cart;
                }
            }
            else
            {
                PdfVisualImage pixelProcessor = PdfImageDecoder.DecodeImage(image, true);
                image = CreateCmykImage(pixelProcessor, compress);
                // The new stream holds only the entries CreateCmykImage writes, so the soft mask
                // has to be put back explicitly.
                image[PdfNames.SMask] = display;
                // A stencil mask stays with the new image too. A color key mask is given in the
                // old color space, so it is not carried over.
                image[PdfNames.Mask] = pixelProcessor.ImageXObject[PdfNames.Mask] as PdfCosStream;
            }

            // Matte holds the pre-blended background colour in the parent image's colour space, so
            // it is converted to CMYK to match the new image.
            if (display != null)
            {
                PdfCosArray imgInfo = display[PdfNames.Matte] as PdfCosArray;
                if (imgInfo != null)
                {
                    display[PdfNames.Matte] = ConvertMatte(imgInfo, colorSpace);
                }
            }

            return image;
        }

        /// <summary>
        /// Builds an 8-bit DeviceCMYK image XObject from decoded samples, writing four bytes per
        /// pixel, so a 10 by 10 image gives 400 bytes. The base family of the source space picks
        /// the conversion, as it does for colour operators.
        /// </summary>
        private PdfCosStream CreateCmykImage(PdfVisualImage image, bool compress)
        {
            // The work buffer is the read buffer for one pixel and also the write buffer for its
            // four output bytes. The input bytes are copied into data before the first four are
            // overwritten.
            byte[] buffer = this.workBuffer;
            PdfBlockStream stream = new PdfBlockStream();

            // unit is the number of samples per pixel, for example 3 for an RGB image.
            int unit = image.ColorSpace.ColorComponentCount;

            // At 8 bits each pixel is read as `unit` bytes, scaled to the 0 to 1 range, and
            // written as 4 CMYK bytes. Any other depth is read a row at a time, as rows start on a
            // byte boundary, and each sample is scaled by its largest value.
            if (image.BitsPerComponent == 8)
            {
                double[] data = new double[unit];
                double[] result = new double[4];

                // The loop ends on the first short read, so trailing bytes that do not make up a
                // whole pixel produce no output.
                while (image.ImageStream.Read(this.workBuffer, 0, unit) == unit)
                {
                    for (int i = 0; i < unit; i++)
                    {
                        // Dividing by 255 maps byte 255 to 1.0 and byte 128 to about 0.502.
                        data[i] = buffer[i] / 255d;
                    }

                    image.ColorSpace.NormalizeComponents(data, 0, componentBuffer, 0);

                    if (image.ColorSpace.BaseType == PdfColorSpaceType.Rgb)
                    {
                        PdfColorUtility.RgbToCmyk(componentBuffer[0], componentBuffer[1], componentBuffer[2], out result[0], out result[1], out result[2], out result[3]);
                    }
                    else if (image.ColorSpace.BaseType == PdfColorSpaceType.Cmyk)
                    {
                        for (int j = 0; j < result.Length; j++)
                        {
                            result[j] = componentBuffer[j];
                        }
                    }
                    else if (image.ColorSpace.BaseType == PdfColorSpaceType.Gray)
                    {
                        // Gray sets C, M and Y to zero explicitly, because result is reused from
                        // the previous pixel. The RGB and CMYK branches overwrite all four values
                        // anyway.
                        result[0] = result[1] = result[2] = 0;
                        result[3] = 1 - componentBuffer[0];
                    }

                    // Values are rounded to the nearest byte: 0.75 gives 191.25 + 0.5 = 191.75,
                    // which is stored as 191.
                    buffer[0] = (byte)((result[0] * 255d) + 0.5);
                    buffer[1] = (byte)((result[1] * 255d) + 0.5);
                    buffer[2] = (byte)((result[2] * 255d) + 0.5);
                    buffer[3] = (byte)((result[3] * 255d) + 0.5);

                    stream.Write(buffer, 0, 4);
                }
            }
            else
            {
                double[] data = new double[unit];
                double[] result = new double[4];

                int bpc = image.BitsPerComponent;
                // The largest sample value is 15 at 4 bits per component and 1 at 1 bit.
                double maxValue = (1 << bpc) - 1;

                // Row length is rounded up to whole bytes. A width of 10 with 3 samples at 4 bits
                // gives (120 + 7) / 8 = 15 bytes.
                byte[] line = new byte[(image.Width * unit * bpc + 7) / 8];

                for (int y = 0; y < image.Height; y++)
                {
                    image.ImageStream.Read(line, 0, line.Length);

                    for (int x = 0; x < image.Width; x++)
                    {
                        for (int i = 0; i < unit; i++)
                        {
                            // The sample index x * unit + i counts from the start of the row. At 4
                            // bits, a sample of 12 becomes 12 / 15 = 0.8.
                            data[i] = PdfConvertToGrayTransform.ReadSample(line, x * unit + i, bpc) / maxValue;
                        }

                        image.ColorSpace.NormalizeComponents(data, 0, componentBuffer, 0);

                        if (image.ColorSpace.BaseType == PdfColorSpaceType.Rgb)
                        {
                            PdfColorUtility.RgbToCmyk(componentBuffer[0], componentBuffer[1], componentBuffer[2], out result[0], out result[1], out result[2], out result[3]);
                        }
                        else if (image.ColorSpace.BaseType == PdfColorSpaceType.Cmyk)
                        {
                            for (int j = 0; j < result.Length; j++)
                            {
                                result[j] = componentBuffer[j];
                            }
                        }
                        else if (image.ColorSpace.BaseType == PdfColorSpaceType.Gray)
                        {
                            result[0] = result[1] = result[2] = 0;
                            result[3] = 1 - componentBuffer[0];
                        }

                        buffer[0] = (byte)((result[0] * 255d) + 0.5);
                        buffer[1] = (byte)((result[1] * 255d) + 0.5);
                        buffer[2] = (byte)((result[2] * 255d) + 0.5);
                        buffer[3] = (byte)((result[3] * 255d) + 0.5);

                        stream.Write(buffer, 0, 4);
                    }
                }
            }

            // Rewinds the written data so that the encoder, or a later reader, starts at the first
            // byte.
            stream.Position = 0;

            PdfCosStream output = new PdfCosStream();
            output[PdfNames.Type] = PdfNames.XObject;
            output[PdfNames.Subtype] = PdfNames.Image;
            output[PdfNames.Width] = new PdfCosNumber(image.Width);
            output[PdfNames.Height] = new PdfCosNumber(image.Height);
            output[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
            // Output is always 8 bits per component, whatever the depth of the source.
            output[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            if (compress)
            {
                output[PdfNames.Filter] = PdfNames.FlateDecode;
                // With compression on, the stream is declared FlateDecode and wrapped by
                // StreamFilters.ListDirectory. The Filter entry and the stored bytes must stay in
                // step, so one must never be changed without the other.
                output.InternalStream = StreamFilters.FlateEncode(stream);
            }
            else
            {
                // Without compression no Filter entry is written, so the raw CMYK bytes are the
                // stream's content.
                output.InternalStream = stream;
            }

            return output;
        }

        /// <summary>
        /// Converts a soft mask's Matte array from the source space to four CMYK values. It uses
        /// the same family rules as the colour operators, and any other family yields zeros.
        /// </summary>
        private PdfCosArray ConvertMatte(PdfCosArray matte, PdfColorSpace colorSpace)
        {
            double[] directoryContent = new double[4];
            double[] data = matte.ToDoubleArray();
            colorSpace.NormalizeComponents(data, 0, componentBuffer, 0);

            if (colorSpace.BaseType == PdfColorSpaceType.Rgb)
            {
                PdfColorUtility.RgbToCmyk(componentBuffer[0], componentBuffer[1], componentBuffer[2], out directoryContent[0], out directoryContent[1], out directoryContent[2], out directoryContent[3]);
            }
            else if (colorSpace.BaseType == PdfColorSpaceType.Cmyk)
            {
                for (int i = 0; i < directoryContent.Length; i++)
                {
                    directoryContent[i] = componentBuffer[i];
                }
            }
            else if (colorSpace.BaseType == PdfColorSpaceType.Gray)
            {
                directoryContent[0] = directoryContent[1] = directoryContent[2] = 0;
                directoryContent[3] = 1 - componentBuffer[0];
            }

            return new PdfCosArray(directoryContent);
        }
    }
}
