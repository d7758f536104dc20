/*
 * Wraps a PDF annotation dictionary so that its properties read and write the dictionary's entries
 * directly: flags in /F, bounds in /Rect, dates in /CreationDate and /M, and mouse and page
 * actions in /AA, with /A also loaded as the mouse-up action. SearchDirectory picks a wrapper
 * class by /Subtype for a loaded dictionary, and that constructor loads the /N appearance and then
 * the actions; a new annotation starts from a default dictionary instead. A visual rectangle is
 * cached until a page is assigned, and from then on /Rect, converted through PdfPageUtility, is
 * the source of the bounds. Flatten draws the appearance chosen by Disable into a tagged content
 * stream of the page through InsertQueue and removes the annotation from the page's list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Actions;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Base of the subtype wrappers created in SearchDirectory; the dictionary holds the stored
    /// state, and most fields cache objects derived from it.
    /// </summary>
    public class PdfAnnotation
    {
        protected double[] doubleBuffer;
        /// <summary>
        /// Set to Unknown in both constructors here; Type returns it as stored.
        /// </summary>
        protected PdfAnnotationType annotationType;
        /// <summary>
        /// Backing store for nearly every property; the action and appearance fields below are
        /// wrappers built from its /AA, /A and /AP entries and kept in step by the setters.
        /// </summary>
        private PdfCosDictionary annotationDictionary;
        /// <summary>
        /// Cached action wrappers, filled by LoadActions on load and by the property setters, which
        /// also write the matching /AA key.
        /// </summary>
        private PdfAction mouseEnter;
        private PdfAction mouseLeave;
        private PdfAction mouseDown;
        private PdfAction mouseUp;
        private PdfAction pageOpen;
        private PdfAction pageClose;
        private PdfAction pageVisible;
        private PdfAction pageInvisible;
        protected PdfPage page;
        /// <summary>
        /// Holds the bounds while no page is set; once Page is assigned, /Rect becomes the source
        /// and VisualRectangle computes its result from /Rect.
        /// </summary>
        protected PdfVisualRectangle visualRectangle;
        /// <summary>
        /// Wrapper over the /N stream when /N is a stream; it stays null when /N holds per-state
        /// entries or /AP is absent, unless NormalAppearance is set.
        /// </summary>
        protected PdfAnnotationAppearance appearance;
        /// <summary>
        /// Cleared by the NormalAppearance setter when it is given a non-null value; nothing in
        /// this class sets it back to true.
        /// </summary>
        protected bool isStandardAppearance = true;

        /// <summary>
        /// Builds a fresh dictionary with defaults: /F 4 sets only the bit read by Print, /NM gets
        /// a new hyphenated GUID, /M gets the current time, and /Rect and the cached visual
        /// rectangle start as a 1 by 1 box at the origin.
        /// </summary>
        protected PdfAnnotation()
        {
            doubleBuffer = new double[32];
            annotationDictionary = new PdfCosDictionaryContainer();
            annotationDictionary[PdfNames.Type] = PdfNames.Annot;
            annotationDictionary[PdfNames.F] = new PdfCosNumber(4);
            annotationDictionary[PdfNames.M] = new PdfCosString(PdfValueConverter.FormatPdfDate(DateTime.Now));
            annotationDictionary[PdfNames.NM] = new PdfCosString(Guid.NewGuid().ToString("D"));
            annotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            visualRectangle = new PdfVisualRectangle(0, 0, 1, 1);
            annotationType = PdfAnnotationType.Unknown;
            // Goes through the property setter, so /CreationDate uses the same date format as /M.
            CreationDate = DateTime.Now;
        }

        /// <summary>
        /// Wraps an existing dictionary as it is, adding no defaults; the appearance is loaded
        /// before the actions, and neither step adds or removes dictionary entries.
        /// </summary>
        internal PdfAnnotation(PdfCosDictionary dictionary)
        {
            this.annotationDictionary = dictionary;
            annotationType = PdfAnnotationType.Unknown;
            doubleBuffer = new double[32];
            LoadAppearance();
            LoadActions();
        }

        /// <summary>
        /// Gets the type of annotation.
        /// </summary>
        public PdfAnnotationType Type
        {
            get
            {
                return this.annotationType;
            }
        }

        /// <summary>
        /// Setting this swaps the backing dictionary without rerunning LoadAppearance or
        /// LoadActions, so the cached actions and appearance still reflect the previous dictionary.
        /// </summary>
        internal PdfCosDictionary ProcessActivity
        {
            get
            {
                return this.annotationDictionary;
            }
            set
            {
                this.annotationDictionary = value;
            }
        }

        /// <summary>
        /// Gets annotation dictionary.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                // Returns the same object as ProcessActivity, so changes made through it are seen
                // by every property of this wrapper.
                return this.annotationDictionary;
            }
        }

        /// <summary>
        /// Gets or sets action dictionary that defines action performed by annotation when mouse cursor enters annotation area.
        /// </summary>
        public PdfAction MouseEnter
        {
            get
            {
                return this.mouseEnter;
            }
            set
            {
                this.mouseEnter = value;
                // SetAdditionalAction stores the action under /E in /AA, creating /AA if needed;
                // assigning null clears /E instead.
                this.SetAdditionalAction("/E", this.mouseEnter);
            }
        }

        /// <summary>
        /// Gets or sets action performed by annotation when mouse cursor exits annotation area.
        /// </summary>
        public PdfAction MouseLeave
        {
            get
            {
                return this.mouseLeave;
            }
            set
            {
                this.mouseLeave = value;
                this.SetAdditionalAction("/X", this.mouseLeave);
            }
        }

        /// <summary>
        /// Gets or sets action dictionary that defines action performed by annotation when mouse button is pressed inside annotation area.
        /// </summary>
        public PdfAction MouseDown
        {
            get
            {
                return this.mouseDown;
            }
            set
            {
                this.mouseDown = value;
                this.SetAdditionalAction("/D", this.mouseDown);
            }
        }

        /// <summary>
        /// Gets or sets action performed by annotation when mouse button is released inside annotation area.
        /// </summary>
        public PdfAction MouseUp
        {
            get
            {
                return this.mouseUp;
            }
            set
            {
                this.mouseUp = value;
                this.SetAdditionalAction("/U", this.mouseUp);
                // Setting MouseUp clears /A, because LoadActions loads /A into mouseUp and it would
                // otherwise override the /AA /U entry on reload.
                this.annotationDictionary[PdfNames.A] = null;
            }
        }

        /// <summary>
        /// Gets or sets action performed by annotation when containing page opens.
        /// </summary>
        public PdfAction PageOpen
        {
            get
            {
                return this.pageOpen;
            }
            set
            {
                this.pageOpen = value;
                // The page triggers share the /AA dictionary with the mouse triggers, so clearing
                // the last of any of them drops /AA as a whole.
                this.SetAdditionalAction("/PO", this.pageOpen);
            }
        }

        /// <summary>
        /// Gets or sets action performed by annotation when containing page closes.
        /// </summary>
        public PdfAction PageClose
        {
            get
            {
                return this.pageClose;
            }
            set
            {
                this.pageClose = value;
                this.SetAdditionalAction("/PC", this.pageClose);
            }
        }

        /// <summary>
        /// Gets or sets action performed by annotation when containing page becomes visible.
        /// </summary>
        public PdfAction PageVisible
        {
            get
            {
                return this.pageVisible;
            }
            set
            {
                this.pageVisible = value;
                this.SetAdditionalAction("/PV", this.pageVisible);
            }
        }

        /// <summary>
        /// Gets or sets action performed by annotation when containing page becomes invisible.
        /// </summary>
        public PdfAction PageInvisible
        {
            get
            {
                return this.pageInvisible;
            }
            set
            {
                this.pageInvisible = value;
                this.SetAdditionalAction("/PI", this.pageInvisible);
            }
        }

        /// <summary>
        /// Gets the page that contains this annotation.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return this.page;
            }

            // Assigning a page converts the cached visual rectangle into /Rect using that page's
            // geometry, so bounds set before attachment end up in page coordinates.
            internal set
            {
                this.page = value;
                if (this.page != null)
                {
                    if (this.visualRectangle != null)
                    {
                        this.Rectangle = PdfPageUtility.ToStandardRectangle(this.visualRectangle, value);
                    }

                    // The page's rotation is adopted only when the annotation has no rotation of
                    // its own and the dictionary has no /P entry; for example, a page rotated 90
                    // gives such an annotation /Rotate 90.
                    if (this.Rotation == 0 && value.Rotation != 0 && annotationDictionary["/P"] == null)
                    {
                        this.Rotation = value.Rotation;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets rotation of the annotation. Allowed values are: 0, 90, 180, 270.
        /// </summary>
        public virtual int Rotation
        {
            get
            {
                // A missing /Rotate reads as 0, and a negative stored value is raised by 360, so
                // -90 reads as 270.
                int result = (int)annotationDictionary.GetInt("/Rotate", 0);

                if (result < 0)
                {
                    result = 360 + result;
                }

                return result;
            }
            set
            {
                // Only the four right angles are accepted; any other value, such as 45 or -90,
                // throws before /Rotate is written.
                switch (value)
                {
                    case 0:
                    case 90:
                    case 180:
                    case 270:
                        annotationDictionary[PdfNames.Rotate] = new PdfCosNumber(value);
                        // The appearance wrapper receives the same value through ProcessComponent,
                        // so it stays in step with /Rotate.
                        if (this.appearance != null)
                        {
                            this.appearance.ProcessComponent = value;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("Rotation");
                }
            }
        }

        /// <summary>
        /// Gets or sets annotation identifier that identifies this annotation.
        /// </summary>
        public string ID
        {
            get
            {
                // Returns an empty string when /NM is absent.
                return annotationDictionary.GetKeyValueAsString(PdfNames.NM, "");
            }
            set
            {
                // Null clears /NM rather than storing an empty string.
                if (value != null)
                {
                    annotationDictionary[PdfNames.NM] = new PdfCosString(value);
                }
                else
                {
                    annotationDictionary[PdfNames.NM] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets text contents of annotation.
        /// </summary>
        public virtual string Contents
        {
            get
            {
                return annotationDictionary.GetString("/Contents", "");
            }
            set
            {
                // The setter compares with the current value first, so assigning unchanged text
                // leaves the existing string object in place.
                if (value != Contents)
                {
                    annotationDictionary[PdfNames.Contents] = new PdfCosString(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the date and time when annotation was created.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                // Reads /CreationDate as text and parses it; an absent entry is passed to
                // ParsePdfDate as an empty string.
                string valuePart = annotationDictionary.GetString("/CreationDate", "");
                return PdfValueConverter.ParsePdfDate(valuePart);

            }
            set
            {
                // Writes only when the parsed current value differs, so setting the same date
                // keeps the stored string untouched.
                if (value != CreationDate)
                {
                    annotationDictionary[PdfNames.CreationDate] = new PdfCosString(PdfValueConverter.FormatPdfDate(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the date and time when annotation was last modified.
        /// </summary>
        public DateTime ModifiedDate
        {
            get
            {
                // /M is the same entry the protected constructor fills with the creation time.
                string dateTimeValue = annotationDictionary.GetString("/M", "");
                return PdfValueConverter.ParsePdfDate(dateTimeValue);
            }
            set
            {
                if (value != ModifiedDate)
                {
                    annotationDictionary[PdfNames.M] = new PdfCosString(PdfValueConverter.FormatPdfDate(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether annotation is invisible.
        /// </summary>
        public bool Invisible
        {
            // Each flag property maps to one bit of /F: Invisible 1, Hidden 2, Print 4, NoZoom 8,
            // NoRotate 16, NoView 32, ReadOnly 64, Locked 128, ToggleNoView 256 and LockedContents
            // 512; reads go through CheckFlag and writes through CleanContext.
            get
            {
                return CheckFlag(1);
            }
            set
            {
                this.CleanContext(1, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether annotation is visible but may not be displayed when opening page.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return CheckFlag(2);
            }
            set
            {
                this.CleanContext(2, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether annotation must be printed.
        /// </summary>
        public bool Print
        {
            get
            {
                // The protected constructor stores /F 4, so a new annotation reports Print as true
                // and every other flag as false.
                return CheckFlag(4);
            }
            set
            {
                this.CleanContext(4, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether annotation should remain at fixed size when page zooms in or out.
        /// </summary>
        public bool NoZoom
        {
            get
            {
                return CheckFlag(8);
            }
            set
            {
                this.CleanContext(8, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether annotation should remain at fixed position on page when page rotated.
        /// </summary>
        public bool NoRotate
        {
            get
            {
                return CheckFlag(16);
            }
            set
            {
                this.CleanContext(16, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether annotation should not be displayed.
        /// </summary>
        public bool NoView
        {
            get
            {
                return CheckFlag(32);
            }
            set
            {
                this.CleanContext(32, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether annotation should not be edited.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return CheckFlag(64);
            }
            set
            {
                this.CleanContext(64, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether annotation can't be edited or deleted.
        /// </summary>
        public bool Locked
        {
            get
            {
                return CheckFlag(128);
            }
            set
            {
                this.CleanContext(128, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether NoView flag should be toggled if specified mouse event occurs.
        /// </summary>
        public bool ToggleNoView
        {
            get
            {
                return CheckFlag(256);
            }
            set
            {
                this.CleanContext(256, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether contents of annotation should not be changed through GUI.
        /// </summary>
        public bool LockedContents
        {
            get
            {
                return CheckFlag(512);
            }
            set
            {
                this.CleanContext(512, value);
            }
        }

        /// <summary>
        /// Gets or sets bounding box of annotation page
        /// </summary>
        internal virtual PdfStandardRectangle Rectangle
        {
            // Returns null when /Rect is missing or is not an array; InsertQueue and HideReference
            // use its members directly, so they rely on /Rect being present.
            get
            {
                PdfStandardRectangle rectangle = null;
                PdfCosArray array = this.annotationDictionary[PdfNames.Rect] as PdfCosArray;
                if (array != null)
                {
                    rectangle = new PdfStandardRectangle(array);
                }
                return rectangle;
            }

            set
            {
                // Null is rejected before any corner swapping happens.
                if(value == null)
                {
                    throw new ArgumentNullException("PdfRectangle", "The annotation rectangle cannot be null.");
                }

                // Reversed corners are swapped in the passed object itself, so the caller's
                // rectangle changes too; for example, LLX 100 and URX 20 become LLX 20 and URX
                // 100.
                if(value.LLX > value.URX)
                {
                    double temp = value.LLX;
                    value.LLX = value.URX;
                    value.URX = temp;
                }

                if(value.LLY > value.URY)
                {
                    double temp = value.LLY;
                    value.LLY = value.URY;
                    value.URY = temp;
                }

                // Stores the rectangle's own CosArray, taken after the swaps above, as /Rect.
                annotationDictionary[PdfNames.Rect] = value.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets bounding box of annotation on page
        /// </summary>
        public virtual PdfVisualRectangle VisualRectangle
        {
            get
            {
                // Without a page the cached value is returned; with a page, a new visual rectangle
                // is computed from /Rect on every read, so direct /Rect changes show up here.
                if (this.page == null)
                {
                    return visualRectangle;
                }
                else
                {
                    return PdfPageUtility.ToVisualRectangle(this.Rectangle, this.Page);
                }

            }

            set
            {
                // The cached copy is updated even when a page is set, because the Page setter
                // converts this cached value again when a page is reassigned.
                this.visualRectangle = value;
                if (this.page != null)
                {
                        this.Rectangle = PdfPageUtility.ToStandardRectangle(value, this.page);
                }
            }
        }

        /// <summary>
        /// Gets or sets normal appearance of annotation.
        /// </summary>
        public virtual PdfAnnotationAppearance NormalAppearance
        {
            get
            {
                return this.appearance;
            }

            set
            {
                // Assigning the same reference does nothing, so /AP is not rebuilt.
                if (appearance != value)
                {
                    appearance = value;

                    if (this.appearance != null)
                    {
                        // A new /AP that holds only /N replaces the old one, so any other
                        // appearance entries such as /R and /D are dropped.
                        PdfCosDictionary apDictionary = new PdfCosDictionary();
                        apDictionary[PdfNames.N] = this.appearance.ContentStreamContainer;
                        this.annotationDictionary[PdfNames.AP] = apDictionary;
                        this.isStandardAppearance = false;
                    }
                    else
                    {
                        // Null clears /AP, but isStandardAppearance is not restored here.
                        this.annotationDictionary[PdfNames.AP] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens annotation and draws graphics under specified page.
        /// </summary>
        public virtual void Flatten()
        {
            // layer is the content stream that receives the flattened drawing, and isAdding
            // records whether that stream still has to be appended to /Contents.
            PdfCosStream layer = null;
            bool isAdding = true;
            // Page must be set. /Contents is turned into an array so that streams can be appended:
            // a single stream becomes a one-element array, and a missing entry becomes an empty
            // array.
            PdfCosArray contents = this.Page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contents == null)
            {
                PdfCosStream singleContents = this.Page.ContentStreamContainer[PdfNames.Contents] as PdfCosStream;
                contents = new PdfCosArray(new double[0]);
                if (singleContents != null)
                {
                    contents.Add(singleContents);
                }
                this.Page.ContentStreamContainer[PdfNames.Contents] = contents;
            }
            // Looks for a stream tagged /AnnotationsLayer by earlier flattening; when several
            // match, the last one wins because the loop does not stop early.
            for (int i = 0; i < contents.Length; i++)
            {
                PdfCosStream stream = contents[i] as PdfCosStream;
                if (stream.GetString("/XFSPDF:Type", "") == "/AnnotationsLayer")
                {
                    layer = stream;
                    isAdding = false;
                }
            }

            // A new tagged layer with an empty block stream is created only when no tagged stream
            // was found.
            if (layer == null)
            {
                layer = new PdfCosStream();
                layer["/XFSPDF:Type"] = new PdfCosName("/AnnotationsLayer");
                layer.InternalStream = new PdfBlockStream();
            }

            // Drawing runs while the annotation is still in the page's list, and InsertQueue reads
            // the page's /Resources through Page.
            this.InsertQueue(layer.InternalStream);

            this.Page.Annotations.Remove(this);

            // A reused layer is already in /Contents, so only a new layer is appended; it goes
            // after all existing streams, so the annotation paints on top of the page content.
            if (isAdding)
            {
                contents.Add(layer);
            }
        }

        /// <summary>
        /// Creates annotation appearance.
        /// </summary>
        /// <param name="overrideExisting">Indicates wheter to override existing annotation appearance.</param>
        public void CreateAppearance(bool overrideExisting)
        {
            // An existing /AP is kept unless overrideExisting is set. In this base class
            // BuildAppearance does nothing either way.
            PdfCosDictionary apDictionary = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (apDictionary == null || overrideExisting)
            {
                this.BuildAppearance();
            }
        }

        /// <summary>
        /// Creates annotation wrapper based on cos dictionary.
        /// </summary>
        internal static PdfAnnotation SearchDirectory(PdfCosDictionary dictionary)
        {
            // Dispatches on /Subtype. Highlight, Underline, StrikeOut and Squiggly all map to
            // PdfTextMarkupAnnotation, and a missing or unlisted subtype falls back to a plain
            // PdfAnnotation, so the result is never null.
            PdfAnnotation result = null;

            string subType = dictionary.GetString("/Subtype", "");

            if (subType == "/Text")
            {
                result = new PdfTextAnnotation(dictionary);
            }
            else if (subType == "/Stamp")
            {
                result = new PdfRubberStampAnnotation(dictionary);
            }
            else if (subType == "/FileAttachment")
            {
                result = new PdfFileAttachmentAnnotation(dictionary);
            }
            else if (subType == "/Circle")
            {
                result = new PdfCircleAnnotation(dictionary);
            }
            else if (subType == "/Square")
            {
                result = new PdfSquareAnnotation(dictionary);
            }
            else if(subType == "/Ink")
            {
                result = new PdfInkAnnotation(dictionary);
            }
            else if (subType == "/Line")
            {
                result = new PdfLineAnnotation(dictionary);
            }
            else if (subType == "/Link")
            {
                result = new PdfLinkAnnotation(dictionary);
            }
            else if(subType == "/Highlight")
            {
                result = new PdfTextMarkupAnnotation(dictionary);
            }
            else if (subType == "/Underline")
            {
                result = new PdfTextMarkupAnnotation(dictionary);
            }
            else if (subType == "/StrikeOut")
            {
                result = new PdfTextMarkupAnnotation(dictionary);
            }
            else if (subType == "/Squiggly")
            {
                result = new PdfTextMarkupAnnotation(dictionary);
            }
            else if (subType == "/FreeText")
            {
                result = new PdfFreeTextAnnotation(dictionary);
            }
            else if (subType == "/Screen")
            {
                result = new PdfScreenAnnotation(dictionary);
            }
            else if (subType == "/Sound")
            {
                result = new PdfSoundAnnotation(dictionary);
            }
            else if (subType == "/RichMedia")
            {
                result = new PdfRichMediaAnnotation(dictionary);
            }
            else if (subType == "/Polygon")
            {
                result = new PdfPolygonAnnotation(dictionary);
            }
            else if (subType == "/PolyLine")
            {
                result = new PdfPolylineAnnotation(dictionary);
            }
            else if (subType == "/3D")
            {
                result = new Pdf3DAnnotation(dictionary);
            }
            else if (subType == "/Redact")
            {
                result = new PdfRedactionAnnotation(dictionary);
            }
            else
            {
                result = new PdfAnnotation(dictionary);
            }

            return result;

        }

        /// <summary>
        /// Returns the normal appearance stream, choosing the /AS state sub-entry when one is set.
        /// Calls BuildAppearance to build an appearance when /AP is absent, which does nothing in this
        /// base class, so the result can be null.
        /// </summary>
        internal virtual PdfCosStream Disable()
        {
            PdfCosStream appearanceStream = null;
            PdfCosDictionary apDictionary = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (apDictionary == null)
            {
                this.BuildAppearance();
                apDictionary = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            }

            if (apDictionary != null)
            {
                PdfCosDictionary appearanceDictionary = apDictionary[PdfNames.N] as PdfCosDictionary;
                string state = this.annotationDictionary.GetString("/AS", "");
                // When /AS is set, /N is treated as a dictionary of states and the entry named by
                // /AS is picked; otherwise /N itself is used.
                if (state != "" && appearanceDictionary != null)
                {
                    appearanceDictionary = appearanceDictionary[state] as PdfCosDictionary;
                }
                // The cast gives null when the chosen entry is not a stream, for example when /AS
                // is empty but /N holds per-state entries.
                appearanceStream = appearanceDictionary as PdfCosStream;
            }
            return appearanceStream;
        }

        /// <summary>
        /// Hook called by CreateAppearance and Disable; Disable rereads /AP right after calling it,
        /// so an /AP stored by an override is used at once.
        /// </summary>
        internal virtual void BuildAppearance()
        {

        }

        /// <summary>
        /// Reads annotation appearance.
        /// </summary>
        internal virtual void LoadAppearance()
        {
            // Only a stream directly under /N is wrapped; when /N holds per-state streams,
            // appearance stays null.
            PdfCosDictionary apDictionary = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (apDictionary != null)
            {
                PdfCosStream appearanceStream = apDictionary[PdfNames.N] as PdfCosStream;
                if (appearanceStream != null)
                {
                    appearance = new PdfAnnotationAppearance(appearanceStream);
                    // Existing appearance streams are marked as IsModified false once wrapped.
                    appearanceStream.IsModified = false;
                }
            }
        }

        /// <summary>
        /// Reads annotation additional actions and actions.
        /// </summary>
        internal virtual void LoadActions()
        {
            // Each /AA key fills its field only when that key holds a dictionary, so absent keys
            // leave the field as it was.
            PdfCosDictionary aaDictionary = this.annotationDictionary[PdfNames.AA] as PdfCosDictionary;
            if (aaDictionary != null)
            {
                this.InitAdditionalAction(aaDictionary, "/E", ref this.mouseEnter);
                this.InitAdditionalAction(aaDictionary, "/X", ref this.mouseLeave);
                this.InitAdditionalAction(aaDictionary, "/D", ref this.mouseDown);
                this.InitAdditionalAction(aaDictionary, "/U", ref this.mouseUp);
                this.InitAdditionalAction(aaDictionary, "/PO", ref this.pageOpen);
                this.InitAdditionalAction(aaDictionary, "/PC", ref this.pageClose);
                this.InitAdditionalAction(aaDictionary, "/PV", ref this.pageVisible);
                this.InitAdditionalAction(aaDictionary, "/PI", ref this.pageInvisible);
            }

            var aDictionary = this.annotationDictionary[PdfNames.A] as PdfCosDictionary;
            if (aDictionary != null)
            {
                this.mouseUp = PdfAction.CreateAction(aDictionary);
            }
        }

        /// <summary>
        /// Takes the field by reference, so one helper can fill any of the eight cached actions; a
        /// missing entry, or one that is not a dictionary, leaves the field unchanged.
        /// </summary>
        protected void InitAdditionalAction(PdfCosDictionary aaDictionary, string actionKey, ref PdfAction action)
        {
            PdfCosDictionary actionDictionary = aaDictionary[actionKey] as PdfCosDictionary;
            if (actionDictionary != null)
            {
                action = PdfAction.CreateAction(actionDictionary);
            }
        }

        /// <summary>
        /// Creates /AA on first use and stores the action's CosAction under the key. A null action
        /// is stored as null under the key, and /AA itself is cleared once its Count reaches zero,
        /// so clearing every action leaves no empty /AA.
        /// </summary>
        internal void SetAdditionalAction(string actionKey, PdfAction action)
        {
            if (action != null)
            {
                PdfCosDictionary aaDictionary = this.annotationDictionary[PdfNames.AA] as PdfCosDictionary;
                if (aaDictionary == null)
                {
                    aaDictionary = new PdfCosDictionary();
                    this.annotationDictionary[PdfNames.AA] = aaDictionary;
                }

                aaDictionary[actionKey] = action.CosAction;
            }
            else
            {
                PdfCosDictionary aaDictionary = this.annotationDictionary[PdfNames.AA] as PdfCosDictionary;
                if (aaDictionary != null)
                {
                    aaDictionary[actionKey] = null;

                    if (aaDictionary.Count == 0)
                    {
                        this.annotationDictionary[PdfNames.AA] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Appends drawing operators for the appearance chosen by Disable to the given stream,
        /// fitted to /Rect, and registers that appearance as an XObject in the page's /Resources.
        /// Nothing is written when there is no appearance or when the rectangle has zero width or
        /// height.
        /// </summary>
        internal void InsertQueue(Stream stream)
        {
            PdfStandardRectangle rectangle = this.Rectangle;

            // Min guards against a stored Rect whose corners are reversed, even though the
            // Rectangle setter normalises values it writes.
            double xOffset = Math.Min(rectangle.LLX, rectangle.URX);
            double yOffset = Math.Min(rectangle.LLY, rectangle.URY);
            double width = rectangle.Width;
            double height = rectangle.Height;

            // Disable may call BuildAppearance, so an annotation without /AP is drawn only if that
            // call produces one.
            PdfCosStream appearanceStream = this.Disable();

            if (appearanceStream != null && width > 0 && height > 0)
            {
                double[] mxValues = null;
                PdfMatrix matrix = new PdfMatrix();

                // When the appearance has /Matrix, its first six numbers are used; otherwise the
                // default PdfMatrix is kept.
                PdfCosArray mxArray = appearanceStream[PdfNames.Matrix] as PdfCosArray;
                if (mxArray != null)
                {
                    mxValues = mxArray.ToDoubleArray();
                    matrix = new PdfMatrix(mxValues[0], mxValues[1], mxValues[2], mxValues[3], mxValues[4], mxValues[5]);
                }

                PdfCosArray bBox = appearanceStream[PdfNames.BBox] as PdfCosArray;
                // A missing /BBox is filled with a 1 by 1 box, and that box is written back into
                // the appearance stream itself.
                if (bBox == null)
                {
                    bBox = new PdfCosArray(new double[] { 0, 0, 1, 1 });
                    appearanceStream[PdfNames.BBox] = bBox;
                }

                double[] bBoxValues = bBox.ToDoubleArray();

                // The box is mapped through the form matrix, so the scale below fits the area the
                // form draws into.
                bBoxValues = matrix.TransformRectangle(bBoxValues[0], bBoxValues[1], bBoxValues[2], bBoxValues[3]);

                // A box of zero width or height gives a scale of 0 instead of a division by zero;
                // for example, a Rect width of 200 over a box from 0 to 100 gives hScale 2.
                double hScale = bBoxValues[2] == bBoxValues[0] ? 0 : width / (bBoxValues[2] - bBoxValues[0]);
                double vScale = bBoxValues[3] == bBoxValues[1] ? 0 : height / (bBoxValues[3] - bBoxValues[1]);

                // Offsets shift the transformed box origin to the rectangle's lower-left corner.
                // For example, rectangle LLX 50, box X 10 and hScale 1 give hOffset 40. The cm operator
                // below applies scale before offset, so the offset is in page units.
                double hOffset = xOffset - bBoxValues[0] * hScale;
                double vOffset = yOffset - bBoxValues[1] * vScale;

                // Seeking to the end puts the new operators after any earlier flattened
                // annotations in the same layer.
                stream.Seek(0, SeekOrigin.End);

                // q and Q keep the clip and the cm from affecting later content, and re W n clips
                // to the annotation rectangle without painting it.
                stream.WriteText(" q\n");

                PdfTokenWriter.WriteNumber(stream, new double[] { xOffset, yOffset, width, height });

                stream.WriteText(" re W n\n");

                PdfTokenWriter.WriteNumber(stream, new double[] { hScale, 0, 0, vScale, hOffset, vOffset });

                stream.WriteText(" cm\n");

                // A fresh uppercase GUID is used as the resource name, so each call adds its own
                // /XObject entry, and the same appearance flattened twice is registered under two
                // names.
                string resName = "/" + Guid.NewGuid().ToString().ToUpper();
                stream.WriteText(resName + " Do\n");

                stream.WriteText(" Q\n");

                // Resources are taken from the page's ContentStreamContainer and created there
                // when absent, and the same is done for its /XObject subdictionary.
                PdfCosDictionary resources = this.Page.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

                if (resources == null)
                {
                    resources = new PdfCosDictionary();
                    this.Page.ContentStreamContainer[PdfNames.Resources] = resources;
                }

                PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;

                if(xObjects == null)
                {
                    xObjects = new PdfCosDictionary();
                    resources[PdfNames.XObject] = xObjects;
                }

                // The name registered here is the one the Do operator above refers to.
                xObjects[resName] = appearanceStream;
            }
        }

        /// <summary>
        /// Visits every appearance entry, including /N, /R and /D, and calls FinishFontSubsets on
        /// each form's resources.
        /// </summary>
        internal void CheckPciture()
        {
            PdfCosDictionary appearanceDictionary = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;

            if (appearanceDictionary != null)
            {
                // The keys come back as strings, so each one is turned back into a name object
                // before it is used to index the appearance dictionary.
                foreach (string apState in appearanceDictionary.Keys)
                {
                    PdfCosName apName = PdfNames.GetMatchingName(apState);
                    PdfCosDictionary apChild = appearanceDictionary[apName] as PdfCosDictionary;

                    if (apChild != null)
                    {
                        UncheckAppearanceResources(apChild);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a form matrix that turns content by the annotation's rotation and shifts it by
        /// the rectangle's width or height; for 90 with a width of 50 the result is 0 1 -1 0 50 0,
        /// and 0 or any unlisted value gives 1 0 0 1 0 0.
        /// </summary>
        internal PdfCosArray HideReference()
        {
            PdfCosArray result;

            result = new PdfCosArray(new double[] { 1, 0, 0, 1, 0, 0 });

            switch (this.Rotation)
            {
                case 90:
                case -270:
                    result = new PdfCosArray(new double[] { 0, 1, -1, 0, this.Rectangle.Width, 0 });
                    break;

                case 180:
                case -180:
                    result = new PdfCosArray(new double[] { -1, 0, 0, -1, this.Rectangle.Width, this.Rectangle.Height });
                    break;

                case 270:
                case -90:
                    result = new PdfCosArray(new double[] { 0, -1, 1, 0, 0, this.Rectangle.Height });
                    break;
            }

            return result;
        }

        /// <summary>
        /// An entry whose /Subtype is /Form is treated as a form, and its own /Resources are
        /// processed. Any other entry is treated as a state dictionary, and the /Resources of each
        /// state one level down are processed. Entries without /Resources are skipped.
        /// </summary>
        private void UncheckAppearanceResources(PdfCosDictionary dictionary)
        {
            string substype = dictionary.GetKeyValueAsString(PdfNames.Subtype, "");

            if (substype == "/Form")
            {
                PdfCosDictionary swResources = dictionary[PdfNames.Resources] as PdfCosDictionary;
                if (swResources != null)
                {
                    PdfPageUtility.FinishFontSubsets(swResources);
                }
            }
            else
            {
                foreach (string zswNm in dictionary.Keys)
                {
                    PdfCosName apName = PdfNames.GetMatchingName(zswNm);
                    PdfCosDictionary wrnDictionary = dictionary[apName] as PdfCosDictionary;

                    if (wrnDictionary != null)
                    {
                        PdfCosDictionary swResources = wrnDictionary[PdfNames.Resources] as PdfCosDictionary;
                        if (swResources != null)
                        {
                            PdfPageUtility.FinishFontSubsets(swResources);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks specified flag.
        /// </summary>
        /// <param name="flag">Flag to check.</param>
        /// <returns>Checking value</returns>
        private bool CheckFlag(int flag)
        {
            // A missing /F, or one that is not a number, counts as 0, so every flag reads false;
            // the test needs all bits of flag, which for the single-bit values used here means
            // just that bit.
            int flags = 0;
            PdfCosNumber flagsNumber = this.annotationDictionary[PdfNames.F] as PdfCosNumber;

            if (flagsNumber != null)
            {
                // The number is cast to int before masking.
                flags = (int)flagsNumber.Value;
            }

            return (flags & flag) == flag;
        }

        /// <summary>
        /// Sets or clears one bit of /F, creating the number when /F is missing or is not a number;
        /// for example, /F 4 becomes 6 when Hidden is set, and then 2 when Print is cleared.
        /// </summary>
        internal void CleanContext(int flag, bool value)
        {
            PdfCosNumber flagsNumber = this.annotationDictionary[PdfNames.F] as PdfCosNumber;
            if (flagsNumber == null)
            {
                flagsNumber = new PdfCosNumber();
                this.annotationDictionary[PdfNames.F] = flagsNumber;
            }

            int flags = (int)flagsNumber.Value;

            if (value)
            {
                flags |= flag;
            }
            else
            {
                flags &= ~flag;
            }

            // The existing PdfCosNumber is changed rather than replaced, so the /F entry keeps the
            // same object.
            flagsNumber.Value = flags;
        }
    }
}
