/*
 * Models one PDF page over its COS page dictionary. It reads the page boxes when built, and its
 * box, size and rotation properties write straight back into that dictionary while keeping each
 * graphics layer's page clip in step with the crop box (or media box) and rotation. For a parsed
 * page, CreateContentLayers wraps the existing Contents in a save/restore pair between a
 * background and a foreground graphics layer. LoadAnnotations then LoadFields bind annotations to
 * form fields, and FlattenFields paints visible widgets into a form-layer stream. Save, SaveImages
 * and SaveGraphics write parts of the page during a save begun by the document, each numbering
 * objects from the write context's BaseObjectNumber and then advancing it.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents a PDF page. 
    /// This is a top-level container for all PDF document content, including graphics widgets, forms and annotations.
    /// </summary>
    public class PdfPage : PdfContentStreamContainer
    {
        #region Fields

        /// <summary>
        /// Stored and returned by EditedAfterParsing only; no code in this class reads it to decide
        /// anything.
        /// </summary>
        bool editedAfterParsing;

        /// <summary>
        /// Assigned through the internal Document setter; Save, SaveImages and SaveGraphics throw
        /// InvalidOperationException while it is null.
        /// </summary>
        PdfFixedDocument document;
        PdfAnnotationCollection annotations;
        PdfFieldCollection fields;
        /// <summary>
        /// The layer handed out by Graphics: either foregroundGraphics or backgroundGraphics,
        /// chosen by SetGraphicsPosition. On a parsed page it stays null until CreateContentLayers
        /// runs.
        /// </summary>
        PdfPageGraphics graphics;
        /// <summary>
        /// Exists only after CreateContentLayers; a page made by the public constructor never has
        /// one, and the Graphics setter and Save set it back to null.
        /// </summary>
        PdfPageGraphics backgroundGraphics;
        PdfPageGraphics foregroundGraphics;
        /// <summary>
        /// Never null once construction finishes: ReadPageBoxes or the public constructor always
        /// supply a value, and the MediaBox setter rejects null.
        /// </summary>
        PdfStandardRectangle mediaBox;
        /// <summary>
        /// May be null; every place that needs the visible area falls back to mediaBox when it is.
        /// </summary>
        PdfStandardRectangle cropBox;
        PdfStandardRectangle artBox;
        PdfStandardRectangle trimBox;
        PdfStandardRectangle bleedBox;

        /// <summary>
        /// Built only when the page dictionary holds a VP array; otherwise it stays null until
        /// Viewports is assigned.
        /// </summary>
        PdfViewportCollection viewports;

        PdfOptionalContentGroupCollection optionalContentGroups;

        #endregion//Fields

        #region Constructors

        /// <summary>
        /// Wraps a page dictionary produced by the parser. Each flag gates one step as coded:
        /// createAnnotations runs CreateContentLayers, createForms builds the annotation
        /// collection, and createViewportCollection builds the field collection. A flag left false
        /// leaves its member null, so later calls that use it must not run.
        /// </summary>
        internal PdfPage(PdfCosDictionaryContainer cosDictonary, bool createAnnotations, bool createForms, bool createViewportCollection)
            : base(cosDictonary)
        {
            // Runs first so that CreateContentLayers, when called just below, can clip its layers
            // to a known crop or media box; a MediaBox or CropBox array without exactly four items
            // throws PdfInvalidDataException here and the page is never built.
            this.ReadPageBoxes(this.ContentStreamContainer);

            if (createAnnotations == true)
            {
                this.CreateContentLayers();
            }

            if (createForms == true)
            {
                // LoadAnnotations, LoadFields and FlattenFields index into this collection, so
                // they need this flag set.
                this.annotations = new PdfAnnotationCollection(this);
            }

            if (createViewportCollection == true)
            {
                // The field collection is created only under the viewport flag; LoadAnnotations,
                // LoadFields and FlattenFields dereference fields and need this flag set.
                this.fields = new PdfFieldCollection(null);
                this.fields.Page = this;
            }

            // Unlike the page boxes, VP is read only from this page's own dictionary, with no
            // lookup through PdfPageUtility.GetInheritedAttribute.
            PdfCosArray viewportsArray = cosDictonary[PdfNames.VP] as PdfCosArray;

            if (viewportsArray != null)
            {
                this.viewports = new PdfViewportCollection(viewportsArray);
            }

            // Always starts empty; LoadOptionalContentGroups fills it later from the page
            // resources.
            this.optionalContentGroups = new PdfOptionalContentGroupCollection();
        }

        /// <summary>
        /// Initializes a new instance of the PdfPage class.
        /// This is a minimal constructor used to create a brand new page, the page is not yet associated with any document at this step of the page construction.
        /// </summary>
        public PdfPage()
            : base(new PdfCosDictionaryContainer())
        {
            // A new page gets only a foreground layer, so SetGraphicsPosition has no effect on it
            // because backgroundGraphics stays null.
            this.foregroundGraphics = new PdfPageGraphics(this);

            base.ContentStreamContainer[PdfNames.Type] = PdfNames.Page;
            base.ContentStreamContainer[PdfNames.Resources] = new PdfCosDictionary();

            PdfCosArray contentsArray = new PdfCosArray();
            base.ContentStreamContainer[PdfNames.Contents] = contentsArray;

            // The order matters: the clip stream opens the clipped region, the content stream
            // holds what Graphics draws, and the restore stream closes it.
            contentsArray.Add(this.foregroundGraphics.ClipStream);
            contentsArray.Add(this.foregroundGraphics.ContentStream);
            contentsArray.Add(this.foregroundGraphics.RestoreStream);

            //Set default page media box.
            this.MediaBox = new PdfStandardRectangle(0, 0, 612, 792);

            //Setup graphics.
            this.foregroundGraphics.SetPageClip(this.cropBox != null ? this.cropBox : this.mediaBox);
            // By now the MediaBox setter has written the 612 by 792 array into the dictionary and,
            // with no crop box, already clipped the foreground layer; the explicit SetPageClip
            // repeats that with the crop-box fallback before the layer becomes the drawing target.
            this.graphics = this.foregroundGraphics;

            // Both collections are created here, so Annotations and Fields are non-null on a new
            // page.
            this.annotations = new PdfAnnotationCollection(this);

            this.fields = new PdfFieldCollection(null);
            this.fields.Page = this;
            this.optionalContentGroups = new PdfOptionalContentGroupCollection();
        }

        #endregion //Constructors

        #region Internal Properties

        internal bool EditedAfterParsing
        {
            get { return this.editedAfterParsing; }
            set { this.editedAfterParsing = value; }
        }

        #endregion //Internal Properties

        #region Internal Methods

        /// <summary>
        /// Boxes are looked up through PdfPageUtility.GetInheritedAttribute. MediaBox and CropBox
        /// must have exactly four items or parsing fails; an ArtBox, TrimBox or BleedBox of any
        /// other length is ignored and its field stays null. A missing CropBox also leaves cropBox
        /// null.
        /// </summary>
        void ReadPageBoxes(PdfCosDictionaryContainer cosDictionaryFromParser)
        {
            PdfCosArray mediaBoxArray = PdfPageUtility.GetInheritedAttribute(cosDictionaryFromParser, PdfNames.MediaBox) as PdfCosArray;

            if (mediaBoxArray != null)
            {
                if (mediaBoxArray.Length == 4)
                {
                    // Only the field is set; the parsed array is left where it was found and
                    // nothing is written into this page's dictionary.
                    this.mediaBox = new PdfStandardRectangle(mediaBoxArray);
                }
                else
                {
                    throw new PdfInvalidDataException("Invalid page definition. MediaBox array has not 4 elements.");
                }
            }
            else
            {
                // Goes through the property so the default is also written into the dictionary;
                // the graphics layers do not exist yet at this point, so the setter's clip updates
                // do nothing.
                this.MediaBox = new PdfStandardRectangle(0, 0, 612, 792);
            }

            PdfCosArray cropBoxArray = PdfPageUtility.GetInheritedAttribute(cosDictionaryFromParser, PdfNames.CropBox) as PdfCosArray;

            if (cropBoxArray != null)
            {
                if (cropBoxArray.Length == 4)
                {
                    this.cropBox = new PdfStandardRectangle(cropBoxArray);
                }
                else
                {
                    throw new PdfInvalidDataException("Invalid page definition. CropBox array has not 4 elements.");
                }
            }

            PdfCosArray artBoxArray = PdfPageUtility.GetInheritedAttribute(cosDictionaryFromParser, PdfNames.ArtBox) as PdfCosArray;

            if ((artBoxArray != null) && (artBoxArray.Length == 4))
            {
                this.artBox = new PdfStandardRectangle(artBoxArray);
            }

            PdfCosArray trimBoxArray = PdfPageUtility.GetInheritedAttribute(cosDictionaryFromParser, PdfNames.TrimBox) as PdfCosArray;

            if ((trimBoxArray != null) && (trimBoxArray.Length == 4))
            {
                this.trimBox = new PdfStandardRectangle(trimBoxArray);
            }

            PdfCosArray bleedBoxArray = PdfPageUtility.GetInheritedAttribute(cosDictionaryFromParser, PdfNames.BleedBox) as PdfCosArray;

            if ((bleedBoxArray != null) && (bleedBoxArray.Length == 4))
            {
                this.bleedBox = new PdfStandardRectangle(bleedBoxArray);
            }
        }

        /// <summary>
        /// Gathers the page's groups from Resources/Properties and sets each group's default state
        /// from the D configuration of the given dictionary. The ON, OFF and Locked arrays match a
        /// group only through indirect references whose object number equals the group's
        /// OriginalObjectNumber; generation numbers are not compared and direct entries never
        /// match. A null argument or a missing D dictionary leaves all three arrays null.
        /// </summary>
        internal void LoadOptionalContentGroups(PdfCosDictionary defaultOptionalContent)
        {
            PdfCosArray onArray = null;
            PdfCosArray offArray = null;
            PdfCosArray lockedArray = null;

            if(defaultOptionalContent != null)
            {
                PdfCosDictionary defaultConfig = defaultOptionalContent[PdfNames.D] as PdfCosDictionary;

                if(defaultConfig != null)
                {
                    onArray = defaultConfig[PdfNames.ON] as PdfCosArray;
                    offArray = defaultConfig[PdfNames.OFF] as PdfCosArray;
                    lockedArray = defaultConfig[PdfNames.Locked] as PdfCosArray;
                }
            }

            PdfCosDictionary resources = base.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if(resources != null)
            {
                PdfCosDictionary ocgDictionary = resources[PdfNames.Properties] as PdfCosDictionary;

                if (ocgDictionary != null)
                {
                    // AllowAddRemoveItem is held true while groups are added in bulk and reset to
                    // false at the end; an exception in between leaves it true.
                    this.optionalContentGroups.AllowAddRemoveItem = true;

                    // Keys is read into an array once, before the loop starts.
                    string[] ocgKeys = ocgDictionary.Keys;

                    foreach (string ocgKey in ocgKeys)
                    {
                        PdfCosDictionaryContainer ocgItem = ocgDictionary[ocgKey] as PdfCosDictionaryContainer;

                        if (ocgItem != null)
                        {
                            string typeName = ocgItem.GetKeyValueAsString(PdfNames.Type, string.Empty);

                            // Only entries whose Type is /OCG become groups; any other dictionary
                            // under Properties is skipped.
                            if (typeName == "/OCG")
                            {
                                PdfOptionalContentGroup optionalContentGroup = new PdfOptionalContentGroup(ocgItem);
                                this.optionalContentGroups.Add(optionalContentGroup);

                                // With an ON array present, a group becomes On only if it is
                                // listed; otherwise it keeps whatever state the
                                // PdfOptionalContentGroup constructor gave it.
                                if (onArray != null)
                                {
                                    for (int i = 0; i < onArray.Length; i++)
                                    {
                                        PdfCosIndirectReference cosReference = onArray[i] as PdfCosIndirectReference;

                                        if ((cosReference != null) && (cosReference.ObjectNumber == ocgItem.OriginalObjectNumber))
                                        {
                                            optionalContentGroup.DefaultState = PdfOptionalContentGroupDefaultState.On;
                                        }
                                    }
                                }
                                else
                                    optionalContentGroup.DefaultState = PdfOptionalContentGroupDefaultState.On;

                                // OFF is applied after ON, so a group listed in both ends Off; for
                                // example, with ON [5 0 R] and OFF [5 0 R], group object 5 ends
                                // Off.
                                if (offArray != null)
                                {
                                    for (int i = 0; i < offArray.Length; i++)
                                    {
                                        PdfCosIndirectReference cosReference = offArray[i] as PdfCosIndirectReference;

                                        if ((cosReference != null) && (cosReference.ObjectNumber == ocgItem.OriginalObjectNumber))
                                        {
                                            optionalContentGroup.DefaultState = PdfOptionalContentGroupDefaultState.Off;
                                        }
                                    }
                                }

                                // Locked is set independently of the on/off state and is never
                                // cleared here.
                                if (lockedArray != null)
                                {
                                    for (int i = 0; i < lockedArray.Length; i++)
                                    {
                                        PdfCosIndirectReference cosReference = lockedArray[i] as PdfCosIndirectReference;

                                        if ((cosReference != null) && (cosReference.ObjectNumber == ocgItem.OriginalObjectNumber))
                                        {
                                            optionalContentGroup.Locked = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    this.optionalContentGroups.AllowAddRemoveItem = false;
                }
            }
        }

        /// <summary>
        /// Normalises Contents to an array, then surrounds the original streams with layers.
        /// Original [A, B] becomes [bgClip, bgContent, bgRestore, " q", A, B, " Q", fgClip,
        /// fgContent, fgRestore]. The q/Q pair saves and restores the graphics state around the
        /// original content, so state that content leaves behind does not reach the foreground
        /// layer.
        /// </summary>
        internal void CreateContentLayers()
        {
            PdfCosArray contentsArray = null;

            //If there is no contents.
            if (base.ContentStreamContainer[PdfNames.Contents] == null)
            {
                contentsArray = new PdfCosArray();
                base.ContentStreamContainer[PdfNames.Contents] = contentsArray;
            }
            else//There is some content.
            {
                contentsArray = base.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            }

            // A Contents value that is neither an array, a stream nor an indirect reference adds
            // nothing to the new array, so the replacement written below is empty.
            if (contentsArray == null)//If the 'Contents' object is a single stream and not an array.
            {
                contentsArray = new PdfCosArray();
                PdfCosStream cosStream = base.ContentStreamContainer[PdfNames.Contents] as PdfCosStream;

                if (cosStream != null)
                {
                    contentsArray.Add(cosStream);
                }
                else
                {
                    PdfCosIndirectReference contentsReference = base.ContentStreamContainer[PdfNames.Contents] as PdfCosIndirectReference;

                    if (contentsReference != null)
                    {
                        contentsArray.Add(contentsReference);
                    }
                }

                base.ContentStreamContainer[PdfNames.Contents] = contentsArray;
            }

            this.backgroundGraphics = new PdfPageGraphics(this);

            this.foregroundGraphics = new PdfPageGraphics(this);
            this.foregroundGraphics.CurrentState.StrokeColorSpace = null;
            this.foregroundGraphics.CurrentState.FillColorSpace = null;

            // The envelope stream carries a private Type key in its dictionary and holds only the
            // save operator.
            PdfCosStream cosStreamBackCommands = new PdfCosStream();
            cosStreamBackCommands["/MIVOZA.Pdf:Type"] = new PdfCosName("/PageEnvelope");
            cosStreamBackCommands.InternalStream = new PdfBlockStream();
            PdfTokenWriter.WriteText(cosStreamBackCommands.InternalStream, " q\n");

            // Inserted at index 0 first so that the three background streams inserted later at 0,
            // 1 and 2 land in front of it.
            contentsArray.Insert(0, cosStreamBackCommands);

            PdfCosStream cosStreamFrontCommands = new PdfCosStream();
            cosStreamFrontCommands.InternalStream = new PdfBlockStream();
            PdfTokenWriter.WriteText(cosStreamFrontCommands.InternalStream, " Q\n");

            // Appended after all original streams, so the restore runs before any foreground
            // stream.
            contentsArray.Add(cosStreamFrontCommands);

            // Inserting at 0, 1 and 2 keeps the background streams in clip, content, restore order
            // ahead of the envelope.
            contentsArray.Insert(0, this.backgroundGraphics.ClipStream);
            contentsArray.Insert(1, this.backgroundGraphics.ContentStream);
            contentsArray.Insert(2, this.backgroundGraphics.RestoreStream);

            contentsArray.Add(this.foregroundGraphics.ClipStream);
            contentsArray.Add(this.foregroundGraphics.ContentStream);
            contentsArray.Add(this.foregroundGraphics.RestoreStream);

            // Both layers clip to the crop box if the page has one, else to the media box.
            this.backgroundGraphics.SetPageClip(this.cropBox != null ? this.cropBox : this.mediaBox);
            this.foregroundGraphics.SetPageClip(this.cropBox != null ? this.cropBox : this.mediaBox);

            // New drawing goes to the foreground until SetGraphicsPosition selects the background.
            this.graphics = this.foregroundGraphics;
        }

        /// <summary>
        /// Needs annotations and fields non-null whenever Annots holds dictionaries. Entries that
        /// do not cast to PdfCosDictionary are skipped, and an annotation keeps its index in
        /// Annots.
        /// </summary>
        internal void LoadAnnotations()
        {
            PdfCosArray annotsArray = base.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;

            if (annotsArray == null)
                return;

            for (int i = 0; i < annotsArray.Length; i++)
            {
                PdfAnnotation annotation = null;

                PdfCosDictionary annotDictionary = annotsArray[i] as PdfCosDictionary;

                if (annotDictionary != null)
                {
                    // Points each annotation's P entry back to this page dictionary.
                    annotDictionary[PdfNames.P] = this.ContentStreamContainer;

                    string subtype = annotDictionary.GetString("/Subtype", string.Empty);

                    if (subtype == "/Widget")
                    {
                        // A widget is first looked up among the fields so that the annotation and
                        // the field share one widget object; only when none is found is it
                        // resolved through PdfAnnotation.SearchDirectory.
                        annotation = this.fields.FindWidget(annotDictionary);
                    }

                    if (annotation == null)
                    {
                        annotation = PdfAnnotation.SearchDirectory(annotDictionary);
                    }

                    this.annotations.Add(annotation);

                    // Cleared after the P entry was written so that loading alone does not leave
                    // the dictionary marked modified.
                    annotDictionary.IsModified = false;
                }
            }
        }

        /// <summary>
        /// Must follow LoadAnnotations. For each widget annotation whose full field dictionary
        /// resolves, a field is created and the annotation at that index is replaced by the field's
        /// first widget, so the annotation list and the field collection refer to the same widget.
        /// </summary>
        internal void LoadFields()
        {
            for (int i = 0; i < this.annotations.Count; i++)
            {
                string subtype = this.annotations[i].ProcessActivity.GetString("/Subtype", string.Empty);

                if (subtype == "/Widget")
                {
                    PdfCosDictionary fieldDictionary = PdfFieldUtility.GetFullField(this.annotations[i].ProcessActivity);

                    if (fieldDictionary != null)
                    {
                        PdfField field = PdfFieldUtility.CreateField(fieldDictionary, true);

                        // Replacing in place keeps Count unchanged, so the index loop stays valid.
                        this.annotations[i] = field.Widgets[0];
                        this.fields.Add(field);
                    }
                }
            }
        }

        /// <summary>
        /// Paints visible field widgets into a form-layer stream and removes every field widget
        /// from the page. For example, annotations [link, shownWidget, hiddenWidget] end as [link]:
        /// shownWidget is painted, hiddenWidget is dropped without painting, and the field
        /// collection is emptied.
        /// </summary>
        internal void FlattenFields()
        {
            PdfCosStream formLayerStream = null;

            bool insertIntoContents = true;

            if (this.ContentStreamContainer != null)
            {
                // Contents must be an array here; a page whose Contents is a single stream has not
                // been through CreateContentLayers and would fail in the loop.
                PdfCosArray contentsArray = this.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;


                for (int i = 0; i < contentsArray.Length; i++)
                {
                    // The loop does not stop at the first match, so if several streams carry the
                    // form-layer key, the last one is reused.
                    PdfCosStream contentsStream = contentsArray[i] as PdfCosStream;

                    if ((contentsStream != null) && (contentsStream.GetString("/AlraRix:Type", string.Empty) == "/FormFieldsLayer"))
                    {
                        formLayerStream = contentsStream;
                        insertIntoContents = false;
                    }
                }

                // A new layer stream is not in Contents yet; insertIntoContents stays true so it
                // is appended only if something is painted into it.
                if (formLayerStream == null)
                {
                    formLayerStream = new PdfCosStream();
                    formLayerStream["/AlraRix:Type"] = new PdfCosName("/FormFieldsLayer");
                    formLayerStream.InternalStream = new PdfBlockStream();
                }

                bool formFieldsExist = false;

                int index = 0;

                // The index advances only past non-widgets, because Remove shifts the next item
                // down into the current slot.
                while (index < this.annotations.Count)
                {
                    PdfFieldWidget field = this.annotations[index] as PdfFieldWidget;

                    if (field != null)
                    {
                        // Widgets set to Visible or Default are painted; any other visibility is
                        // removed without painting.
                        if ((field.Visibility == PdfFieldWidgetVisibility.Visible) || (field.Visibility == PdfFieldWidgetVisibility.Default))
                        {
                            field.InsertQueue(formLayerStream.InternalStream);
                            formFieldsExist = true;
                        }

                        this.annotations.Remove(field);
                    }
                    else
                    {
                        ++index;
                    }
                }

                // After flattening, no field belongs to the page any more.
                this.fields.Clear();

                // If nothing was painted, a newly built stream is discarded, and an existing layer
                // stream stays in Contents unchanged.
                if (formFieldsExist == true)
                {
                    if (insertIntoContents == true) //Check whether form fields layer stream has been already added to page's contents stream.
                    {
                        contentsArray.Add(formLayerStream);
                    }
                }
            }
        }

        /// <summary>
        /// Finishes font subsets for the fonts in the page resources, then lets each annotation run
        /// CheckPciture. The annotation step is skipped when annotations is null, as it is after
        /// Save.
        /// </summary>
        internal void FinishFontSubsets()
        {
            PdfCosDictionary resourcesDictionary = base.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resourcesDictionary != null)
            {
                PdfPageUtility.FinishFontSubsets(resourcesDictionary);
            }

            if (this.annotations != null)
            {
                for (int i = 0; i < this.annotations.Count; i++)
                {
                    this.annotations[i].CheckPciture();
                }
            }
        }

        /// <summary>
        /// Writes a graphics-state restore into the current layer's content stream, closing the
        /// save written by WriteBoundingBox. If graphics is switched between the two calls, the
        /// save and the restore land in different streams.
        /// </summary>
        internal override void WriteCoordinateTransform()
        {
            PdfContentStreamUtility.RestoreGraphicsState(graphics.ContentStream.InternalStream);
        }

        /// <summary>
        /// Saves the graphics state, then writes the rotation for the crop box (or media box) and
        /// the current Rotation into the active layer.
        /// </summary>
        internal override void WriteBoundingBox()
        {
            PdfContentStreamUtility.SaveGraphicsState(graphics.ContentStream.InternalStream);

            PdfStandardRectangle box = this.cropBox != null ? this.cropBox : this.mediaBox;
            PdfContentStreamUtility.WriteRotation(graphics.ContentStream.InternalStream, box.LLX, box.LLY, box.URX, box.URY, this.Rotation);
        }

        /// <summary>
        /// Sets every XObject entry whose Subtype is /Image to null and recurses into the Resources
        /// of every stream XObject, so images used inside form XObjects are reached too. Save calls
        /// it after the page has been written.
        /// </summary>
        void RemoveImageXObjects(PdfCosDictionary resourcesDictionary)
        {
            PdfCosDictionary xObjectDictionary = resourcesDictionary[PdfNames.XObject] as PdfCosDictionary;

            if (xObjectDictionary != null)
            {
                string[] keys = xObjectDictionary.Keys;

                foreach (string key in keys)
                {
                    PdfCosStream xObjectStream = xObjectDictionary[key] as PdfCosStream;

                    if (xObjectStream != null)
                    {
                        string xObjectSubtype = xObjectStream.GetKeyValueAsString(PdfNames.Subtype, string.Empty);

                        if (xObjectSubtype == "/Image")
                        {
                            xObjectDictionary[key] = null;
                        }

                        // The stream is still held locally, so its own Resources are searched even
                        // when its entry was nulled just above.
                        PdfCosDictionary xObjectResourcesDictionary = xObjectStream[PdfNames.Resources] as PdfCosDictionary; //Form XObject can have resources.

                        if (xObjectResourcesDictionary != null)
                        {
                            this.RemoveImageXObjects(xObjectResourcesDictionary);
                        }
                    }
                }
            }
        }

        #endregion //Internal Methods

        #region Public Properties

        /// <summary>
        /// Gets the PdfCosDictionaryContainer instance that this page is based on.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            // Returns the underlying dictionary itself, the same object that every setter on this
            // page writes into.
            get { return base.contentStreamContainer; }
        }

        /// <summary>
        /// Gets or sets the document that this page belongs to.
        /// </summary>
        public PdfFixedDocument Document
        {
            get { return this.document; }
            // Set by the owning document; Save and the other save methods depend on it.
            internal set { this.document = value; }
        }

        /// <summary>
        /// Gets a collection of Annotations on this page.
        /// </summary>
        public PdfAnnotationCollection Annotations
        {
            get { return this.annotations; }
        }

        /// <summary>
        /// Gets a collection of PdfField instances on this page.
        /// </summary>
        public PdfFieldCollection Fields
        {
            get { return this.fields; }
        }
        
        /// <summary>
        /// Gets the PdfPageGraphics instance for this page. Used to render various graphics primitives on this page.
        /// </summary>
        public PdfPageGraphics Graphics
        {
            get { return this.graphics; }
            // The only effect is this: when the background layer is the target and null is
            // assigned, drawing switches to the foreground and the background layer is dropped for
            // good. Any other assignment is ignored.
            internal set
            {
                if ((this.graphics == this.backgroundGraphics) && (value == null))
                {
                    this.graphics = this.foregroundGraphics;
                    this.backgroundGraphics = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets MediaBox rectangle for this page.
        /// </summary>
        public PdfStandardRectangle MediaBox
        {
            get { return this.mediaBox; }
            set
            {
                // The array is rewritten only when the value differs by the != test. The clip
                // update runs even when the value is unchanged, but only while there is no crop
                // box, because a crop box takes over the clip otherwise.
                if (value == null) throw new ArgumentNullException("MediaBox", "MediaBox cannot be null.");

                if (this.mediaBox != value)
                {
                    this.mediaBox = value;
                    this.ContentStreamContainer[PdfNames.MediaBox] = this.mediaBox.CosArray;
                }

                if (this.cropBox == null)
                {
                    if (this.backgroundGraphics != null)
                    {
                        this.backgroundGraphics.SetPageClip(this.mediaBox);
                    }

                    if (this.foregroundGraphics != null)
                    {
                        this.foregroundGraphics.SetPageClip(this.mediaBox);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets CropBox rectangle for this page. Setting CropBox to null will remove the cropbox value from the current page.
        /// </summary>
        public PdfStandardRectangle CropBox
        {
            get { return this.cropBox; }
            set
            {
                // Null removes the CropBox key and the clips fall back to the media box; both
                // layers are reclipped on every assignment, including the same instance again.
                if (value == null)
                {
                    this.ContentStreamContainer.RemoveKey("/CropBox");
                    this.cropBox = value;
                }
                else if (this.cropBox != value)
                {
                    this.cropBox = value;
                    this.ContentStreamContainer[PdfNames.CropBox] = cropBox.CosArray;
                }

                if (this.backgroundGraphics != null)
                {
                    this.backgroundGraphics.SetPageClip(this.cropBox != null ? this.cropBox : this.mediaBox);
                }

                if (this.foregroundGraphics != null)
                {
                    this.foregroundGraphics.SetPageClip(this.cropBox != null ? this.cropBox : this.mediaBox);
                }
            }
        }

        /// <summary>
        /// Gets or sets ArtBox rectangle for this page. Setting ArtBox to null will remove the artbox value from the current page.
        /// </summary>
        public PdfStandardRectangle ArtBox
        {
            get { return this.artBox; }
            set
            {
                // Null removes the key; a new box replaces the stored array. Unlike CropBox, this
                // box has no effect on the graphics clip.
                if (value == null)
                {
                    this.ContentStreamContainer.RemoveKey("/ArtBox");
                    this.artBox = value;
                }
                else if (this.artBox != value)
                {
                    this.artBox = value;
                    this.ContentStreamContainer[PdfNames.ArtBox] = this.artBox.CosArray;
                }
            }
        }

        /// <summary>
        /// Gets or sets TrimBox rectangle for this page. Setting TrimBox to null will remove the trimbox value from the current page.
        /// </summary>
        public PdfStandardRectangle TrimBox
        {
            get { return this.trimBox; }
            set
            {
                // Setting TrimBox updates only the stored array; no graphics layer depends on it.
                if (value == null)
                {
                    this.ContentStreamContainer.RemoveKey("/TrimBox");
                    this.trimBox = value;
                }
                else if (this.trimBox != value)
                {
                    this.trimBox = value;
                    this.ContentStreamContainer[PdfNames.TrimBox] = this.trimBox.CosArray;
                }
            }
        }

        /// <summary>
        /// Gets or sets BleedBox rectangle for this page. Setting BleedBox to null will remove the bleedbox value from the current page.
        /// </summary>
        public PdfStandardRectangle BleedBox
        {
            get { return this.bleedBox; }
            set
            {
                // Setting BleedBox updates only the stored array, like TrimBox and ArtBox.
                if (value == null)
                {
                    this.ContentStreamContainer.RemoveKey("/BleedBox");
                    this.bleedBox = value;
                }
                else if (this.bleedBox != value)
                {
                    this.bleedBox = value;
                    this.ContentStreamContainer[PdfNames.BleedBox] = this.bleedBox.CosArray;
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of this page. Page rotation is taken into account.
        /// </summary>
        public double Width
        {
            // Uses the crop box, else the media box. Rotation 0 or 180 returns the box width; any
            // other value returns the height. For example, with a media box of 0 0 612 792 and
            // Rotate 90, Width is 792.
            get
            {
                int absRotate = Math.Abs(this.Rotation);

                PdfStandardRectangle box = this.cropBox;

                if (box == null)
                {
                    box = this.mediaBox;
                }

                switch (absRotate)
                {
                    case 0:
                    case 180:
                        {
                            return box.Width;
                        }
                    default:
                        {
                            return box.Height;
                        }
                }
            }

            // Values of zero or below throw. At 90 or 270 degrees the visible width is the box
            // height, so that side changes. The media box is changed in place, and the crop box (a
            // copy of the media box when none exists) is changed and passed to CropBox, so
            // afterwards the page always has an explicit crop box and both layers are reclipped.
            set
            {
                if (value <= 0) throw new ArgumentOutOfRangeException("Width");

                // For example, at Rotate 90 setting Width to 500 sets the box height and the media
                // box height to 500.
                int absRotate = Math.Abs(this.Rotation);
                bool rotated = (absRotate == 90) || (absRotate == 270);

                PdfStandardRectangle box = this.cropBox;

                if (box == null)
                {
                    box = new PdfStandardRectangle(this.mediaBox.LLX, this.mediaBox.LLY, this.mediaBox.URX, this.mediaBox.URY);
                }

                if (rotated == true)
                {
                    box.Height = value;
                    this.mediaBox.Height = value;
                }
                else
                {
                    box.Width = value;
                    this.mediaBox.Width = value;
                }

                this.CropBox = box;
            }
        }

        /// <summary>
        /// Gets or sets the height of this page. Page rotation is taken into account.
        /// </summary>
        public double Height
        {
            get
            {
                // Mirrors Width: rotation 0 or 180 returns the box height and any other value
                // returns the width, so a 612 by 792 box at Rotate 270 reports Height 612.
                int absRotate = Math.Abs(this.Rotation);

                PdfStandardRectangle box = this.cropBox;

                if (box == null)
                {
                    box = this.mediaBox;
                }

                switch (absRotate)
                {
                    case 0:
                    case 180:
                        {
                            return box.Height;
                        }
                    default:
                        {
                            return box.Width;
                        }
                }
            }
            set
            {
                // Mirrors the Width setter, with the sides swapped: a rotated page changes the box
                // width, and an unrotated page changes its height.
                if (value <= 0) throw new ArgumentOutOfRangeException("Height");

                int absRotate = Math.Abs(this.Rotation);
                bool rotated = (absRotate == 90) || (absRotate == 270);

                PdfStandardRectangle box = this.cropBox;

                if (box == null)
                {
                    box = new PdfStandardRectangle(this.mediaBox.LLX, this.mediaBox.LLY, this.mediaBox.URX, this.mediaBox.URY);
                }

                if (rotated == true)
                {
                    box.Width = value;
                    this.mediaBox.Width = value;
                }
                else
                {
                    box.Height = value;
                    this.mediaBox.Height = value;
                }

                this.CropBox = box;
            }
        }

        /// <summary>
        /// Gets or sets the rotation angle of this page(0, 90, 180 or 270).
        /// </summary>
        public int Rotation
        {
            get
            {
                // Normalises /Rotate into 0 to 359 by whole turns: -90 reads as 270 and 450 reads
                // as 90. A value that is not a multiple of 90, such as 45, passes through
                // unchanged.
                int rotate;

                rotate = base.ContentStreamContainer.GetInt("/Rotate", 0);

                while (rotate < 0)
                {
                    rotate += 360;
                }

                while (rotate >= 360)
                {
                    rotate -= 360;
                }

                return rotate;
            }
            set
            {
                // Only 0, 90, 180 and 270 are accepted, so -90 must be given as 270. The write and
                // the reclip happen only when the value differs from the normalised current
                // rotation, and both layers are reclipped with the new /Rotate in place.
                switch (value)
                {
                    case 0:
                    case 90:
                    case 180:
                    case 270:
                        {
                            if (this.Rotation != value)
                            {
                                this.ContentStreamContainer["/Rotate"] = new PdfCosNumber(value);

                                if (this.backgroundGraphics != null)
                                {
                                    this.backgroundGraphics.SetPageClip(this.cropBox != null ? this.cropBox : this.mediaBox);
                                }

                                if (this.foregroundGraphics != null)
                                {
                                    this.foregroundGraphics.SetPageClip(this.cropBox != null ? this.cropBox : this.mediaBox);
                                }
                            }
                            break;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException("Rotation");
                        }
                }
            }
        }

        /// <summary>
        /// Gets or sets the page viewport collection.
        /// </summary>
        public PdfViewportCollection Viewports
        {
            get 
            {
                return this.viewports;
            }
            set 
            {
                // Keeps the VP entry in step with the collection; assigning null also assigns null
                // to the VP entry.
                this.viewports = value;

                if (this.viewports != null)
                {
                    this.CosDictionary[PdfNames.VP] = this.viewports.CosArray;
                }
                else
                {
                    this.CosDictionary[PdfNames.VP] = null;
                }
            }
        }

        /// <summary>
        /// Gets optional content groups collection.
        /// </summary>
        public PdfOptionalContentGroupCollection OptionalContentGroups
        {
            get { return this.optionalContentGroups; }
            internal set { this.optionalContentGroups = value; }
        }

        #endregion //Public Properties

        #region Public Methods

        /// <summary>
        /// Sets the page graphics rendering position.
        /// </summary>
        /// <param name="graphicsPosition">Specifies if the page graphics is rendered behind or in front of existing content.</param>
        public void SetGraphicsPosition(PdfPageGraphicsPosition graphicsPosition)
        {
            // Has no effect without a background layer. Any position other than
            // OverExistingPageContent selects the background layer.
            if (this.backgroundGraphics != null)
            {
                if (graphicsPosition == PdfPageGraphicsPosition.OverExistingPageContent)
                {
                    this.graphics = this.foregroundGraphics;
                }
                else
                    this.graphics = this.backgroundGraphics;
            }
        }

        /// <summary>
        /// Saves all of the PdfPage contents. This method is only used when the document is being saved using
        /// the PdfDocument.BeginSave method.
        /// </summary>
        /// <remarks>
        /// The page must be included in the document before it can be saved and the PdfDocument.BeginSave method
        /// must be called before this method.
        /// </remarks>
        public void Save()
        {
            // Both checks must pass first: the page needs a document, and the document needs the
            // WriteContext that BeginSave creates.
            if (this.document == null)
                throw new System.InvalidOperationException("The page must be included in a document before it can be saved.");

            if (this.document.WriteContext == null)
                throw new System.InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the page.");

            // Gathers every object reachable from the page dictionary through
            // Catalog.SearchDirectory.
            Dictionary<IPdfNumberedObject, bool> holder = this.document.File.Catalog.SearchDirectory(this.contentStreamContainer);

            long start = this.document.WriteContext.BaseObjectNumber;

            // Numbers the objects in sequence; each AssignObjectNumber call returns the next free
            // number. For example, from BaseObjectNumber 10, three objects taking one number each
            // get 10, 11 and 12, and start ends at 13.
            foreach (var source in holder)
            {
                start = source.Key.AssignObjectNumber(this.document.WriteContext, start);
            }

            // Sizes the offset table to the highest number just assigned, 12 in the example,
            // before anything is written.
            this.document.WriteContext.ResizeObjectOffsets(start - 1);

            PdfCosName subtypeObject = null;
            PdfCosDictionaryContainer entryDictionary;

            foreach (var source in holder)
            {
                entryDictionary = source.Key as PdfCosDictionaryContainer;
                if (entryDictionary != null)
                {
                    subtypeObject = entryDictionary[PdfNames.Type] as PdfCosName;

                    if (subtypeObject != null)
                    {
                        // Font and font-descriptor dictionaries receive numbers above but are
                        // skipped here.
                        if ((subtypeObject.Value == "/FontDescriptor") || (subtypeObject.Value == "/Font"))
                            continue;//Fonts and font descriptors are not written here.
                    }
                }

                source.Key.Write(this.document.WriteContext, source.Key.Number);
            }

            // The next save call continues numbering from here, 13 in the example.
            this.document.WriteContext.BaseObjectNumber = start;

            //Clean up
            this.annotations = null;
            // After Save, Annotations and Fields return null and FinishFontSubsets skips
            // annotations.
            this.fields = null;
            this.backgroundGraphics = null;
            this.foregroundGraphics = null;

            PdfCosDictionary resourcesDictionary = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            PdfCosObject parentDictionary =
                this.contentStreamContainer[PdfNames.Parent];
            // Keeps only Parent, Resources and Type in the dictionary; Contents, Annots and the
            // box and Rotate entries are gone, while the box fields in this object keep their
            // values.
            this.contentStreamContainer.ClearContents();
            this.contentStreamContainer[PdfNames.Parent] = parentDictionary;
            this.contentStreamContainer[PdfNames.Resources] = resourcesDictionary;
            this.contentStreamContainer[PdfNames.Type] = PdfNames.Page;
            // Image XObjects are dropped from the kept resources, including those nested in form
            // XObjects.
            if (resourcesDictionary != null)
                this.RemoveImageXObjects(resourcesDictionary);
        }

        /// <summary>
        /// Saves all of PdfImage contents that a page contains related to the specified stream. Used when page is saved using
        /// the PdfDocument.BeginSave() method.
        /// </summary>
        /// <remarks>
        /// The page must be included in the document before its images can be saved and the PdfDocument.BeginSave method
        /// must be called before this method.
        /// </remarks>
        public void SaveImages()
        {
            // Same preconditions as Save.
            if (this.document == null)
                throw new System.InvalidOperationException("The page must be included in a document before images can be saved.");

            if (this.document.WriteContext == null)
                throw new System.InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");

            // Collects everything reachable from each stream XObject listed directly in the page
            // resources, then numbers, writes and releases the objects in the same way Save does.
            List<IPdfNumberedObject> cosObjectList = new List<IPdfNumberedObject>();

            PdfCosDictionary resourcesDictionary = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resourcesDictionary != null)
            {
                PdfCosDictionary xObjectDictionary = resourcesDictionary[PdfNames.XObject] as PdfCosDictionary;

                if (xObjectDictionary != null)
                {
                    string[] keys = xObjectDictionary.Keys;

                    foreach (string key in keys)
                    {
                        PdfCosStream xObjectStream = xObjectDictionary[key] as PdfCosStream;

                        if (xObjectStream != null)
                        {
                            Dictionary<IPdfNumberedObject, bool> list = this.document.File.Catalog.SearchDirectory(xObjectStream);

                            foreach(var item in list)
                            {
                                cosObjectList.Add(item.Key);
                            }
                        }
                    }
                }
            }

            long objectNumber = this.document.WriteContext.BaseObjectNumber;

            int i;

            for (i = 0; i < cosObjectList.Count; i++)
            {
                objectNumber = cosObjectList[i].AssignObjectNumber(this.document.WriteContext, objectNumber);
            }

            // Sizes the offset table to the highest number just assigned, before anything is
            // written.
            this.document.WriteContext.ResizeObjectOffsets(objectNumber - 1);

            for (i = 0; i < cosObjectList.Count; i++)
            {
                cosObjectList[i].Write(this.document.WriteContext, cosObjectList[i].Number);
            }

            this.document.WriteContext.BaseObjectNumber = objectNumber;

            // Stream data is released only after the write loop has finished, because writing
            // needs the data; every written stream loses its InternalStream, not only images.
            for (i = 0; i < cosObjectList.Count; i++)
            {
                PdfCosStream image = cosObjectList[i] as PdfCosStream;

                if (image != null)
                    image.InternalStream = null;
            }
        }

        /// <summary>
        /// Saves all of the PdfPage graphics. This method is only used when the document is being saved using
        /// the PdfDocument.BeginSave method.
        /// </summary>
        /// <remarks>
        /// The page must be included in the document before its graphics can be saved and the PdfDocument.BeginSave
        /// method must be called before this method.
        /// </remarks>
        public void SaveGraphics()
        {
            if (this.document == null)
                throw new System.InvalidOperationException("The page must be included in a document before images can be saved.");

            if (this.document.WriteContext == null)
                throw new System.InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");

            long objectNumber = this.document.WriteContext.BaseObjectNumber;

            // Expects Contents to be an array, as on a new page or after CreateContentLayers; only
            // streams in it that carry a Filter entry are numbered and written.
            PdfCosArray contentsArray = this.contentStreamContainer[PdfNames.Contents] as PdfCosArray;

            for (int i = 0; i < contentsArray.Length; i++)
            {
                PdfCosStream styleStream = contentsArray[i] as PdfCosStream;

                if ((styleStream != null) && (styleStream[PdfNames.Filter] != null))
                {
                    objectNumber = styleStream.AssignNumber(this.document.WriteContext, objectNumber);
                }
            }

            // Sizes the offset table to the highest number assigned in the first pass.
            this.document.WriteContext.ResizeObjectOffsets(objectNumber - 1);

            for (int i = 0; i < contentsArray.Length; i++)
            {
                PdfCosStream contentsStream = contentsArray[i] as PdfCosStream;

                if ((contentsStream != null) && (contentsStream[PdfNames.Filter] != null))
                {
                    contentsStream.WriteTo(this.document.WriteContext, contentsStream.ObjectNumber);
                    // Releases each stream's data once it has been written.
                    contentsStream.InternalStream = null;
                }
            }

            // Later save calls continue numbering after these streams.
            this.document.WriteContext.BaseObjectNumber = objectNumber;
        }

        #endregion // Public Methods

        #region Conversion Methods

        /// <summary>
        /// Converts a point measured with visual coordinates to that measured with standard 
        /// PDF coordinates based on the specifications of a page.
        /// </summary>
        /// <param name="point">The visual point start or end.</param>
        /// <returns>The corresponding standard point (PdfPoint) start or end.</returns>
        public PdfPoint ConvertVisualPointToStandardPoint(PdfPoint point)
        {
            // Delegates to PdfPageUtility, which is given the whole page for the conversion.
            return PdfPageUtility.ToStandardPoint(point, this);
        }

        /// <summary>
        /// Converts a point represented with standard PDF coordinates to its visual representation 
        /// based on the specifications of page.
        /// </summary>
        /// <param name="point">The starting or ending standard point (PdfPoint) in PDF coordinates.</param>
        /// <returns>The starting or ending visual coordinates point.</returns>
        public PdfPoint ConvertStandardPointToVisualPoint(PdfPoint point)
        {
            return PdfPageUtility.ToVisualPoint(point, this);
        }

        /// <summary>
        /// Converts a PdfVisualRectangle which represents an area of the page to its PdfStandardRectangle form
        /// that uses PDF coordinates. The conversion process ensures that standard rectangle's sides are parallel to X and Y axes of the PDF coordinate space.
        /// </summary>
        /// <param name="visualRectangle">The PdfVisualRectangle to convert.</param>
        /// <returns>The corresponding PdfStandardRectangle.</returns>
        public PdfStandardRectangle ConvertVisualRectangleToStandardRectangle(PdfVisualRectangle visualRectangle)
        {
            // Converts the visual top-left and bottom-right corners, then orders them with Min and
            // Max so the result has LL below and left of UR whatever the rotation. For example, if
            // the corners map to (10,772) and (110,722), the rectangle is 10 722 110 772.
            PdfPoint start = this.ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left, visualRectangle.Top));
            PdfPoint end = this.ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left + visualRectangle.Width, visualRectangle.Top + visualRectangle.Height));

            PdfStandardRectangle rectangle = new PdfStandardRectangle(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Max(start.X, end.X), Math.Max(start.Y, end.Y));

            return rectangle;
        }

        /// <summary>
        /// Converts a PdfStandardRectangle represented using PDF coordinates to its visual PdfVisualRectangle presentation.
        /// </summary>
        /// <param name="standardRectangle">The PdfStandardRectangle to convert.</param>
        /// <returns>The corresponding PdfVisualRectangle.</returns>
        public PdfVisualRectangle ConvertStandardRectangleToVisualRectangle(PdfStandardRectangle standardRectangle)
        {
            // Converts both standard corners, then takes Min for Left and Top and Abs differences
            // for Width and Height. For example, visual points (10,20) and (110,70) give Left 10,
            // Top 20, Width 100 and Height 50.
            PdfPoint topLeft = this.ConvertStandardPointToVisualPoint(standardRectangle.LL);
            PdfPoint bottomRight = this.ConvertStandardPointToVisualPoint(standardRectangle.UR);

            PdfVisualRectangle rectangle = new PdfVisualRectangle(Math.Min(topLeft.X, bottomRight.X), Math.Min(topLeft.Y, bottomRight.Y), Math.Abs(bottomRight.X - topLeft.X), Math.Abs(bottomRight.Y - topLeft.Y));

            return rectangle;
        }

        #endregion // Conversion Methods
    }
}
