/*
 * Carries one image draw from the replace transform to its handlers, along with the handler's
 * answer. OldImage is null unless the transform was asked to decode. Setting NewImage or
 * NewImageID raises the flag that CopyMemory exposes, and the transform reads that flag to decide
 * between keeping, replacing, or removing the draw.
 */
using System;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Transforms
{
    public class PdfReplaceImageEventArgs : EventArgs
    {
        PdfVisualImage _oldImage;
        PdfCosName _oldImageID;
        bool _changed;
        PdfImage _newImage;
        PdfCosName _newImageID;

        internal PdfReplaceImageEventArgs(PdfVisualImage oldImage, PdfCosName imageID)
        {
            this._oldImage = oldImage;
            this._oldImageID = imageID;

            // The new name defaults to the old one, so setting only NewImage replaces the resource
            // under the same name.
            this._newImageID = imageID;

            this._changed = false;
        }

        public PdfVisualImage OldImage
        {
            get { return this._oldImage; }
        }
        public PdfCosName OldImageID
        {
            get { return this._oldImageID; }
        }
        internal bool CopyMemory
        {
            get { return this._changed; }
            set { this._changed = value; }
        }

        public PdfImage NewImage
        {
            get { return this._newImage; }
            set
            {
                this._newImage = value;
                this._changed = true;
            }
        }
        /// <summary>
        /// Setting only a new name still marks the args as changed. With NewImage left null, the
        /// transform then removes the draw.
        /// </summary>
        public PdfCosName NewImageID
        {
            get { return this._newImageID; }
            set
            {
                // A null name is rejected because the transform uses it as a dictionary key and as
                // the Do operand.
                if (value == null)
                {
                    throw new ArgumentNullException("NewImageID");
                }
                this._newImageID = value;
                this._changed = true;
            }
        }
    }
}
