using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Supplies methods for saving a fixed document in the PDF/A format.
    /// </summary>
    public class PdfAFormatter
    {

        #region ' Static members '

        /// <summary>
        /// Saves the specified document to the specified stream using the specified PDF/A format.
        /// </summary>
        /// <param name="document">The document to save.</param>
        /// <param name="stream">The stream to save the document to.</param>
        /// <param name="format">One of the PdfAFormat values.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the value of the document parameter is null -or- the value of the stream parameter is null.
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// Thrown if the stream does not support writing.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Thrown if the stream is closed -or- the document was disposed.
        /// </exception>
        /// <exception cref="PdfAAggregateException">
        /// Thrown if one or more errors occur.
        /// </exception>
        public static void Save(PdfFixedDocument document, Stream stream, PdfAFormat format)
        {
            // Formats not listed below keep the generic "PDF/A" text. This string appears only in
            // error messages.
            string formatString = "PDF/A";
            switch (format)
            {
                case PdfAFormat.PdfA1b:
                    formatString = "PDF/A-1";
                    break;
                case PdfAFormat.PdfA2a:
                case PdfAFormat.PdfA2b:
                case PdfAFormat.PdfA2u:
                    formatString = "PDF/A-2";
                    break;
                case PdfAFormat.PdfA3a:
                case PdfAFormat.PdfA3b:
                case PdfAFormat.PdfA3u:
                    formatString = "PDF/A-3";
                    break;
            }

            //	Create a validator object.
            PdfAFormatter formatter = new PdfAFormatter();

            // This is called before validation, so the checks below see the document's COS
            // dictionary after FinishFontSubsets has run.
            document.FinishFontSubsets();

            //  Tell the validator to do its work.
            formatter.Validate(document.CosDictionary, format, formatString);

            // Validation gathers every error before this test, so one exception reports all
            // violations at once. Nothing in the metadata is changed and nothing is saved when any
            // error exists.
            if (formatter.errors.Count > 0)
            {
                //  Throw one or more errors.
                throw new PdfAAggregateException(PdfAError.InvalidPdfADocument, "One or more errors have occured.", formatter.errors);
            }

            // The metadata is written only after validation passes. ListDirectory holds the part
            // number and TestToolbox the conformance letter; for example, PdfA2u gives "2" and
            // "U".
            document.XmpMetadata.ProcessAspect = true;
            switch (format)
            {
                case PdfAFormat.PdfA1b:
                    document.XmpMetadata.ListDirectory = "1";
                    document.XmpMetadata.TestToolbox = "B";
                    break;
                case PdfAFormat.PdfA2a:
                    document.XmpMetadata.ListDirectory = "2";
                    document.XmpMetadata.TestToolbox = "A";
                    break;
                case PdfAFormat.PdfA2b:
                    document.XmpMetadata.ListDirectory = "2";
                    document.XmpMetadata.TestToolbox = "B";
                    break;
                case PdfAFormat.PdfA2u:
                    document.XmpMetadata.ListDirectory = "2";
                    document.XmpMetadata.TestToolbox = "U";
                    break;
                case PdfAFormat.PdfA3a:
                    document.XmpMetadata.ListDirectory = "3";
                    document.XmpMetadata.TestToolbox = "A";
                    break;
                case PdfAFormat.PdfA3b:
                    document.XmpMetadata.ListDirectory = "3";
                    document.XmpMetadata.TestToolbox = "B";
                    break;
                case PdfAFormat.PdfA3u:
                    document.XmpMetadata.ListDirectory = "3";
                    document.XmpMetadata.TestToolbox = "U";
                    break;
            }

            //  Save the document.
            document.Save(stream);
        }

        #endregion

        #region ' Initializer '

        /// <summary>
        /// Creates an instance of the PdfAFormatter class.
        /// </summary>
        private PdfAFormatter()
        {
            // The error list lives per formatter instance, and Save creates a new instance for
            // each call.
            this.errors = new List<PdfAException>();
            this.resourcesInProgress = new List<PdfCosDictionary>();
        }

        #endregion

        #region ' Private methods '
        
        /// <summary>
        /// Tells the validator to start validating the required aspects of the document catalog.
        /// </summary>
        /// <param name="catalog">The document catalog to be validated.</param>
        /// <param name="format">The PdfA format to be used.</param>
        /// <param name="formatString">The PdfA format as a string.</param>
        private void Validate(PdfCosDictionary catalog, PdfAFormat format, string formatString)
        {
            //  If we are dealing with PDF/A-1b format, verify that the document has no 
            //  embedded files and no optional content. These checks are not performed for  
            //  other PDF/A formats.
            if (format == PdfAFormat.PdfA1b)
            {
                //  Embedded files are not allowed.
                CheckEmbeddedFiles(catalog, formatString);

                //  Optional content (OCProperties dictionary) is not allowed.
                CheckOptionalContent(catalog, formatString);
            }
            
            //  Validate document catalog AA dictionary and its OpenAction property.
            CheckDocumentActions(catalog, formatString);

            //  Catalog Metadata.
            CheckMetadata(catalog, formatString);

            //  Validate forms.
            CheckAcroForm(catalog, formatString);

            //  Find out if the document output color profile matches both or one colorspaces.
            //  We do it here because we need that information when checking pages.
            ReadOutputIntents(catalog);

            //  Find and validate pages.
            CheckPages(catalog, format, formatString);
        }

        /// <summary>
        /// Checks the document catalog for embedded files.
        /// </summary>
        /// <param name="catalog">The document's catalog.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckEmbeddedFiles(PdfCosDictionary catalog, string formatString)
        {
            // Validate catalog has no embedded files.
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            // A Names dictionary alone is allowed; only an EmbeddedFiles name tree inside it
            // fails.
            if (names != null)
            {
                PdfCosDictionary embedded = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (embedded != null)
                {
                    this.errors.Add(new PdfAException(PdfAError.DocumentAttachmentsAreNotAllowed, "Document: File attachments are not allowed in a " + formatString + " document."));
                }
            }
        }

        /// <summary>
        /// Checks the document catalog for optional content.
        /// </summary>
        /// <param name="catalog">The document's catalog.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckOptionalContent(PdfCosDictionary catalog, string formatString)
        {
            // Validate catalog has no OCProperties dictionary.
            PdfCosDictionary optional = catalog[PdfNames.OCProperties] as PdfCosDictionary;
            if (optional != null)
            {
                this.errors.Add(new PdfAException(PdfAError.OptionalContentIsNotAllowed, "Document: Optional content is not allowed in a " + formatString + " document."));
            }
        }

        /// <summary>
        /// Checks the document catalog additional actions dictionary and OpenAction.
        /// </summary>
        /// <param name="catalog">The document's catalog.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckDocumentActions(PdfCosDictionary catalog, string formatString)
        {
            PdfCosDictionary catAA = catalog[PdfNames.AA] as PdfCosDictionary;
            if (catAA != null)
            {
                // Error, catalog must have no AA dictionary.
                this.errors.Add(new PdfAException(PdfAError.DocumentAdditionalActionsAreNotAllowed, "Document: Document additional actions are not allowed in a " + formatString + " document."));
            }

            // Only an OpenAction dictionary is checked; an OpenAction given as an array is not
            // examined here.
            PdfCosDictionary name = catalog[PdfNames.OpenAction] as PdfCosDictionary;
            if (name != null)
            {
                // Check the OpenAction type.
                string type = name.GetString("/S", "");

                // Validate PDF/A compliance of the OpenAction.
                if (this.IsActionTypeNotAllowed(type))
                {
                    this.errors.Add(new PdfAException(PdfAError.DocumentOpenActionTypeIsNotAllowed, "Document: The type of the document's open action is not allowed in a " + formatString + " document."));
                }
            }
        }
        
        /// <summary>
        /// Checks the document catalog for metadata.
        /// </summary>
        /// <param name="catalog">The document's catalog.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckMetadata(PdfCosDictionary catalog, string formatString)
        {
            // Parse catalog Metadata.
            PdfCosStream streamMetadata = catalog[PdfNames.Metadata] as PdfCosStream;
            // Metadata must be a stream; a Metadata value of any other type is reported as
            // missing.
            if (streamMetadata == null)
            {
                // Error, document must have metadata.
                this.errors.Add(new PdfAException(PdfAError.DocumentMetadataIsMissing, "Document: Document metadata is mandatory in a " + formatString + " document."));
            }
        }

        /// <summary>
        /// Checks the document catalog AcroForm dictionary.
        /// </summary>
        /// <param name="catalog">The document's catalog.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckAcroForm(PdfCosDictionary catalog, string formatString)
        {
            // AcroForm
            PdfCosDictionary dictForm = catalog[PdfNames.AcroForm] as PdfCosDictionary;
            if (dictForm != null)
            {
                // NeedAppearances is not allowed in PDF/A.
                bool needAppearances = dictForm.GetBool("/NeedAppearances", false);
                // A missing NeedAppearances counts as false; only an explicit true fails.
                if (needAppearances)
                {
                    this.errors.Add(new PdfAException(PdfAError.DocumentAcroFormNeedAppearancesKeyIsNotAllowed, "Document: The /NeedAppearances key in document's AcroForm cannot be set to true in a " + formatString + " document."));
                }
            }
        }

        private void ReadOutputIntents(PdfCosDictionary catalog)
        {
            //  Output Profile
            bool foundRGB = false;
            bool foundCMYK = false;
            PdfCosArray arrayIntents = catalog[PdfNames.OutputIntents] as PdfCosArray;
            if (arrayIntents != null)
            {
                for (int i = 0; i < arrayIntents.Length; i++)
                {
                    PdfCosDictionary dictIntent = arrayIntents[i] as PdfCosDictionary;
                    if (dictIntent != null)
                    {
                        // If this OutputIntent is not GTS_PDFA1, skip it.
                        string subtype = dictIntent.GetString("/S", "");
                        // Only GTS_PDFA1 output intents are considered; intents with other
                        // subtypes never affect the profile flags.
                        if (subtype == "/GTS_PDFA1")
                        {
                            PdfCosStream destOutputProfile = dictIntent[PdfNames.DestOutputProfile] as PdfCosStream;
                            if (destOutputProfile != null)
                            {
                                // The component count tells the profile kind: 3 marks RGB, 4 marks
                                // CMYK, and other counts mark neither. Several intents may set
                                // both flags.
                                int components = destOutputProfile.GetInt("/N", 0);
                                if (components == 3)
                                {
                                    foundRGB = true;
                                }
                                if (components == 4)
                                {
                                    foundCMYK = true;
                                }
                            }
                        }
                    }
                }
            }
            // Both flags are always assigned, so a document without OutputIntents, or without a
            // GTS_PDFA1 intent, leaves both false. This must run before CheckPages, because page,
            // annotation, colour space and shading checks all read these flags.
            this.hasRgbOutputProfile = foundRGB;
            this.hasCmykOutputProfile = foundCMYK;
        }

        private void CheckPages(PdfCosDictionary catalog, PdfAFormat format, string formatString)
        {
            PdfCosDictionary pagesDict = catalog[PdfNames.Pages] as PdfCosDictionary;
            if (pagesDict != null)
            {
                // The index counts every leaf Kids entry, including entries that are not
                // dictionaries. Intermediate Pages nodes are walked into and are not counted.
                int index = 0;
                this.CheckPageTreeNode(pagesDict, ref index, new List<PdfCosDictionary>(), format, formatString);
            }
        }

        private void CheckPageTreeNode(PdfCosDictionary node, ref int index, List<PdfCosDictionary> ancestors, PdfAFormat format, string formatString)
        {
            PdfCosArray arrayKids = node[PdfNames.Kids] as PdfCosArray;
            if (arrayKids == null)
            {
                return;
            }
            ancestors.Add(node);
            for (int i = 0; i < arrayKids.Length; i++)
            {
                // Kids entries that are not dictionaries are skipped but still counted.
                PdfCosDictionary dictKid = arrayKids[i] as PdfCosDictionary;
                if (dictKid != null && dictKid[PdfNames.Kids] as PdfCosArray != null)
                {
                    if (!ContainsReference(ancestors, dictKid))
                    {
                        this.CheckPageTreeNode(dictKid, ref index, ancestors, format, formatString);
                    }
                    continue;
                }
                if (dictKid != null)
                {
                    // Each page is checked with its zero-based position among the pages.
                    this.CheckPage(dictKid, index, format, formatString);
                }
                index++;
            }
            ancestors.RemoveAt(ancestors.Count - 1);
        }

        /// <summary>
        /// Checks a page object.
        /// </summary>
        /// <param name="page">The page object to be checked.</param>
        /// <param name="pageIndex">The index of the page.</param>
        /// <param name="format">The PDF/A format of the document containing the page.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckPage(PdfCosDictionary page, int pageIndex, PdfAFormat format, string formatString)
        {
            // Annotations
            this.CheckAnnotations(page, pageIndex, format, formatString);

            // Contents streams
            this.CheckPageContents(page, pageIndex, formatString);

            //  Resources, and their child objects.
            PdfCosDictionary pageResources = page[PdfNames.Resources] as PdfCosDictionary;
            // The location prefix "Page N" is passed down and extended by each nested resource
            // check.
            this.CheckResources(pageResources, "Page " + pageIndex, format, formatString);
        }

        /// <summary>
        /// Validates a page's <see cref="PdfNames.Contents"/> stream.
        /// </summary>
        /// <param name="page">The page object.</param>
        /// <param name="pageIndex">The index of the page.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckPageContents(PdfCosDictionary page, int pageIndex, string formatString)
        {
            //  Get the Contents array.
            PdfCosArray contentsArray = page[PdfNames.Contents] as PdfCosArray;
            // Contents may be a single stream or an array of streams. A single stream is wrapped
            // in a new array so that one loop handles both; when Contents is missing, the array
            // stays empty.
            if (contentsArray == null)
            {
                contentsArray = new PdfCosArray();
                // It's a stream.
                PdfCosStream contentsStream = page[PdfNames.Contents] as PdfCosStream;
                if (contentsStream != null)
                {
                    // Convert Contents data stream into an Array, enables us to reuse code.
                    contentsArray.Add(contentsStream);
                }
            }

            //  Initialize the content parser.
            bool usesRGB = false;
            bool usesCMYK = false;
            bool usesTints = false;
            ColorUsageContentParser handler = new ColorUsageContentParser();
            handler.Context = page;

            //  Parse the Contents stream(s) to determine if the page uses RGB or CMYK colors.
            for (int index = 0; index < contentsArray.Length; index++)
            {
                PdfCosStream contentsStream = contentsArray[index] as PdfCosStream;
                if (contentsStream != null)
                {
                    long oldPos = contentsStream.InternalStream.Position;

                    // The stream position is saved and restored around the parse so the later save
                    // still finds the stream where it was left.
                    handler.ParseContent(contentsStream.DecodedStream, false, false);
                    contentsStream.InternalStream.Position = oldPos;
                }
                // The flags are ORed across all content streams, so one stream using RGB or CMYK
                // marks the whole page. They are read after each parse, including for entries that
                // are not streams and so were not parsed.
                usesRGB = usesRGB || handler.UsesRgb;
                usesCMYK = usesCMYK || handler.UsesCmyk;
                usesTints = usesTints || handler.UsesSeparation;
            }

            // This is called once, after every content stream of the page has been fed to the same
            // handler.
            handler.HandleEndParsing();

            //  RGB or CMYK colors require an output profile.
            if (usesRGB || usesCMYK)
            {
                // Any one output profile satisfies this check. Whether the profile kind matches
                // the colours is checked per colour space and shading, not here.
                if (!this.hasRgbOutputProfile && !this.hasCmykOutputProfile)
                {
                    this.errors.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed, "Page " + pageIndex + ": RGB and/or CMYK colors cannot be used if the document does not include an output profile."));
                }
            }
        }

        /// <summary>
        /// Verifies the page annotations.
        /// </summary>
        /// <param name="page">A page object.</param>
        /// <param name="pageIndex">The index of the page.</param>
        /// <param name="format">The PDF/A document format.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckAnnotations(PdfCosDictionary page, int pageIndex, PdfAFormat format, string formatString)
        {
            // Check annotation dictionaries.
            PdfCosArray arrayAnnots = page.GetArray("/Annots", null);
            if (arrayAnnots != null)
            {
                for (int i = 0; i < arrayAnnots.Length; i++)
                {
                    PdfCosDictionary dictAnnot = arrayAnnots[i] as PdfCosDictionary;

                    // Check the annot's Subtype.
                    string subtype = dictAnnot.GetString("/Subtype", "");

                    // Every annotation gets the general checks. Widgets also get the widget
                    // checks, so one widget can report errors from both.
                    this.CheckAnnotation(dictAnnot, pageIndex, i, format, formatString);

                    // Widget annotations have additional rules.
                    if (subtype == "/Widget")
                    {
                        this.CheckWidgetAnnotation(dictAnnot, pageIndex, i, format, formatString);
                    }
                }
            }
        }

        /// <summary>
        /// Checks an individual annotation.
        /// </summary>
        /// <param name="annotationDictionary">The annotation object.</param>
        /// <param name="pageIndex">The index of the page.</param>
        /// <param name="annotationIndex">The index of the annotation.</param>
        /// <param name="format">The PDF/A format of the document that owns the annotation.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckAnnotation(PdfCosDictionary annotationDictionary, int pageIndex, int annotationIndex, PdfAFormat format, string formatString)
        {
            //  Check the annotation subtype key.
            string subtype = annotationDictionary.GetString("/Subtype", "");

            // Error, unallowed annotation type.
            bool allowed = (subtype == "/Text" || subtype == "/Link" ||
                subtype == "/FreeText" || subtype == "/Line" ||
                subtype == "/Square" || subtype == "/Circle" ||
                subtype == "/Highlight" || subtype == "/Underline" ||
                subtype == "/Squiggly" || subtype == "/StrikeOut" ||
                subtype == "/Stamp" || subtype == "/Ink" ||
                subtype == "/Popup" || subtype == "/Widget" ||
                subtype == "/PrinterMark" || subtype == "/TrapNet");
            if (!allowed)
            {
                this.errors.Add(new PdfAException(PdfAError.AnnotationTypeIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation type \"" + subtype + "\" is not allowed in a " + formatString + " document."));
            }

            // Error, unallowed annotation additional action AA.
            PdfCosDictionary annotAA = annotationDictionary[PdfNames.AA] as PdfCosDictionary;
            if (annotAA != null)
            {
                this.errors.Add(new PdfAException(PdfAError.AnnotationAdditionalActionsAreNotAllowed, ""));
            }

            //  Check the action in the A key.
            PdfCosDictionary dictAction = annotationDictionary[PdfNames.A] as PdfCosDictionary;
            if (dictAction != null)
            {
                string type = dictAction.GetString("/S", "");

                // Validate PDF/A compliance of the action.
                if (this.IsActionTypeNotAllowed(type))
                {
                    this.errors.Add(new PdfAException(PdfAError.AnnotationActionTypeIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation action type \"" + type + "\" is not allowed in a " + formatString + " document."));
                }
            }

            // Opacity is checked only for PDF/A-1b. A missing CA counts as 1.0 and passes.
            if(format == PdfAFormat.PdfA1b)
            {
                // Error, the PDF/A-1b specification states that annotation opacity cannot be less than 1.
                double alphaStroke = annotationDictionary.GetNumber("/CA", 1.0);
                if (alphaStroke < 1.0)
                {
                    this.errors.Add(new PdfAException(PdfAError.AnnotationOpacityIsNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation opacity cannot be less than 1 in a " + formatString + " document."));
                }
            }

            // Check the flags value.
            if (annotationDictionary[PdfNames.F] == null)
            {
                // Error, annotation must have component flags.
                this.errors.Add(new PdfAException(PdfAError.AnnotationFKeyIsMissing, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation F (Flags) key is mandatory in a " + formatString + " document."));
            }
            else
            {
                int bitField = annotationDictionary.GetInt("/F", 0);
                // Flag bits are tested by mask. For example, F = 4 (print only) passes, while F =
                // 6 fails as hidden, since 6 & 2 = 2.
                if ((bitField & 1) == 1)
                {
                    // Error, annotation is invisible.
                    this.errors.Add(new PdfAException(PdfAError.AnnotationIsNotVisible, "Page " + pageIndex + " Annotation " + annotationIndex + ": Invisible annotation is not allowed in a " + formatString + " document."));
                }
                if ((bitField & 2) == 2)
                {
                    // Error, annotation is hidden.
                    this.errors.Add(new PdfAException(PdfAError.AnnotationIsHidden, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation cannot be hidden in a " + formatString + " document."));
                }
                // The print bit (value 4) must be set, so F = 0 or a missing print bit fails.
                if ((bitField & 4) == 0)
                {
                    // Error, annotation is not printable.
                    this.errors.Add(new PdfAException(PdfAError.AnnotationIsNotPrintable, "Page " + pageIndex + " Annotation " + annotationIndex + ": Unprintable annotation is not allowed in a " + formatString + " document."));
                }
                if (subtype == "/Text")
                {
                    // Text annotations must also set NoZoom (8) and NoRotate (16); for example, F
                    // = 28 passes all the flag checks.
                    if ((bitField & 8) == 0)
                    {
                        // Error, text annotation must have NoZoom flag value set to true.
                        this.errors.Add(new PdfAException(PdfAError.TextAnnotationCanBeZoomed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Text annotation with NoZoom flag set to false is not allowed in a " + formatString + " document."));
                    }
                    if ((bitField & 16) == 0)
                    {
                        // Error, text annotation must have NoRotate flag value set to true.
                        this.errors.Add(new PdfAException(PdfAError.TextAnnotationCanBeRotated, "Page " + pageIndex + " Annotation " + annotationIndex + ": Text annotation with NoRotate flag set to false is not allowed in a " + formatString + " document."));
                    }
                }
            }
            // Error, validate any C key. The color must be RGB and the output profile must be RGB.
            if (annotationDictionary[PdfNames.C] != null)
            {
                // A value of false is an error.
                bool colors = true;

                PdfCosArray arrayColor = annotationDictionary[PdfNames.C] as PdfCosArray;
                if (arrayColor != null)
                {
                    // An array of any length other than 3 fails, as does a 3-element array when no
                    // RGB output profile was found. A C value that is present but not an array
                    // leaves colors true and passes.
                    if (arrayColor.Length != 3 || arrayColor.Length == 3 && !this.hasRgbOutputProfile) 
                    {
                        colors = false;
                    }
                }

                if (!colors)
                {
                    this.errors.Add(new PdfAException(PdfAError.AnnotationColorIsNotRgb, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation color must be RGB and document Output Profile must be RGB in a " + formatString + " document."));
                }
            }
            // Error, validate the IC key. The color must be RGB and the output profile must be RGB.
            if (annotationDictionary[PdfNames.IC] != null)
            {
                // A value of false is an error.
                bool colors = true;

                PdfCosArray arrayColor = annotationDictionary[PdfNames.IC] as PdfCosArray;
                if (arrayColor != null)
                {
                    // This uses the same rule as the C key above. An IC array must have exactly
                    // three entries and needs an RGB output profile; an IC value that is not an
                    // array passes.
                    if (arrayColor.Length != 3 || arrayColor.Length == 3 && !this.hasRgbOutputProfile) 
                    {
                        colors = false;
                    }
                }

                if (!colors)
                {
                    this.errors.Add(new PdfAException(PdfAError.AnnotationInteriorColorIsNotRgb, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation interior color must be RGB and document Output Profile must be RGB in a " + formatString + " document."));
                }
            }

            // Check AP dictionary.
            PdfCosDictionary annotAP = annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            if (annotAP != null)
            {
                if (annotAP[PdfNames.N] == null)
                {
                    // Error, must have normal AP always.
                    this.errors.Add(new PdfAException(PdfAError.AnnotationNormalAppearanceIsMissing, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation normal appearance is mandatory in a " + formatString + " document."));
                    // Without a normal appearance there is nothing further to check, so the method
                    // returns. Any AP errors after this point are not reported for this
                    // annotation.
                    return;
                }

                // N is known to exist here, so a count other than 1 means D or R entries are also
                // present.
                if (annotAP.Count != 1)
                {
                    // Error, down and rollovers are not allowed.
                    this.errors.Add(new PdfAException(PdfAError.AnnotationAppearancesAreNotAllowed, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation down and rollover appearances are not allowed in a " + formatString + " document."));
                }

                PdfCosDictionary normalDict = annotAP[PdfNames.N] as PdfCosDictionary;
                if (normalDict == null)
                {
                    // Error, normal AP must be a dictionary.
                    this.errors.Add(new PdfAException(PdfAError.AnnotationAppearanceIsInvalid, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation normal appearance is mandatory in a " + formatString + " document."));
                    return;
                }

                // A BBox marks N as a single form XObject. Otherwise N is taken as a dictionary of
                // appearance states, each of which must be a stream.
                if (normalDict[PdfNames.BBox] != null)
                {
                    //  The normal appearance is a form XObject.  Get resources.
                    PdfCosDictionary dictResources = normalDict[PdfNames.Resources] as PdfCosDictionary;
                    this.CheckResources(dictResources, "Page " + pageIndex + " Annotation " + annotationIndex, format, formatString);
                }
                else
                {
                    // Each appearance state must be a form XObject.
                    string[] keys = normalDict.Keys;
                    // Each appearance state is checked on its own, so one error is added per state
                    // that is not a stream.
                    for (int k = 0; k < keys.Length; k++)
                    {
                        PdfCosStream streamAPState = normalDict[keys[k]] as PdfCosStream;
                        if (streamAPState == null)
                        {
                            this.errors.Add(new PdfAException(PdfAError.AnnotationAppearanceIsInvalid, "Page " + pageIndex + " Annotation " + annotationIndex + ": Annotation normal appearance must be a form XObject in a " + formatString + " document."));
                        }
                        else
                        {
                            PdfCosDictionary dictResources = streamAPState[PdfNames.Resources] as PdfCosDictionary;
                            this.CheckResources(dictResources, "Page " + pageIndex + " Annotation " + annotationIndex, format, formatString);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates a widget annotation.
        /// </summary>
        /// <param name="annotationDictionary">A widget annotation.</param>
        /// <param name="pageIndex">The index of the page.</param>
        /// <param name="annotationIndex">The index of the annotation.</param>
        /// <param name="format">The PDF/A format.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckWidgetAnnotation(PdfCosDictionary annotationDictionary, int pageIndex, int annotationIndex, PdfAFormat format, string formatString)
        {
            PdfCosDictionary actionDict = annotationDictionary[PdfNames.A] as PdfCosDictionary;
            if (actionDict != null)
            {
                this.errors.Add(new PdfAException(PdfAError.FieldWidgetActionIsNotAllowed, "Page " + pageIndex + " Widget annotation " + annotationIndex + ": Widget action is not allowed in a " + formatString + " document."));
            }
            
            PdfCosDictionary annotAP = annotationDictionary[PdfNames.AP] as PdfCosDictionary;
            // An AP dictionary that exists but is empty counts the same as a missing one.
            if (annotAP == null || annotAP.Count == 0)
            {
                // Error, a widget annotation must contain at least a normal AP.
                this.errors.Add(new PdfAException(PdfAError.FieldWidgetAppearanceIsMissing, "Page " + pageIndex + " Widget annotation " + annotationIndex + ": Widget normal appearance is mandatory in a " + formatString + " document."));
            }
            
            // Check parent fields for additional actions.
            PdfCosDictionary dictParent = annotationDictionary[PdfNames.Parent] as PdfCosDictionary;
            // The walk goes up the whole Parent chain, adding one error for every ancestor field
            // that has an AA dictionary.
            while (dictParent != null)
            {
                PdfCosDictionary dictAA = dictParent[PdfNames.AA] as PdfCosDictionary;
                if (dictAA != null)
                {
                    this.errors.Add(new PdfAException(PdfAError.FieldWidgetAdditionalActionsAreNotAllowed, "Page " + pageIndex + " Widget annotation " + annotationIndex + ": Widget additional actions are not allowed in a " + formatString + " document."));
                }

                dictParent = dictParent[PdfNames.Parent] as PdfCosDictionary;
            }
        }

        /// <summary>
        /// Validates a resource dictionary for a page or annotation.
        /// </summary>
        /// <param name="resourceDictionary">A resource dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="format">The PDF/A format of the document owning the resource.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckResources(PdfCosDictionary resourceDictionary, string resourceIndex, PdfAFormat format, string formatString)
        {
            // Pages and appearances without resources are allowed, so null is not an error.
            if (resourceDictionary == null)
            {
                return;
            }
            if (ContainsReference(this.resourcesInProgress, resourceDictionary))
            {
                return;
            }
            this.resourcesInProgress.Add(resourceDictionary);

            PdfCosDictionary dictXObject = resourceDictionary[PdfNames.XObject] as PdfCosDictionary;
            if (dictXObject != null)
            {
                this.CheckXObjects(dictXObject, resourceIndex, format, formatString);
            }

            PdfCosDictionary dictFont = resourceDictionary[PdfNames.Font] as PdfCosDictionary;
            if (dictFont != null)
            {
                this.CheckFonts(dictFont, resourceIndex, formatString);
            }

            PdfCosDictionary dictExtGState = resourceDictionary[PdfNames.ExtGState] as PdfCosDictionary;
            if (dictExtGState != null)
            {
                this.CheckExtGStates(dictExtGState, resourceIndex, format, formatString);
            }

            PdfCosDictionary dictColorSpace = resourceDictionary[PdfNames.ColorSpace] as PdfCosDictionary;
            if (dictColorSpace != null)
            {
                this.CheckColorSpaces(dictColorSpace, resourceIndex, formatString);
            }

            PdfCosDictionary dictPattern = resourceDictionary[PdfNames.Pattern] as PdfCosDictionary;
            if (dictPattern != null)
            {
                this.CheckPatterns(dictPattern, resourceIndex, format, formatString);
            }

            PdfCosDictionary dictShading = resourceDictionary[PdfNames.Shading] as PdfCosDictionary;
            if (dictShading != null)
            {
                this.CheckShadings(dictShading, resourceIndex);
            }

            this.resourcesInProgress.RemoveAt(this.resourcesInProgress.Count - 1);
        }
        
        /// <summary>
        /// Validates a (resource) dictionary of <see cref="PdfNames.XObject"/> dictionaries.
        /// </summary>
        /// <param name="dictXObject">An XObject dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="format">The PDF/A format of the parent document.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckXObjects(PdfCosDictionary dictXObject, string resourceIndex, PdfAFormat format, string formatString)
        {
            string[] keys = dictXObject.Keys;
            foreach (string objectName in keys)
            {
                PdfCosStream streamXObject = dictXObject[objectName] as PdfCosStream;

                // The PDF/A-1b soft mask and group checks run before the subtype dispatch and
                // apply to every XObject subtype.
                if (format == PdfAFormat.PdfA1b)
                {
                    this.CheckPdfA1XObject(streamXObject, resourceIndex + " " + objectName, formatString);
                }

                // Dispatch on the XObject subtype.
                string subtype = streamXObject.GetString("/Subtype", "");
                if (subtype == "/Image")
                {
                    this.CheckImageXObject(streamXObject, resourceIndex + " " + objectName, formatString);
                }
                else if (subtype == "/Form")
                {
                    this.CheckFormXObject(streamXObject, resourceIndex + " " + objectName, formatString);
                }
                else if (subtype == "/PS")
                {
                    // Error, PS forms not allowed anywhere.
                    this.errors.Add(new PdfAException(PdfAError.PostScriptFormXObjectIsNotAllowed, resourceIndex + " " + objectName + " XObject resource: PostScript form XObject is not allowed in a " + formatString + " document."));
                }

                // Check resources.
                PdfCosDictionary dictResources = streamXObject[PdfNames.Resources] as PdfCosDictionary;
                if (dictResources != null)
                {
                    // Nested resources keep the parent's location prefix, not one extended with
                    // the XObject name.
                    this.CheckResources(dictResources, resourceIndex, format, formatString);
                }
            }
        }

        /// <summary>
        /// Validates the soft mask and transparency group of an <see cref="PdfNames.XObject"/> stream.
        /// </summary>
        /// <param name="streamXObject">An XObject stream.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckPdfA1XObject(PdfCosStream streamXObject, string resourceIndex, string formatString)
        {
            // Error, XObject cannot have SMask.
            string smask = streamXObject.GetString("/SMask", "/None");
            // A missing SMask counts as /None and passes.
            if (smask != "/None")
            {
                this.errors.Add(new PdfAException(PdfAError.XObjectSoftMaskIsNotAllowed, resourceIndex + " XObject Resource: XObject softmask is not allowed in a " + formatString + " document."));
            }

            // Error, XObject cannot have transparency group in PDF/A-1b.
            PdfCosDictionary xObjGroup = streamXObject[PdfNames.Group] as PdfCosDictionary;
            if (xObjGroup != null)
            {
                // A Group whose S is not Transparency is allowed.
                string subtype = xObjGroup.GetString("/S", "");
                if (subtype == "/Transparency")
                {
                    this.errors.Add(new PdfAException(PdfAError.XObjectTransparencyGroupIsNotAllowed, resourceIndex + " XObject Resource: XObject transparency group is not allowed in a " + formatString + " document."));
                }
            }
        }

        /// <summary>
        /// Validates an image XObject stream.
        /// </summary>
        /// <param name="streamXObject">An image XObject stream.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckImageXObject(PdfCosStream streamXObject, string resourceIndex, string formatString)
        {
            // Error, Alternates key not allowed in image resources.
            if (streamXObject[PdfNames.Alternates] != null)
            {
                this.errors.Add(new PdfAException(PdfAError.ImageAlternatesKeyIsNotAllowed, resourceIndex + " XObject Resource: /Alternates key in image XObject is not allowed in a " + formatString + " document."));
            }

            // Error, OPI not allowed in any resource.
            if (streamXObject[PdfNames.OPI] != null)
            {
                this.errors.Add(new PdfAException(PdfAError.ImageOPIKeyIsNotAllowed, resourceIndex + " XObject Resource: /OPI key in image XObject is not allowed in a " + formatString + " document."));
            }

            // Error, cannot interpolate in image resources (for all PDF/A formats).
            bool interpolate = streamXObject.GetBool("/Interpolate", false);
            // A missing Interpolate counts as false.
            if (interpolate)
            {
                this.errors.Add(new PdfAException(PdfAError.ImageInterpolateKeyIsNotAllowed, resourceIndex + " XObject Resource: /Interpolate key in image XObject is not allowed in a " + formatString + " document."));
            }

            // Valid render intents for images.
            string intent = streamXObject.GetString("/Intent", "/RelativeColorimetric");
            // A missing Intent counts as RelativeColorimetric; only the four standard rendering
            // intents pass.
            if (intent != "/RelativeColorimetric" && intent != "/AbsoluteColorimetric" && intent != "/Perceptual" && intent != "/Saturation")
            {
                this.errors.Add(new PdfAException(PdfAError.ImageRenderingIntentIsNotAllowed, resourceIndex + " XObject Resource: /Intent key in image XObject has a value that is not allowed in a " + formatString + " document."));
            }
        }

        /// <summary>
        /// Validates a form XObject stream.
        /// </summary>
        /// <param name="streamXObject">A form XObject stream.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckFormXObject(PdfCosStream streamXObject, string resourceIndex, string formatString)
        {
            // Error, OPI not allowed in resources for XObject forms.
            if (streamXObject[PdfNames.OPI] != null)
            {
                this.errors.Add(new PdfAException(PdfAError.XObjectOPIKeyIsNotAllowed, resourceIndex + " XObject Resource: /OPI key in form XObject is not allowed in a " + formatString + " document."));
            }

            // Error, subtype 2 not allowed.
            if (streamXObject[PdfNames.Subtype2] != null)
            {
                this.errors.Add(new PdfAException(PdfAError.XObjectSubtype2KeyIsNotAllowed, resourceIndex + " XObject Resource: /Subtype2 key in form XObject is not allowed in a " + formatString + " document."));
            }

            // Error, no postscript is allowed anywhere in this format.
            if (streamXObject[PdfNames.PS] != null)
            {
                this.errors.Add(new PdfAException(PdfAError.XObjectPSKeyIsNotAllowed, resourceIndex + " XObject Resource: /PS key in form XObject is not allowed in a " + formatString + " document."));
            }

            // Error, no refs are allowed in this format.
            if (streamXObject[PdfNames.Ref] != null)
            {
                this.errors.Add(new PdfAException(PdfAError.XObjectRefKeyIsNotAllowed, resourceIndex + " XObject Resource: /Ref key in form XObject is not allowed in a " + formatString + " document."));
            }
        }

        /// <summary>
        /// Validates a resource dictionary of <see cref="PdfNames.Font"/> dictionaries.
        /// </summary>
        /// <param name="dictFont">A font resource dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckFonts(PdfCosDictionary dictFont, string resourceIndex, string formatString)
        {
            //  Iterate all fonts in the resource dictionary.
            string[] keys = dictFont.Keys;
            foreach (string fontName in keys)
            {
                PdfCosDictionary dictSingleFont = dictFont[fontName] as PdfCosDictionary;
                this.CheckFont(dictSingleFont, resourceIndex + " " + fontName, formatString);
            }
        }

        /// <summary>
        /// Validates a single font dictionary.
        /// </summary>
        /// <param name="singleFontDictionary">A font dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckFont(PdfCosDictionary singleFontDictionary, string resourceIndex, string formatString)
        {
            //  Get the font descriptor, from the descendant font for composite fonts.
            PdfCosDictionary dictFontDescriptor = singleFontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            // Composite fonts have no descriptor of their own. For these, the first descendant
            // font is used, and the subtype below is read from that descendant.
            if (dictFontDescriptor == null)
            {
                PdfCosArray arrayDesc = singleFontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
                if (arrayDesc != null)
                {
                    singleFontDictionary = arrayDesc[0] as PdfCosDictionary;
                    if (singleFontDictionary != null)
                    {
                        dictFontDescriptor = singleFontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                    }
                }
            }

            // A font that ends up with no descriptor is reported as a standard 14 font, and the
            // embedding checks are skipped.
            if (dictFontDescriptor == null)
            {
                //  Font must have a font descriptor.
                this.errors.Add(new PdfAException(PdfAError.StandardPdfFontIsNotAllowed, resourceIndex + " Font Resource: Standard base 14 PDF fonts are not allowed in a " + formatString + " document."));
                return;
            }  

            //  Get and verify FontFile dict (there are 3 types).
            bool file1 = dictFontDescriptor[PdfNames.FontFile] as PdfCosStream != null;
            bool file2 = dictFontDescriptor[PdfNames.FontFile2] as PdfCosStream != null;
            bool file3 = dictFontDescriptor[PdfNames.FontFile3] as PdfCosStream != null;

            string type = singleFontDictionary.GetString("/Subtype", "");
            if (type == "/Type1")
            {
                // A Type1 font counts as embedded with either FontFile or FontFile3.
                if (!file3 && !file1)
                {
                    //  MUST be embedded.
                    this.errors.Add(new PdfAException(PdfAError.Type1FontIsNotEmbedded, resourceIndex + " Font Resource: Type1 font must be embedded in a " + formatString + " document."));
                }
            }

            // TrueType and CIDFontType2 fonts count as embedded only with FontFile2.
            if (type == "/TrueType" || type == "/CIDFontType2")
            {
                if (!file2)
                {
                    //  MUST be embedded.
                    this.errors.Add(new PdfAException(PdfAError.TrueTypeFontIsNotEmbedded, resourceIndex + " Font Resource: TrueType font must be embedded in a " + formatString + " document."));
                }
            }

            if (type == "/CIDFontType0")
            {
                if (!file3)
                {
                    //  MUST be embedded.
                    this.errors.Add(new PdfAException(PdfAError.Type0FontIsNotEmbedded, resourceIndex + " Font Resource: Type0 font must be embedded in a " + formatString + " document."));
                }
            }
        }      
     
        /// <summary>
        /// Validates a resource dictionary of <see cref="PdfNames.ExtGState"/> dictionaries.
        /// </summary>
        /// <param name="dictExtGState">An extended graphics state resource dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="format">The PDF/A format of the parent document.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckExtGStates(PdfCosDictionary dictExtGState, string resourceIndex, PdfAFormat format, string formatString)
        {
            //  Iterate all extended graphics state dictionaries in the resource dictionary.
            string[] keys = dictExtGState.Keys;
            foreach (string extGStateName in keys)
            {
                PdfCosDictionary singleExtGStateDictionary = dictExtGState[extGStateName] as PdfCosDictionary;
                this.CheckExtGState(singleExtGStateDictionary, resourceIndex + " " + extGStateName, format, formatString);
            }
        }

        /// <summary>
        /// Validates an <see cref="PdfNames.ExtGState"/> dictionary.
        /// </summary>
        /// <param name="singleExtGStateDictionary">An extended graphics state dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="format">The PDF/A format of the parent document.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckExtGState(PdfCosDictionary singleExtGStateDictionary, string resourceIndex, PdfAFormat format, string formatString)
        {
            // Error, TR key not allowed in PDF/A formats.
            if (singleExtGStateDictionary[PdfNames.TR] != null)
            {
                this.errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateTRKeyIsNotAllowed, resourceIndex + " Extended Graphic State Resource: /TR key is not allowed in an extended graphic state in a " + formatString + " document."));
            }

            string tr2 = singleExtGStateDictionary.GetString("/TR2", "/Default");
            // A missing TR2 counts as /Default and passes.
            if (tr2 != "/Default")
            {
                this.errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateTR2KeyIsNotAllowed, resourceIndex + " Extended Graphic State Resource: /TR2 key with a value other than \"Default\" is not allowed in an extended graphic state in a " + formatString + " document."));
            }

            // Error, rendering intent not allowed.
            string intent = singleExtGStateDictionary.GetString("/RI", "/RelativeColorimetric");
            // A missing RI counts as RelativeColorimetric.
            if (intent != "/RelativeColorimetric" && intent != "/AbsoluteColorimetric" && intent != "/Perceptual" && intent != "/Saturation")
            {
                this.errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateRenderingIntentIsNotAllowed, resourceIndex + " Extended Graphic State Resource: Rendering intent \"" + intent + "\" is not allowed in an extended graphic state in a " + formatString + " document."));
            }

            if(format == PdfAFormat.PdfA1b)
            {
                //  Soft masks other than /None are not allowed in PDF/A-1b.
                string smask = singleExtGStateDictionary.GetString("/SMask", "/None");

                if (smask != "/None")
                {
                    this.errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateSoftMaskIsNotAllowed, resourceIndex + " Extended Graphic State Resource: Softmask is not allowed in an extended graphic state in a " + formatString + " document."));
                }

                // A missing BM counts as /Normal.
                string blendmode = singleExtGStateDictionary.GetString("/BM", "/Normal");

                // Only the Normal and Compatible blend modes are allowed.
                if (blendmode != "/Normal" && blendmode != "/Compatible")
                {
                    this.errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateBlendModeIsNotAllowed, resourceIndex + " Extended Graphic State Resource: Blend mode \"" + blendmode + "\" is not allowed in an extended graphic state in a " + formatString + " document."));
                }

                // Error, both alphastroke and alphafill must both be 1.
                double alphaStroke = singleExtGStateDictionary.GetNumber("/CA", 1.0);
                // The value must be exactly 1.0; both lower and higher values add an error. A
                // missing CA counts as 1.0.
                if (alphaStroke < 1.0 || alphaStroke > 1.0)
                {
                    this.errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, resourceIndex + " Extended Graphic State Resource: Stroke alpha with a value less than 1 is not allowed in an extended graphic state in a " + formatString + " document."));
                }

                double alphaFill = singleExtGStateDictionary.GetNumber("/ca", 1.0);
                // The same exact-1.0 rule applies to fill alpha (ca).
                if (alphaFill < 1.0 || alphaFill > 1.0)
                {
                    this.errors.Add(new PdfAException(PdfAError.ExtendedGraphicStateAlphaChannelIsNotAllowed, resourceIndex + " Extended Graphic State Resource: Fill alpha with a value less than 1 is not allowed in an extended graphic state in a " + formatString + " document."));
                }
            }
        }

        /// <summary>
        /// Validates a resource dictionary of <see cref="PdfNames.ColorSpace"/> dictionaries.
        /// </summary>
        /// <param name="categoryColorSpace">A colorspace resource dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckColorSpaces(PdfCosDictionary categoryColorSpace, string resourceIndex, string formatString)
        {
            //  Iterate all colorspaces in the resource dictionary, looking for 
            //  Separation/DeviceN spaces with a DeviceRGB or DeviceCMYK alternate space.

            bool foundRGB = false;
            bool foundCMYK = false;
            
            string[] keys = categoryColorSpace.Keys;
            foreach (string colorSpaceName in keys)
            {
                // Only array colour spaces are inspected. Named spaces such as /DeviceRGB used
                // directly are skipped here.
                PdfCosArray arraySpace = categoryColorSpace.GetArray(colorSpaceName, null);
                if (arraySpace == null)
                {
                    continue;
                }

                //  Check the colorspace family.
                PdfCosName family = arraySpace[0] as PdfCosName;
                if (family != null)
                {
                    if (family.Value == "/Separation")
                    {
                        // For both Separation and DeviceN, index 2 holds the alternate space. Only
                        // a plain name there is considered.
                        PdfCosName alternateSpace = arraySpace[2] as PdfCosName;
                        if (alternateSpace != null)
                        {
                            if (alternateSpace.Value == "/DeviceRGB")
                            {
                                foundRGB = true;
                            }
                            if (alternateSpace.Value == "/DeviceCMYK")
                            {
                                foundCMYK = true;
                            }
                        }
                    }
                    if (family.Value == "/DeviceN")
                    {
                        PdfCosName alternateSpace = arraySpace[2] as PdfCosName;
                        if (alternateSpace != null)
                        {
                            if (alternateSpace.Value == "/DeviceRGB")
                            {
                                foundRGB = true;
                            }
                            if (alternateSpace.Value == "/DeviceCMYK")
                            {
                                foundCMYK = true;
                            }
                        }
                    }
                }
            }

            // The RGB and CMYK findings are combined across the whole ColorSpace resource
            // dictionary, not per entry, so two separate spaces can together produce the mix
            // error.
            if (foundRGB)
            {
                if (foundCMYK)
                {
                    // Error, spaces cannot be both in the same group.
                    this.errors.Add(new PdfAException(PdfAError.RgbCmykMixIsNotAllowed, resourceIndex + " ColorSpace Resource: RGB and CMYK colors cannot be used in the same time in a " + formatString + " document."));
                }
            }

            // This check is independent of the mix check above. One dictionary can produce the mix
            // error and both profile errors.
            if (foundRGB)
            {
                //  RGB colors require an RGB output profile.
                if (!this.hasRgbOutputProfile)
                {
                    this.errors.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent, resourceIndex + " ColorSpace Resource: ColorSpace uses RGB colors but the document Output Profile is not set to RGB."));
                }
            }
            if (foundCMYK)
            {
                //  CMYK colors require a CMYK output profile.
                if (!this.hasCmykOutputProfile)
                {
                    this.errors.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent, resourceIndex + " ColorSpace Resource: ColorSpace uses CMYK colors but the document Output Profile is not set to CMYK."));
                }
            }
        }
        
        /// <summary>
        /// Validates a resource dictionary of <see cref="PdfNames.Pattern"/> dictionaries.
        /// </summary>
        /// <param name="dictPattern">A pattern resource dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        /// <param name="format">The PDF/A format of the parent document.</param>
        /// <param name="formatString">The PDF/A format string.</param>
        private void CheckPatterns(PdfCosDictionary dictPattern, string resourceIndex, PdfAFormat format, string formatString)
        {
            //  Iterate all patterns in the resource dictionary.
            string[] keys = dictPattern.Keys;
            foreach (string patternName in keys)
            {
                // The pattern is looked up with the COS name from GetMatchingName, while the
                // location text uses the raw key.
                PdfCosName cosPatternName = PdfNames.GetMatchingName(patternName);

                PdfCosDictionary singlePatternDictionary = dictPattern[cosPatternName] as PdfCosDictionary;
                // A missing PatternType is treated as 1 (tiling). Types other than 1 and 2 are not
                // checked.
                int patternType = singlePatternDictionary.GetInt("/PatternType", 1);
                switch (patternType)
                {
                    case 1:
                        // Tiling patterns carry their own resources, which are checked recursively
                        // with the full format rules.
                        PdfCosDictionary dictPatternResources = singlePatternDictionary[PdfNames.Resources] as PdfCosDictionary;
                        if (dictPatternResources != null)
                        {
                            this.CheckResources(dictPatternResources, resourceIndex + " " + patternName + " Pattern Resource", format, formatString);
                        }
                        break;
                    case 2:
                        // Shading patterns are checked with a single ExtGState and a single
                        // shading, not with the dictionary-of-dictionaries walkers.
                        PdfCosDictionary dictExtGState = singlePatternDictionary[PdfNames.ExtGState] as PdfCosDictionary;
                        if (dictExtGState != null)
                        {
                            this.CheckExtGState(dictExtGState, resourceIndex + " " + patternName, format, formatString);
                        }
                        PdfCosDictionary singleShadingDictionary = singlePatternDictionary[PdfNames.Shading] as PdfCosDictionary;
                        if (singleShadingDictionary != null)
                        {
                            this.CheckShading(singleShadingDictionary, resourceIndex + " " + patternName);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Validates a resource dictionary of shading dictionaries.
        /// </summary>
        /// <param name="dictShading">A shading resource dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        private void CheckShadings(PdfCosDictionary dictShading, string resourceIndex)
        {
            //  Iterate all shading dictionaries in the resource dictionary.
            string[] keys = dictShading.Keys;
            foreach (string shadingName in keys)
            {
                PdfCosDictionary singleShadingDictionary = dictShading[shadingName] as PdfCosDictionary;
                this.CheckShading(singleShadingDictionary, resourceIndex + " " + shadingName);
            }
        }

        /// <summary>
        /// Validates the colorspace of a shading dictionary against the output profile.
        /// </summary>
        /// <param name="singleShadingDictionary">A shading dictionary.</param>
        /// <param name="resourceIndex">The location of the resource, used in error messages.</param>
        private void CheckShading(PdfCosDictionary singleShadingDictionary, string resourceIndex)
        {
            //  Grab colorspace and validate...
            string space = singleShadingDictionary.GetString("/ColorSpace", "");

            // DeviceGray matches both this test and the CMYK test below. A gray shading therefore
            // needs both an RGB and a CMYK output profile, and can add two errors for one shading.
            if (space == "/DeviceGray" || space == "/DeviceRGB")
            {
                //  These colors require an RGB output profile.
                if (!this.hasRgbOutputProfile)
                {
                    this.errors.Add(new PdfAException(PdfAError.RgbOutputProfileDoesNotMatchDocumentContent, resourceIndex + " Shading Resource: Shading content uses RGB colors but the document Output Profile is not set to RGB."));
                }
            }
            if (space == "/DeviceGray" || space == "/DeviceCMYK")
            {
                //  These colors require a CMYK output profile.
                if (!this.hasCmykOutputProfile)
                {
                    this.errors.Add(new PdfAException(PdfAError.CmykOutputProfileDoesNotMatchDocumentContent, resourceIndex + " Shading Resource: Shading content uses CMYK colors but the document Output Profile is not set to CMYK."));
                }
            }
        }

        /// <summary>
        /// Determines whether an action type is forbidden.
        /// </summary>
        /// <param name="type">The action type.</param>
        /// <returns>True if the action type is not allowed, and false if it is.</returns>
        private bool IsActionTypeNotAllowed(string type)
        {
            // These six action types fail. Any other type, including an empty or missing one,
            // passes.
            if (type == "/Launch" || type == "/Sound" || type == "/Movie" ||
                type == "/ResetForm" || type == "/ImportData" || type == "/JavaScript")
            {
                return true;
            }
            return false;
        }

        private static bool ContainsReference(List<PdfCosDictionary> list, PdfCosDictionary item)
        {
            foreach (PdfCosDictionary entry in list)
            {
                if (object.ReferenceEquals(entry, item))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region ' Private fields '
        
        /// <summary>
        /// A list of errors.
        /// </summary>
        private List<PdfAException> errors;

        /// <summary>
        /// A boolean flag indicating whether the document has an RGB output profile.
        /// </summary>
        private bool hasRgbOutputProfile;

        /// <summary>
        /// A boolean flag indicating whether the document has a CMYK output profile.
        /// </summary>
        private bool hasCmykOutputProfile;

        /// <summary>
        /// The resource dictionaries currently being checked.
        /// </summary>
        private List<PdfCosDictionary> resourcesInProgress;

        #endregion
    }
}
