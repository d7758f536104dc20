/*
 * Walks a PDF content stream and gathers a PdfVisualImage for every image XObject and inline image
 * it draws, in drawing order, including those drawn inside nested form XObjects. HandleOperator
 * follows a stack of graphics states through save, restore and matrix operators, so that each
 * image's unit square can be mapped through the current transformation matrix to its page corners.
 * A form XObject is parsed by a child parser that starts from the current state and shares this
 * parser's list of active forms; the child's images are then appended here. DecodeImages must be
 * set before parsing, because each image is either fully decoded or only described from its
 * dictionary.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Pcl
{
    internal class ImageContentParser : PdfContentParser
    {
        /// <summary>
        /// When true, image XObjects go through PdfImageDecoder; when false, only their dictionary
        /// metadata and a reference to the stream are kept.
        /// </summary>
        bool decodeImages;
        List<PdfVisualImage> images;
        /// <summary>
        /// Forms now being parsed along the current nesting path. A child parser gets this same
        /// list instance, so a form that draws itself, directly or through other forms, is found
        /// here and skipped instead of recursing without end.
        /// </summary>
        List<PdfCosStream> activeForms;

        internal ImageContentParser()
        {
            this.images = new List<PdfVisualImage>();
            this.activeForms = new List<PdfCosStream>();
        }

        /// <summary>
        /// Used for form XObjects, so their content starts from the graphics state in force where
        /// the form was drawn.
        /// </summary>
        internal ImageContentParser(PdfGraphicsState initialGraphicsState) : base(initialGraphicsState)
        {
            this.images = new List<PdfVisualImage>();
            this.activeForms = new List<PdfCosStream>();
        }

        /// <summary>
        /// Compares by reference, so only the very same stream object counts as active, not an
        /// equal copy.
        /// </summary>
        private bool IsFormActive(PdfCosStream form)
        {
            for (int i = 0; i < this.activeForms.Count; i++)
            {
                if (object.ReferenceEquals(this.activeForms[i], form))
                {
                    return true;
                }
            }
            return false;
        }

        internal bool DecodeImages
        {
            get
            {
                return this.decodeImages;
            }
            set
            {
                this.decodeImages = value;
            }
        }

        internal List<PdfVisualImage> Images
        {
            get
            {
                return this.images;
            }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // The new top is built from the current one, so later changes apply until the
                // matching restore pops it.
                PdfGraphicsState previousState = graphicsState.Peek();
                this.graphicsState.Push(new PdfGraphicsState(previousState));
                return;
            }

            if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                this.graphicsState.Pop();
                return;
            }

            if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                // Reads the six matrix values from operand slots 1 through 6 and folds them into
                // the current CTM.
                PdfMatrix matrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
                PdfGraphicsState state = this.graphicsState.Peek();
                state.CTM.Multiply(matrix);
                return;
            }

            if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;
                PdfCosStream xobject = FindXObjectInResources(context as PdfCosDictionary, name);
                if (xobject != null)
                {
                    PdfGraphicsState state = this.graphicsState.Peek();

                    // Any other subtype, or a name not found in the resources, adds nothing.
                    string subtype = xobject.GetString("/Subtype", "");
                    if (subtype == "/Image")
                    {
                        PdfVisualImage image = null;
                        if (this.decodeImages)
                        {
                            // Decoding follows when DecodeImages is set. Otherwise only
                            // BitsPerComponent, ColorSpace and ImageMask are read, with 0 and
                            // false when a key is absent.
                            image = PdfImageDecoder.Decode(xobject, false, true, null);
                        }
                        else
                        {
                            image = new PdfVisualImage();
                            image.BitsPerComponent = xobject.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);

                            PdfCosObject decodeValue = xobject[PdfNames.ColorSpace];
                            if (decodeValue != null)
                            {
                                image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(decodeValue);
                            }
                            image.IsImageMask = xobject.GetKeyValueAsBool(PdfNames.ImageMask, false);
                            image.ImageXObject = xobject;
                        }

                        image.ImageID = name.Value;

                        // Image space is the unit square. For example, a CTM of [200 0 0 100 50
                        // 50] maps (0,0) to (50,50) and (1,1) to (250,150), which gives the page
                        // corners of the image.
                        PdfPoint[] imageCorners = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
                        state.CTM.TransformPoints(imageCorners);
                        image.ImageCorners = imageCorners;

                        image.Width = xobject.GetInt("/Width", 0);
                        image.Height = xobject.GetInt("/Height", 0);
                        if (image.DisplayWidth != 0)
                        {
                            // Pixels per unit of display size, scaled by 72. Each division is
                            // skipped when its display size is 0.
                            image.DpiX = image.Width * 72 / image.DisplayWidth;

                        }
                        if (image.DisplayHeight != 0)
                        {
                            image.DpiY = image.Height * 72 / image.DisplayHeight;
                        }

                        this.images.Add(image);
                    }
                    else if (subtype == "/Form" && !IsFormActive(xobject))
                    {
                        PdfCosArray matrixArray = xobject[PdfNames.Matrix] as PdfCosArray;
                        if (matrixArray != null)
                        {
                            PdfMatrix formMatrix = new PdfMatrix(matrixArray.ToDoubleArray());
                            // The form's /Matrix is multiplied into a new state built from the
                            // current one rather than into the current state itself. Without a
                            // /Matrix the child starts from the current state.
                            state = new PdfGraphicsState(state);
                            state.CTM.Multiply(formMatrix);
                        }

                        ImageContentParser parser = new ImageContentParser(state);
                        // While the child parses, the form carries the caller's context dictionary
                        // under /Parent. The entry is cleared again afterwards.
                        xobject[PdfNames.Parent] = context as PdfCosDictionary;
                        parser.Context = xobject;
                        parser.DecodeImages = this.decodeImages;
                        parser.activeForms = this.activeForms;
                        // The form is pushed before parsing and popped in finally, so the shared
                        // list stays balanced even if ParseContent throws.
                        this.activeForms.Add(xobject);
                        try
                        {
                            parser.ParseContent(xobject.DecodedStream, false, true);
                        }
                        finally
                        {
                            this.activeForms.RemoveAt(this.activeForms.Count - 1);
                        }
                        xobject[PdfNames.Parent] = null;

                        // The child's images come after any images this parser found earlier,
                        // which keeps drawing order.
                        for (int i = 0; i < parser.Images.Count; i++)
                        {
                            this.images.Add(parser.Images[i]);
                        }
                    }
                }




            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // Reads the inline image dictionary that follows BI from the work buffer.
                PdfCosDictionary imageDict = this.objectParser.ReadDictionary(this.workBuffer, 0L, 0);
                PdfVisualImage image = new PdfVisualImage();
                // Inline images have no resource name, so ImageID stays null.
                image.ImageID = null;


                PdfPoint[] imageCorners = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
                PdfGraphicsState currentState = this.graphicsState.Peek();
                currentState.CTM.TransformPoints(imageCorners);
                image.ImageCorners = imageCorners;
                image.Width = imageDict.GetInt("/Width", 0);
                // Inline images may use the abbreviated keys /W, /H, /CS and /BPC. Each full key
                // is tried first, and an abbreviation is used only when the full key gives 0 or is
                // missing.
                if (image.Width == 0)
                {
                    image.Width = imageDict.GetInt("/W", 0);
                }
                image.Height = imageDict.GetInt("/Height", 0);
                if (image.Height == 0)
                {
                    image.Height = imageDict.GetInt("/H", 0);
                }

                if (image.DisplayWidth != 0)
                {
                    image.DpiX = image.Width * 72 / image.DisplayWidth;

                }
                if (image.DisplayHeight != 0)
                {
                    image.DpiY = image.Height * 72 / image.DisplayHeight;
                }



                // HandleInlineImage consumes the whitespace byte (or CR LF pair) that follows ID.
                // If the inline data could be read, its colour space and bit depth are used.
                // Otherwise they fall back to the raw dictionary values.
                PdfVisualImage inlineImage = HandleInlineImage(new PdfContentStreamContainer(context as PdfCosDictionaryContainer), imageDict, this.decodeImages);
                if (inlineImage != null)
                {
                    image.ImageStream = inlineImage.ImageStream;
                    image.ColorSpace = inlineImage.ColorSpace;
                    image.BitsPerComponent = inlineImage.BitsPerComponent;
                }
                else
                {
                    PdfCosObject decodeValue = imageDict[PdfNames.ColorSpace];
                    if (decodeValue == null)
                    {
                        decodeValue = imageDict["/CS"];
                    }
                    if (decodeValue != null)
                    {
                        image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(decodeValue);
                    }

                    image.BitsPerComponent = imageDict.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);
                    if (image.BitsPerComponent == 0)
                    {
                        image.BitsPerComponent = imageDict.GetInt("/BPC", 0);
                    }
                }

                // The image is added whether or not its data could be read. In that case
                // ImageStream is left unset.
                this.images.Add(image);
            }

        }
    }
}
