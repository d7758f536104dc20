/*
 * For each image Do on the page, raises ReplaceImage with the image's resource name and, when
 * DecodeOldImage is set, the decoded image. If no handler changed the args, the operator passes
 * through. If a new image was set, its stream is stored under NewImageID in the XObject resources,
 * and a Do for that name takes the old operator's place. If the args changed without a new image,
 * the operator is dropped and the old entry is set to null.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Internal;

namespace Mivoza.Pdf.Transforms
{
    public class PdfReplaceImageTransform : PdfPageTransform
    {
        /// <summary>
        /// False by default, so handlers receive a null OldImage unless decoding is turned on.
        /// </summary>
        bool _decodeOldImage;

        public PdfReplaceImageTransform()
        {
            this._decodeOldImage = false;
        }

        public event EventHandler<PdfReplaceImageEventArgs> ReplaceImage;


        public bool DecodeOldImage
        {
            get { return this._decodeOldImage; }
            set { this._decodeOldImage = value; }
        }

        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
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
                        // Decoding needs the name to resolve to a stream. The event is still
                        // raised with a null OldImage when it does not.
                        PdfVisualImage imgXObject = imgStream != null ? (this._decodeOldImage ? PdfImageDecoder.DecodeImage(imgStream, true) : null) : null;
                        if (this.ReplaceImage != null)
                        {
                            PdfReplaceImageEventArgs pdfReplaceEveArgs = new PdfReplaceImageEventArgs(imgXObject, displayImgOp.ImageID);
                            this.ReplaceImage(this, pdfReplaceEveArgs);

                            if (pdfReplaceEveArgs.CopyMemory)
                            {
                                if (pdfReplaceEveArgs.NewImage != null)
                                {
                                    // When NewImageID differs from the old name, the old entry is
                                    // left in the resources beside the new one.
                                    XObjectDictionary[pdfReplaceEveArgs.NewImageID] = pdfReplaceEveArgs.NewImage.ImageStream;
                                    input = new PdfDisplayImageXObjectOperator(pdfReplaceEveArgs.NewImageID);
                                }
                                else
                                {
                                    // remove img op and ref.
                                    input = null;
                                    // The old name is cleared even if a handler changed
                                    // NewImageID.
                                    XObjectDictionary[displayImgOp.ImageID] = null;
                                }
                            }
                        }
                    }
                }
            }

            // input is null only in the removal case, so that is the only operator dropped.
            if (input != null)
            {
                output.Add(input);
            }
        }
    }
}
