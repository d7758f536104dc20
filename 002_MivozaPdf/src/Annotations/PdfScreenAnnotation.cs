/*
 * Represents a screen annotation that holds media through a rendition action and may show a
 * placeholder form. A new annotation builds a full action chain down to an embedded file stream
 * and stores the action dictionary under PdfNames.A. A loaded annotation gets an action only if
 * that entry holds a dictionary. Without one, each media getter returns a default and each media
 * setter, after its argument check, does nothing. The Placeholder setter records the form under
 * PdfNames.MK and calls BuildAppearance. BuildAppearance either draws the placeholder stretched
 * over the annotation's size or, for a loaded appearance, only replaces its matrix.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.Annotations
{
    public class PdfScreenAnnotation : PdfAnnotation
    {
        /// <summary>
        /// Null only for loaded annotations without an action dictionary, and every media property
        /// checks it before walking the chain.
        /// </summary>
        private Mivoza.Pdf.Pcl.PdfRenditionAction mediaAction;
        /// <summary>
        /// Set from the loaded dictionary or through Placeholder. Null means BuildAppearance clears
        /// the standard appearance.
        /// </summary>
        private Mivoza.Pdf.Graphics.PdfFormXObject placeholderForm;

        public PdfScreenAnnotation() : base()
        {
            this.ProcessActivity[Mivoza.Pdf.Core.PdfNames.Subtype] = Mivoza.Pdf.Core.PdfNames.Screen;
            this.annotationType = PdfAnnotationType.Screen;
            this.mediaAction = new Mivoza.Pdf.Pcl.PdfRenditionAction();
            // The back link is set first, and each level of the chain is then created, so the
            // property accessors can walk down to the file stream without null checks.
            this.mediaAction.ScreenAnnotation = this;
            this.mediaAction.Rendition = new Mivoza.Pdf.Pcl.PdfMediaRendition();
            this.mediaAction.Rendition.Clip = new Mivoza.Pdf.Pcl.PdfMediaClipData();
            this.mediaAction.Rendition.Clip.FileSpecification = new Mivoza.Pdf.Pcl.PdfFileSpecification();
            this.mediaAction.Rendition.Clip.FileSpecification.EmbeddedFile = new Mivoza.Pdf.Pcl.PdfEmbeddedFileDictionary();
            this.mediaAction.Rendition.Clip.FileSpecification.EmbeddedFile.FileStream = new Mivoza.Pdf.Pcl.PdfEmbeddedFileStream();
            this.ProcessActivity[Mivoza.Pdf.Core.PdfNames.A] = this.mediaAction.CosAction;
        }

        internal PdfScreenAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
        {
            PdfCosDictionary cosActionDictionary = cosDictionary[Mivoza.Pdf.Core.PdfNames.A] as PdfCosDictionary;

            if (cosActionDictionary != null)
            {
                // Without an action dictionary, mediaAction stays null and the media properties
                // fall back to their defaults.
                this.mediaAction = new Mivoza.Pdf.Pcl.PdfRenditionAction(cosActionDictionary);
                this.mediaAction.ScreenAnnotation = this;
            }

            PdfCosDictionary cosMKDictionary = cosDictionary[Mivoza.Pdf.Core.PdfNames.MK] as PdfCosDictionary;

            if (cosMKDictionary != null)
            {
                PdfCosStream cosIStream = cosMKDictionary[Mivoza.Pdf.Core.PdfNames.I] as PdfCosStream;
                if (cosIStream != null)
                {
                    // Only a stream under PdfNames.I in the PdfNames.MK dictionary becomes the
                    // placeholder. Any other kind of value there is ignored.
                    this.placeholderForm = new PdfFormXObject(cosIStream);
                }
            }

            // A loaded annotation that already has an appearance is kept as is; BuildAppearance then
            // updates only its matrix.
            if (this.appearance != null)
            {
                this.isStandardAppearance = false;
            }
        }

        public string Title
        {
            get
            {
                // An absent title reads as an empty string, and assigning null removes the entry.
                return this.ProcessActivity.GetString("/T", "");
            }
            set
            {
                if (value != null)
                {
                    this.ProcessActivity[Mivoza.Pdf.Core.PdfNames.T] = new Mivoza.Pdf.Core.Cos.PdfCosString(value);
                }
                else
                {
                    this.ProcessActivity[Mivoza.Pdf.Core.PdfNames.T] = null;
                }
            }
        }

        public byte[] MoviePayload
        {
            get
            {
                byte[] result = null;
                if (this.mediaAction != null)
                {
                    result = this.mediaAction.Rendition.Clip.FileSpecification.EmbeddedFile.FileStream.Data;
                }
                return result;
            }
            set
            {
                // Null is rejected before the action check, so it throws even when there is no
                // action to store into.
                if (value == null)
                {
                    throw new System.ArgumentNullException("MoviePayload", "MoviePayload cannot be null.");
                }

                if (this.mediaAction != null)
                {
                    this.mediaAction.Rendition.Clip.FileSpecification.EmbeddedFile.FileStream.Data = value;
                }
            }
        }

        public string MimeType
        {
            get
            {
                string result = null;
                if (this.mediaAction != null)
                {
                    result = this.mediaAction.Rendition.Clip.FileSpecification.EmbeddedFile.FileStream.MimeType;
                }
                return result;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentNullException("MimeType", "MimeType cannot be null or empty.");
                }

                if (this.mediaAction != null)
                {
                    // The type is written to both the clip and the embedded stream, but the getter
                    // reads only the stream's value.
                    this.mediaAction.Rendition.Clip.ContentType = value;
                    this.mediaAction.Rendition.Clip.FileSpecification.EmbeddedFile.FileStream.MimeType = value;
                }
            }
        }

        public PdfFormXObject Placeholder
        {
            get
            {
                return this.placeholderForm;
            }
            set
            {
                // Assigning the same form reference does nothing, and any change rebuilds.
                if (this.placeholderForm != value)
                {
                    this.placeholderForm = value;
                    if (this.placeholderForm != null)
                    {
                        PdfCosDictionary cosMKDictionary = this.ProcessActivity[Mivoza.Pdf.Core.PdfNames.MK] as PdfCosDictionary;

                        if (cosMKDictionary == null)
                        {
                            cosMKDictionary = new PdfCosDictionary();
                            this.ProcessActivity[Mivoza.Pdf.Core.PdfNames.MK] = cosMKDictionary;
                        }

                        cosMKDictionary[Mivoza.Pdf.Core.PdfNames.I] = this.placeholderForm.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary cosMKDictionary = this.ProcessActivity[Mivoza.Pdf.Core.PdfNames.MK] as PdfCosDictionary;

                        if (cosMKDictionary != null)
                        {
                            cosMKDictionary[Mivoza.Pdf.Core.PdfNames.I] = null;

                            // The MK dictionary is dropped from the annotation once removing the
                            // placeholder leaves it empty.
                            if (cosMKDictionary.Count == 0)
                            {
                                this.ProcessActivity[Mivoza.Pdf.Core.PdfNames.MK] = null;
                            }
                        }
                    }

                    // Switching back to the standard appearance replaces a loaded one. After any
                    // placeholder change, BuildAppearance draws from the placeholder instead of
                    // adjusting the old matrix.
                    this.isStandardAppearance = true;
                    this.BuildAppearance();
                }
            }
        }

        public bool ShowMoviePlayerUserInterface
        {
            get
            {
                bool v = false;
                if (this.mediaAction != null)
                {
                    v = this.mediaAction.Rendition.ShowControls;
                }
                return v;
            }
            set
            {
                if (this.mediaAction != null)
                {
                    this.mediaAction.Rendition.ShowControls = value;
                }
            }
        }

        public double Duration
        {
            get
            {
                // Returns -1 when there is no action.
                double v = -1;
                if (this.mediaAction != null)
                {
                    v = this.mediaAction.Rendition.Duration;
                }
                return v;
            }
            set
            {
                if (this.mediaAction != null)
                {
                    this.mediaAction.Rendition.Duration = value;
                }
            }
        }

        internal override void BuildAppearance()
        {
            if (this.isStandardAppearance)
            {
                if (this.placeholderForm != null)
                {
                    double width = 0;
                    double height = 0;

                    // The size comes from Rectangle, then VisualRectangle, and is 0 by 0 if both
                    // are null.
                    if (this.Rectangle != null)
                    {
                        width = this.Rectangle.Width;
                        height = this.Rectangle.Height;
                    }
                    else if (this.VisualRectangle != null)
                    {
                        width = this.VisualRectangle.Width;
                        height = this.VisualRectangle.Height;
                    }

                    PdfAnnotationAppearance appearance = new PdfAnnotationAppearance(width, height);

                    // The placeholder is drawn at the origin and stretched to fill the whole
                    // appearance, whatever its own size.
                    appearance.Graphics.DrawFormXObject(this.placeholderForm, 0, 0, appearance.Width, appearance.Height);

                    this.NormalAppearance = appearance;
                }
                else
                {
                    // Without a placeholder, the standard appearance is cleared.
                    this.NormalAppearance = null;
                }
            }
            else
            {
                // A kept appearance is not redrawn; only its Matrix entry is replaced by the array
                // HideReference returns.
                PdfCosArray formRotation = this.HideReference();
                this.appearance.ContentStreamContainer[Mivoza.Pdf.Core.PdfNames.Matrix] = formRotation;
            }
        }

        public string MovieFile
        {
            get
            {
                string result = "";
                if (this.mediaAction != null)
                {
                    result = this.mediaAction.Rendition.Clip.FileSpecification.FileName;
                }
                return result;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentNullException("MovieFile", "MovieFile cannot be null or empty.");
                }

                if (this.mediaAction != null)
                {
                    // The same value becomes the file name, the rendition name and the clip name.
                    // The getter reads back only the file name and returns an empty string when
                    // there is no action.
                    string filename = value;
                    this.mediaAction.Rendition.Clip.FileSpecification.FileName = filename;
                    this.mediaAction.Rendition.Name = filename;
                    this.mediaAction.Rendition.Clip.Name = filename;
                }
            }
        }
    }
}
