/*
 * Rewrites page content stream operators so that colors and images end up in RGB.
 * TransformOperator tracks the current stroke and fill color spaces on two stacks that follow q
 * and Q. It rewrites CS and cs to DeviceRGB and converts the color operands that follow from the
 * tracked space into RGB triples. Gray and CMYK shortcut operators become their RGB forms
 * directly. Inline images and image XObjects in other spaces go through ConvertImageToRgb, which
 * relabels the image, rebuilds its palette, or resamples it through CreateRgbImage. All
 * conversions share the inherited byte workBuffer, which ConvertToRgb fills with 0 to 255 values
 * that are divided by 255 to give operands.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Internal;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Transforms
{
    public class PdfConvertToRgbTransform : PdfPageTransform
    {
        /// <summary>
        /// Stack of stroke color spaces with one entry per open q level. The last entry is the
        /// current stroke space, and it is read by SC and SCN.
        /// </summary>
        List<PdfColorSpace> graphicsSetList;
        /// <summary>
        /// Stack of fill color spaces, kept in step with the stroke stack by q and Q. The last
        /// entry is the current fill space, and it is read by sc and scn.
        /// </summary>
        List<PdfColorSpace> resources;
        /// <summary>
        /// Cache per content stream container that maps a color space name to its resolved space.
        /// Names are scoped to one container's resources, because the same name can mean a
        /// different space in another page or form.
        /// </summary>
        Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> pageColorSpaces;
        /// <summary>
        /// Set only in the constructor and cleared after the first operator, so the RGB black
        /// prefix is written once per instance.
        /// </summary>
        bool setDefaultCsFill;

        public PdfConvertToRgbTransform()
        {
            // Both stacks start with one gray entry, matching the PDF default DeviceGray for
            // stroke and fill. With this base entry, the Count - 1 lookups always have an element
            // to read.
            this.graphicsSetList = new List<PdfColorSpace>();
            this.graphicsSetList.Add(new PdfGrayColorSpace());
            this.resources = new List<PdfColorSpace>();
            this.resources.Add(new PdfGrayColorSpace());
            this.pageColorSpaces = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();

            this.setDefaultCsFill = true;
        }

        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            // Before the first operator, stroke and fill are set to DeviceRGB black, which is the
            // same color as the default gray 0, so the output starts in RGB.
            if (this.setDefaultCsFill)
            {
                PdfSetStrokeColorSpaceOperator setStrokeCS = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceRGB);                
                output.Add(setStrokeCS);

                PdfSetStrokeColorOperator setStrokeColor = new PdfSetStrokeColorOperator(new double[] { 0, 0, 0 });
                output.Add(setStrokeColor);

                PdfSetFillColorSpaceOperator setFillCS = new PdfSetFillColorSpaceOperator(PdfNames.DeviceRGB);
                output.Add(setFillCS);

                PdfSetFillColorOperator setFillColor = new PdfSetFillColorOperator(new double[] { 0, 0, 0 });
                output.Add(setFillColor);

                this.setDefaultCsFill = false;
            }
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q pushes the current entry again. The pushed item is the same object, so a later
                // CS or cs inside the block replaces only the top slot, and Q brings back the
                // outer space.
                this.graphicsSetList.Add(this.graphicsSetList[this.graphicsSetList.Count - 1]);
                this.resources.Add(this.resources[this.resources.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // Pops only while more than one entry remains. An unmatched Q then leaves the base
                // entry in place instead of emptying the list, which would make the Count - 1
                // index fail.
                if (this.graphicsSetList.Count > 1)
                {
                    this.graphicsSetList.RemoveAt(this.graphicsSetList.Count - 1);
                }
                if (this.resources.Count > 1)
                {
                    this.resources.RemoveAt(this.resources.Count - 1);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace ||
                    input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                PdfColorSpace colorSpace = null;
                PdfCosName colorSpaceID = null;
                // The name comes from whichever of the two operator classes the input is, CS for
                // stroke or cs for fill.
                PdfSetStrokeColorSpaceOperator setStrokeCSOp = input as PdfSetStrokeColorSpaceOperator;
                PdfSetFillColorSpaceOperator setFillCSOp;
                if (setStrokeCSOp != null)
                {
                    colorSpaceID = setStrokeCSOp.ColorSpaceID;
                }
                else
                {
                    setFillCSOp = input as PdfSetFillColorSpaceOperator;
                    colorSpaceID = setFillCSOp.ColorSpaceID;
                }
                // The per-container dictionary is created the first time a color space operator
                // appears in that container.
                if (!this.pageColorSpaces.ContainsKey(this.Context))
                {
                    this.pageColorSpaces[this.Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                }

                Dictionary<PdfCosName, PdfColorSpace> contColorSpaces = this.pageColorSpaces[this.Context];

                // A cached name skips both the device name test and the resource lookup.
                if (contColorSpaces.ContainsKey(colorSpaceID))
                {
                    colorSpace = contColorSpaces[colorSpaceID];
                }
                else
                {
                    // Value includes the leading slash, so a device name such as "/DeviceCMYK" is
                    // built directly and needs no resource entry.
                    if (colorSpaceID.Value == "/DeviceRGB" || colorSpaceID.Value == "/DeviceCMYK" || colorSpaceID.Value == "/DeviceGray")
                    {
                        colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceID);
                    }
                    else if (colorSpaceID.Value == "/Pattern")
                    {
                        // The pattern space is built with a null argument, and pattern operands
                        // are never converted below.
                        colorSpace = new PdfPatternColorSpace(null);
                    }
                    else
                    {
                        // Any other name is looked up in /Resources, then in /ColorSpace, then
                        // under the name itself. If any level is missing, colorSpace stays null.
                        PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

                        if (resources != null)
                        {
                            PdfCosDictionary csList = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                            if (csList != null)
                            {
                                PdfCosObject colorSpaceArray = csList[colorSpaceID];
                                if (colorSpaceArray != null)
                                {
                                    colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceArray);
                                }
                            }
                        }
                    }
                }
                // When the name does not resolve, the operator passes through unchanged, neither
                // stack is updated, and nothing is cached. Later color operators then convert with
                // the previous space.
                if (colorSpace != null)
                {
                    // Indexed spaces get Init before they become the current space, ahead of any
                    // ConvertToRgb call through them.
                    if (colorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        colorSpace.Init();
                    }
                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        // The top slot is replaced rather than pushed, so the change lasts only
                        // until the Q that closes the current q level.
                        this.graphicsSetList[this.graphicsSetList.Count - 1] = colorSpace;
                        // Pattern spaces keep the original CS, because SCN then names a pattern
                        // instead of giving numbers. Every other space is rewritten to DeviceRGB
                        // to match the three-value colors produced below.
                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceRGB);
                        }
                    }
                    else
                    {
                        this.resources[this.resources.Count - 1] = colorSpace;
                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceRGB);
                        }
                    }
                    // Stored after resolution, so the next CS or cs with the same name in this
                    // container reuses this object.
                    contColorSpaces[colorSpaceID] = colorSpace;
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                // SC values are converted only when the current stroke space is not already RGB.
                // Example: a workBuffer value of 255 gives 1.0, and 128 gives about 0.502.
                if (this.graphicsSetList[this.graphicsSetList.Count - 1].Type != PdfColorSpaceType.Rgb)
                {
                    PdfSetStrokeColorOperator setStrokeColor = input as PdfSetStrokeColorOperator;
                    this.graphicsSetList[this.graphicsSetList.Count - 1].ConvertToRgb(setStrokeColor.ColorComponents, 0, this.workBuffer, 0);
                    double[] rgb = new double[3];
                    for (int i = 0; i < 3; i++)
                    {
                        rgb[i] = this.workBuffer[i] / 255d;
                    }
                    // The new SC carries three values, which matches the DeviceRGB space the
                    // rewritten CS selected.
                    input = new PdfSetStrokeColorOperator(rgb);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                // Same conversion as SC, but read from the fill stack.
                if (this.resources[this.resources.Count - 1].Type != PdfColorSpaceType.Rgb)
                {
                    PdfSetFillColorOperator setFillColor = input as PdfSetFillColorOperator;
                    this.resources[this.resources.Count - 1].ConvertToRgb(setFillColor.ColorComponents, 0, this.workBuffer, 0);
                    double[] rgb = new double[3];
                    for (int i = 0; i < 3; i++)
                    {
                        rgb[i] = this.workBuffer[i] / 255d;
                    }
                    input = new PdfSetFillColorOperator(rgb);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                // Pattern is excluded because its SCN operand is a pattern name, not color values.
                // Other spaces are converted and emitted as a plain SC, since RGB has no pattern.
                if (this.graphicsSetList[this.graphicsSetList.Count - 1].Type != PdfColorSpaceType.Rgb && this.graphicsSetList[this.graphicsSetList.Count - 1].Type != PdfColorSpaceType.Pattern)
                {
                    PdfSetStrokeColorNOperator setStrokeColorN = input as PdfSetStrokeColorNOperator;
                    this.graphicsSetList[this.graphicsSetList.Count - 1].ConvertToRgb(setStrokeColorN.ColorComponents, 0, this.workBuffer, 0);
                    double[] rgb = new double[3];
                    for (int i = 0; i < 3; i++)
                    {
                        rgb[i] = this.workBuffer[i] / 255d;
                    }
                    input = new PdfSetStrokeColorOperator(rgb);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                // Same as the stroke case, using the fill stack, and emitted as sc.
                if (this.resources[this.resources.Count - 1].Type != PdfColorSpaceType.Pattern && this.resources[this.resources.Count - 1].Type != PdfColorSpaceType.Rgb)
                {
                    PdfSetFillColorNOperator setFillColorN = input as PdfSetFillColorNOperator;
                    this.resources[this.resources.Count - 1].ConvertToRgb(setFillColorN.ColorComponents, 0, this.workBuffer, 0);
                    double[] rgb = new double[3];
                    for (int i = 0; i < 3; i++)
                    {
                        rgb[i] = this.workBuffer[i] / 255d;
                    }
                    input = new PdfSetFillColorOperator(rgb);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetGrayStroke)
            {
                // G maps to an equal RGB triple: 0.3 G becomes 0.3 0.3 0.3 RG. Neither stack is
                // changed.
                PdfSetGrayStrokeOperator setGray = input as PdfSetGrayStrokeOperator;
                input = new PdfSetRgbStrokeOperator(setGray.G, setGray.G, setGray.G);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetGrayFill)
            {
                PdfSetGrayFillOperator setGray = input as PdfSetGrayFillOperator;
                input = new PdfSetRgbFillOperator(setGray.G, setGray.G, setGray.G);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykStroke)
            {
                PdfSetCmykStrokeOperator setCmyk = input as PdfSetCmykStrokeOperator;

                // A fresh CMYK space converts the four operands. Its 0 to 255 output is scaled
                // back to 0 to 1 for RG.
                double[] colorComp = new double[] { setCmyk.C, setCmyk.M, setCmyk.Y, setCmyk.K };

                PdfCmykColorSpace cs = new PdfCmykColorSpace();
                cs.ConvertToRgb(colorComp, 0, this.workBuffer, 0);

                double[] rgb = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    rgb[i] = this.workBuffer[i] / 255d;
                }
                input = new PdfSetRgbStrokeOperator(rgb[0], rgb[1], rgb[2]);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykFill)
            {
                // Same CMYK to RGB path as K, written as rg.
                PdfSetCmykFillOperator setCmyk = input as PdfSetCmykFillOperator;

                double[] colorComp = new double[] { setCmyk.C, setCmyk.M, setCmyk.Y, setCmyk.K };

                PdfCmykColorSpace cs = new PdfCmykColorSpace();
                cs.ConvertToRgb(colorComp, 0, this.workBuffer, 0);

                double[] rgb = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    rgb[i] = this.workBuffer[i] / 255d;
                }
                input = new PdfSetRgbFillOperator(rgb[0], rgb[1], rgb[2]);
            }
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                PdfBeginImageDataOperator setImageData = input as PdfBeginImageDataOperator;
                PdfColorSpace imageColorSpace = PdfColorSpace.CreateFromCosColorSpace(setImageData.ImageDictionary[PdfNames.ColorSpace]);
                // Gray and RGB inline images are left as they are. The data is wrapped in a
                // temporary stream so it can take the same conversion path as XObject images, and
                // the dictionary takes the color space, depth and filter of the converted data.
                if (imageColorSpace != null && imageColorSpace.Type != PdfColorSpaceType.Gray && imageColorSpace.Type != PdfColorSpaceType.Rgb && setImageData.ImageData != null)
                {
                    PdfCosStream imgStream = new PdfCosStream(setImageData.ImageDictionary.Items);
                    imgStream.InternalStream = new PdfBlockStream();
                    imgStream.InternalStream.Write(setImageData.ImageData, 0, setImageData.ImageData.Length);

                    // With compress false, the converted samples stay unfiltered, so they can be
                    // copied straight back as inline data.
                    PdfCosStream newImgStream = this.ConvertImageToRgb(imgStream, imageColorSpace, false);
                    setImageData.ImageData = (newImgStream.DecodedStream as PdfBlockStream).ToArray();
                    setImageData.ImageDictionary[PdfNames.ColorSpace] = newImgStream[PdfNames.ColorSpace];
                    setImageData.ImageDictionary[PdfNames.BitsPerComponent] = newImgStream[PdfNames.BitsPerComponent];
                    setImageData.ImageDictionary[PdfNames.Filter] = newImgStream[PdfNames.Filter];
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                // DisplayXObject operators that are not image operators, such as form draws, pass
                // through with their resources unchanged.
                PdfDisplayImageXObjectOperator displayImgOp = input as PdfDisplayImageXObjectOperator;
                if (displayImgOp != null)
                {
                    PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary XObjectDictionary = resources[PdfNames.XObject] as PdfCosDictionary;
                        if (XObjectDictionary != null)
                        {
                            PdfCosStream imgStream = XObjectDictionary[displayImgOp.ImageID] as PdfCosStream;
                            if (imgStream != null)
                            {
                                // Images already in Gray or RGB are left as they are.
                                PdfColorSpace cs = PdfColorSpace.CreateFromCosColorSpace(imgStream[PdfNames.ColorSpace]);
                                if (cs != null && cs.Type != PdfColorSpaceType.Gray && cs.Type != PdfColorSpaceType.Rgb)
                                {
                                    PdfCosStream newImageRes = this.ConvertImageToRgb(imgStream, cs, false);
                                    // The resource is replaced under the same name, so the
                                    // unchanged Do now draws the converted image. For Cal and
                                    // resampled images, a later Do of the same name finds
                                    // DeviceGray or DeviceRGB and is not converted again.
                                    XObjectDictionary[displayImgOp.ImageID] = newImageRes;
                                }
                            }
                        }
                    }
                }
            }

            // Every operator is written, converted or not. This transform drops nothing.
            output.Add(input);
        }
        protected override void CleanUp()
        {
            PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        }

        #region Resources Methods

        /// <summary>
        /// CalGray and CalRgb are only relabeled as their device equivalents with no change to the
        /// samples. Indexed images keep their indices, and only the palette is rebuilt in RGB.
        /// Every other space is decoded and resampled into a new image that keeps the masks.
        /// </summary>
        PdfCosStream ConvertImageToRgb(PdfCosStream resource, PdfColorSpace colorSpace, bool compress)
        {
            // Cal spaces are relabeled in place on the same stream object, which is then returned
            // unchanged otherwise.
            if (colorSpace.Type == PdfColorSpaceType.CalGray)
            {
                resource[PdfNames.ColorSpace] = PdfNames.DeviceGray;
            }
            else if (colorSpace.Type == PdfColorSpaceType.CalRgb)
            {
                resource[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
            }
            else if (colorSpace.Type == PdfColorSpaceType.Indexed)
            {
                PdfIndexedColorSpace indexedCS = colorSpace as PdfIndexedColorSpace;
                // Indexed images over a Gray or RGB base need no change. Otherwise the RGB table
                // is read after Init, before the base space is swapped to RGB.
                if (indexedCS.BaseColorSpace.Type != PdfColorSpaceType.Gray && indexedCS.BaseColorSpace.Type != PdfColorSpaceType.Rgb)
                {
                    indexedCS.Init();

                    byte[] rgbTable = indexedCS.RgbColorTable;

                    indexedCS.BaseColorSpace = new PdfRgbColorSpace();
                    indexedCS.ColorTable = rgbTable;
                }
            }
            else
            {
                // The decoded image supplies the color space, depth, size and sample stream that
                // CreateRgbImage reads.
                PdfVisualImage testImage = PdfImageDecoder.DecodeImage(resource, true);
                resource = this.CreateRgbImage(testImage, compress);
                // The soft mask and a stencil mask stay with the new image. A color key mask is
                // given in the old color space, so it is not carried over.
                resource[PdfNames.SMask] = testImage.ImageXObject[PdfNames.SMask];
                resource[PdfNames.Mask] = testImage.ImageXObject[PdfNames.Mask] as PdfCosStream;
            }
            return resource;
        }
        PdfCosStream CreateRgbImage(PdfVisualImage testImage, bool compress)
        {
            // The output holds three 8-bit bytes per pixel, in the order the pixels are read.
            PdfBlockStream newImage = new PdfBlockStream();

            int numComponents = testImage.ColorSpace.ColorComponentCount;

            // 8-bit samples are read a pixel at a time. Any other depth is read a row at a time,
            // as rows start on a byte boundary, and each sample is scaled by its largest value.
            if (testImage.BitsPerComponent == 8)
            {
                double[] colorComponents = new double[numComponents];

                // Reading stops at the first read that returns fewer than numComponents bytes, so
                // a partial final pixel is not written. The samples are copied out before
                // ConvertToRgb overwrites the same workBuffer.
                while (testImage.ImageStream.Read(this.workBuffer, 0, numComponents) == numComponents)
                {
                    for (int i = 0; i < numComponents; i++)
                    {
                        colorComponents[i] = this.workBuffer[i] / 255d;
                    }

                    testImage.ColorSpace.ConvertToRgb(colorComponents, 0, this.workBuffer, 0);
                    newImage.Write(this.workBuffer, 0, 3);
                }
            }
            else
            {
                double[] colorComponents = new double[numComponents];

                int bpc = testImage.BitsPerComponent;
                // This is the largest sample value for the depth: 4 bits gives 15, so a sample of
                // 15 scales to 1.0; 1 bit gives 1.
                double maxValue = (1 << bpc) - 1;

                // The row length is rounded up to whole bytes. Example: width 5, one component, 4
                // bits gives 20 bits, so (20 + 7) / 8 = 3 bytes.
                byte[] line = new byte[(testImage.Width * numComponents * bpc + 7) / 8];

                for (int y = 0; y < testImage.Height; y++)
                {
                    testImage.ImageStream.Read(line, 0, line.Length);

                    for (int x = 0; x < testImage.Width; x++)
                    {
                        for (int i = 0; i < numComponents; i++)
                        {
                            // The sample index counts across the row: pixel x = 2 with 3
                            // components and i = 1 reads sample 7.
                            colorComponents[i] = PdfConvertToGrayTransform.ReadSample(line, x * numComponents + i, bpc) / maxValue;
                        }

                        testImage.ColorSpace.ConvertToRgb(colorComponents, 0, this.workBuffer, 0);
                        newImage.Write(this.workBuffer, 0, 3);
                    }
                }
            }

            // The stream is rewound so that the stored stream, or FlateEncode, reads from the
            // first pixel.
            newImage.Position = 0;
            PdfCosStream imgDictionary = new PdfCosStream();
            imgDictionary[PdfNames.Type] = PdfNames.XObject;
            imgDictionary[PdfNames.Subtype] = PdfNames.Image;
            imgDictionary[PdfNames.Width] = new PdfCosNumber(testImage.Width);
            imgDictionary[PdfNames.Height] = new PdfCosNumber(testImage.Height);
            imgDictionary[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
            // The result is always 8-bit DeviceRGB, whatever the source depth.
            imgDictionary[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            // Only the compressed path gets a /Filter entry. The uncompressed result holds the raw
            // RGB bytes and no filter.
            if (compress)
            {
                imgDictionary[PdfNames.Filter] = PdfNames.FlateDecode;
                imgDictionary.InternalStream = StreamFilters.FlateEncode(newImage);
            }
            else
            {
                imgDictionary.InternalStream = newImage;
            }

            return imgDictionary;
        }

        #endregion
    }
}
