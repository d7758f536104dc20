/*
 * Holds the object model of a fixed-layout PDF document on top of a PdfFile. The constructors
 * either create an empty file or parse a stream, and InitDocument then builds wrapper collections
 * from the catalog: pages, outline, form, named destinations, JavaScript, attachments, page
 * labels, optional content, actions and document information, each gated by an optional
 * PdfDocumentFeatures filter. Most property setters write straight into the catalog dictionary, so
 * a wrapper and its catalog entry change together. InsertFile and AppendFile parse a second file
 * and merge its pages, outline, JavaScript, attachments and optional-content order into this one,
 * shifting page-number destinations by the insertion index. Save, and the BeginSave/EndSave pair,
 * rebuild catalog name trees and optional-content data from the collections before PdfFile writes,
 * with the choice of writer depending on whether a feature filter was given at load.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;
using System;
using System.IO;
using Mivoza.Pdf.Actions;

using Mivoza.Pdf.Pcl;
namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents data model for the Portable Document Format (PDF) fixed layout document.
    /// </summary>
    public class PdfFixedDocument : PdfDocument
    {
        /// <summary>
        /// Write context returned by PdfFile.BeginSave. Only BeginSave assigns it, and EndSave and
        /// WriteContext read it back, so EndSave depends on BeginSave having run on the same
        /// instance first.
        /// </summary>
        private PdfWriteContext fileStreamDictionary;

        /// <summary>
        /// Feature filter passed at load time. It is null for the parameterless constructor and for
        /// the stream overloads that pass none. Whether it is null decides two things: the feature
        /// defaults InitDocument uses, and whether Save calls Save or SaveIncremental on the file.
        /// </summary>
        private PdfDocumentFeatures documentFeatures;

        /// <summary>
        /// Value passed to SaveIncremental and BeginSave. InitDocument sets it to 1 when no feature
        /// filter was given, and to the parser's xref entry count otherwise.
        /// </summary>
        private long initLogTime;

        /// <summary>
        /// Objects taken from the parser's xref entries, indexed by object number. A slot is null
        /// where the corresponding xref entry was null.
        /// </summary>
        private PdfCosObject[] objects;

        /// <summary>
        /// Wrapper over the ADBE entry of the catalog's Extensions dictionary when one exists at
        /// load, otherwise null until the VersionExtension setter assigns one.
        /// </summary>
        private PdfVersionExtension versionExtension;

        /// <summary>
        /// Null when the feature filter turns pages off. Several loaders check for null before
        /// iterating, and others that walk Pages expect it to be set.
        /// </summary>
        private PdfPageCollection pages;

        /// <summary>
        /// Created only when outline loading is enabled. InsertFile and AppendFile read
        /// Outline.Count and insert into it, so they need this collection to exist.
        /// </summary>
        private PdfOutlineItemCollection outline;

        /// <summary>
        /// Built only when both pages and document form fields are enabled, because the field tree
        /// is built against the already created pages.
        /// </summary>
        private PdfForm form;

        /// <summary>
        /// Loaded only when named destinations are enabled. Its page-direct entries are bound to
        /// PdfPage objects during load.
        /// </summary>
        private PdfNamedDestinationCollection namedDestinations;

        /// <summary>
        /// Loaded from the catalog only when JavaScript fragments are enabled. InsertFile looks
        /// names up in it to avoid clashes.
        /// </summary>
        private PdfJavaScriptBlockCollection javaScriptBlocks;

        /// <summary>
        /// Loaded only when file attachments are enabled. Loading it also resets the catalog's AF
        /// entry.
        /// </summary>
        private PdfDocumentFileAttachmentCollection fileAttachments;

        /// <summary>
        /// Null unless the catalog held an OutputIntents array at load or the setter assigned a
        /// collection.
        /// </summary>
        private PdfOutputIntentCollection outputIntents;

        /// <summary>
        /// InitDocument creates this collection whatever the feature filter says, so
        /// RemoveEmptyPageLabels can read its Count.
        /// </summary>
        private PdfPageLabelingRangeCollection pageLabelingRanges;

        /// <summary>
        /// Null when the catalog has no OCProperties dictionary. InsertFile merges the incoming
        /// display order only when this is set.
        /// </summary>
        private PdfOptionalContentProperties optionalContentProperties;

        /// <summary>
        /// Wraps the catalog Metadata stream when one exists at load.
        /// </summary>
        private PdfXmpMetadata xmpMetadata;

        /// <summary>
        /// Created from the catalog OpenAction entry only when that entry is a dictionary.
        /// </summary>
        private PdfAction openAction;

        /// <summary>
        /// This field and the next four mirror the WC, WS, DS, WP and DP keys of the catalog's AA
        /// dictionary. LoadActions fills them, and each setter routes through SetAdditionalAction
        /// so the AA dictionary stays in step with the field.
        /// </summary>
        private PdfJavaScriptAction beforeCloseAction;

        private PdfJavaScriptAction beforeSaveAction;

        private PdfJavaScriptAction afterSaveAction;

        private PdfJavaScriptAction beforePrintAction;

        private PdfJavaScriptAction afterPrintAction;

        /// <summary>
        /// Wraps the trailer Info dictionary reached through File.Info when one exists. Setting it
        /// to null also clears the catalog Metadata entry.
        /// </summary>
        private PdfDocumentInformation documentInformation;

        /// <summary>
        /// Wraps the catalog ViewerPreferences dictionary. The setter replaces or removes that
        /// entry.
        /// </summary>
        private PdfViewerPreferences viewerPreferences;

        #region IO methods

        /// <summary>
        /// Creates empty new instance of <see cref="PdfFixedDocument" />.
        /// </summary>
        public PdfFixedDocument()
        {
            // documentFeatures stays null here, so InitDocument treats every feature as enabled
            // and sets initLogTime to 1.
            this.pdfFile = new PdfFile();
            this.InitDocument(this.pdfFile);
        }

        /// <summary>
        /// Creates instance of <see cref="PdfFixedDocument" /> using specified <paramref name="stream" /> and loads document from it.
        /// </summary>
        /// <param name="stream">Stream containing PDF file.</param>
        public PdfFixedDocument(Stream stream) : this(stream, null, null)
        {
        }

        /// <summary>
        /// Creates instance of <see cref="PdfFixedDocument" /> using specified <paramref name="stream" /> and loads document from it.
        /// </summary>
        /// <param name="stream">Stream containing PDF file.</param>
        /// <param name="documentFeatures">Determines document features that should be loaded.</param>
        public PdfFixedDocument(Stream stream, PdfDocumentFeatures documentFeatures) : this(stream, null, documentFeatures)
        {
        }

        /// <summary>
        /// Creates instance of <see cref="PdfFixedDocument" /> using specified <paramref name="stream" /> and loads document from it.
        /// </summary>
        /// <param name="stream">Stream containing PDF file.</param>
        /// <param name="password">Password that will be used for decrypting encrypted document.</param>
        public PdfFixedDocument(Stream stream, string password) : this(stream, password, null)
        {
        }

        /// <summary>
        /// Creates instance of <see cref="PdfFixedDocument" /> using specified <paramref name="stream" /> and loads document from it.
        /// </summary>
        /// <param name="stream">Stream containing PDF file.</param>
        /// <param name="password">Password that will be used for decrypting encrypted document.</param>
        /// <param name="documentFeatures">Determines document features that should be loaded.</param>
        public PdfFixedDocument(Stream stream, string password, PdfDocumentFeatures documentFeatures)
        {
            // The password and filter go to the parser. The filter is also kept in the field,
            // because InitDocument, which runs next, and Save both check it.
            this.pdfFile = new PdfFile(stream, password, documentFeatures);
            this.documentFeatures = documentFeatures;
            // This runs only after documentFeatures has been assigned, since InitDocument reads
            // the field to pick which parts to load.
            this.InitDocument(this.pdfFile);
        }

        /// <summary>
        /// Appends file to this instance.
        /// </summary>
        /// <param name="stream">File to append.</param>
        public void AppendFile(Stream stream)
        {
            // Inserting at the current page and outline counts places the incoming content after
            // everything already present. For example, with 5 pages and 2 top-level outline items,
            // incoming page 0 lands at index 5 and the first incoming outline item at index 2.
            this.InsertFile(this.Pages.Count, this.Outline.Count, stream);
        }

        /// <summary>
        /// Inserts file in this instance.
        /// </summary>
        /// <param name="pageIndex">Index at which to insert pages.</param>
        /// <param name="outlineIndex">Index at which to insert outline.</param>
        /// <param name="stream">File to insert.</param>
        public void InsertFile(int pageIndex, int outlineIndex, Stream stream)
        {
            // The inserted file is parsed on its own. Its pages are loaded in order and inserted
            // consecutively from pageIndex, so the source order is kept.
            PdfFile file = new PdfFile(stream);

            // import pages
            PdfPage page = null;
            for (int i = 0; i < file.PageCount; i++)
            {
                // Each source page i goes to pageIndex + i. For example, inserting a 2-page file
                // at index 3 puts its pages at 3 and 4 and pushes the old page 3 to index 5.
                page = file.LoadPage(i, true);
                this.Pages.Insert(pageIndex + i, page);
            }

            // import outlines
            PdfOutlineItemCollection outlines = file.ExtractOutlines();

            // import destinations
            PdfNamedDestinationCollection destinations = file.ExtractNamedDestinations(true);

            // update destinations
            for (int i = 0; i < destinations.Count; i++)
            {
                // Named destinations that address a page by number are shifted by pageIndex,
                // because source page 0 now sits at pageIndex in this document. For example, a
                // destination to page 1 inserted at index 4 now reads 5. Destinations of other
                // types are left as they are.
                PdfPageNumberDestination pnd = destinations[i].Destination as PdfPageNumberDestination;
                if (pnd != null)
                {
                    // update page index
                    pnd.PageNumber = pnd.PageNumber + pageIndex;
                }
            }

            // Links on the newly inserted pages are rewritten before the outline items are added
            // to this document. Both calls receive the shifted named destinations, so named
            // targets in the source are replaced by their resolved destination objects.
            this.UpdateAnnotationDestinations(this, pageIndex, file.PageCount, destinations);
            this.UpdateOutlineDestinations(this, pageIndex, outlines, destinations);

            // Top-level outline items are inserted at outlineIndex, outlineIndex + 1 and so on, in
            // source order. Nested items travel with their parents.
            for (int i = 0; i < outlines.Count; i++)
            {
                this.Outline.Insert(i + outlineIndex, outlines[i]);
            }

            // import javascripts
            PdfJavaScriptBlockCollection javascripts = file.ExtractJavaScriptFragments();
            // The counter is reset for every block, so suffixing always starts again at zero.
            int counter = 0;
            for (int i = 0; i < javascripts.Count; i++)
            {
                counter = 0;
                // On a name clash the name first gets "_0" appended. Each further clash appends
                // "_" and the next counter value to the already extended name. For example, "init"
                // clashing with both "init" and "init_0" is renamed to "init_0_1", and the block
                // is then added under that name.
                if (this.JavaScriptBlocks[javascripts[i].Name] != null)
                {
                    javascripts[i].Name = javascripts[i].Name + "_" + counter;

                    while (this.JavaScriptBlocks[javascripts[i].Name] != null)
                    {
                        counter++;
                        javascripts[i].Name = javascripts[i].Name + "_" + counter;
                    }
                }

                this.JavaScriptBlocks.Add(javascripts[i]);
            }

            // import file attachements
            PdfDocumentFileAttachmentCollection fileAttachments = file.ExtractFileAttachments();
            for (int i = 0; i < fileAttachments.Count; i++)
            {
                counter = 0;
                // Attachments get the same suffixing as JavaScript blocks, applied to the
                // Name.Value string. The renamed attachment is then added to this document's
                // collection.
                if (this.FileAttachments[fileAttachments[i].Name.Value] != null)
                {
                    fileAttachments[i].Name.Value = fileAttachments[i].Name.Value + "_" + counter;

                    while (this.FileAttachments[fileAttachments[i].Name.Value] != null)
                    {
                        counter++;
                        fileAttachments[i].Name.Value = fileAttachments[i].Name.Value + "_" + counter;
                    }
                }

                this.FileAttachments.Add(fileAttachments[i]);
            }

            // import optional contents
            if (this.optionalContentProperties != null && file.Parser.OCProperties != null)
            {
                // Only the Order array of the incoming default configuration (D) is merged. This
                // document must already have optional content properties, otherwise the incoming
                // order is ignored.
                PdfCosDictionary D = file.Parser.OCProperties[PdfNames.D] as PdfCosDictionary;
                if (D != null)
                {
                    PdfCosArray order = D[PdfNames.Order] as PdfCosArray;
                    if (order != null)
                    {
                        // A throwaway root collects the rebuilt top-level nodes, so each one can
                        // then be appended under this document's display tree root. The "dummy"
                        // node itself is never attached.
                        PdfOptionalContentDisplayTreeNode root = new PdfOptionalContentDisplayTreeNode("dummy");
                        // Incoming indirect references are matched against this document's
                        // GroupList by original object number. An incoming reference that matches
                        // no group in this document produces no node.
                        this.LoadDisplayTreeNode(root, order);

                        // Nodes are appended after any existing top-level nodes, so the incoming
                        // order follows the current one.
                        for (int i = 0; i < root.Nodes.Count; i++)
                        {
                            this.optionalContentProperties.DisplayTree.Nodes.Add(root.Nodes[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds an optional-content Order array into display tree nodes under node. An indirect
        /// reference becomes a node for every GroupList group whose original object number equals
        /// the reference's object number. A string becomes a label node. A nested array becomes
        /// children of the node added just before it at this level, or of node itself when nothing
        /// has been added yet. For example, [ref 7, [ref 9]] gives a group-7 node with a group-9
        /// child. Entries of any other type are skipped.
        /// </summary>
        private void LoadDisplayTreeNode(PdfOptionalContentDisplayTreeNode node, PdfCosArray array)
        {
            PdfOptionalContentDisplayTreeNode current = node;

            for (int i = 0; i < array.Length; i++)
            {
                // Array entries are checked in the order indirect reference, string, nested array.
                PdfCosIndirectReference ocgIndirectReference = array[i] as PdfCosIndirectReference;
                if (ocgIndirectReference != null)
                {
                    // Every group is compared, so more than one match adds more than one node, and
                    // current ends up on the last match. With no match, current keeps its earlier
                    // value.
                    for (int j = 0; j < this.optionalContentProperties.GroupList.Count; j++)
                    {
                        if ((this.optionalContentProperties.GroupList[j].CosDictionary as PdfCosDictionaryContainer).OriginalObjectNumber == ocgIndirectReference.ObjectNumber)
                        {
                            current = new PdfOptionalContentDisplayTreeNode(this.optionalContentProperties.GroupList[j]);
                            node.Nodes.Add(current);
                        }
                    }
                }
                else
                {
                    PdfCosString text = array[i] as PdfCosString;
                    if (text != null)
                    {
                        current = new PdfOptionalContentDisplayTreeNode(text.Value);
                        node.Nodes.Add(current);
                    }
                    else
                    {
                        // A nested array attaches to current, which is the last node created at
                        // this level, or the parameter node when no entry has matched yet.
                        PdfCosArray childrenStack = array[i] as PdfCosArray;
                        if (childrenStack != null)
                        {
                            this.LoadDisplayTreeNode(current, childrenStack);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the link annotations on the pageCount pages starting at pageIndex and rewrites
        /// their targets. Named destinations found in destinations are swapped for their resolved
        /// destination. Page-number destinations become direct destinations to document page
        /// pageIndex + number. A link's own destination is handled first. Only links without one
        /// have their GoTo action's destination treated the same way. The document argument is this
        /// same instance at the only call site.
        /// </summary>
        private void UpdateAnnotationDestinations(PdfFixedDocument document, int pageIndex, int pageCount, PdfNamedDestinationCollection destinations)
        {
            for (int i = 0; i < pageCount; i++)
            {
                PdfAnnotationCollection annots = this.Pages[i + pageIndex].Annotations;
                for (int j = 0; j < annots.Count; j++)
                {
                    PdfLinkAnnotation link = annots[j] as PdfLinkAnnotation;
                    if (link != null)
                    {
                        if (link.Destination != null)
                        {
                            if (link.Destination.Type == PdfDestinationType.NamedDestination)
                            {
                                // A name missing from the imported collection leaves the link's
                                // named destination unchanged.
                                PdfNamedDestination destination = destinations[(link.Destination as PdfNamedDestination).Name];
                                if (destination != null)
                                {
                                    link.Destination = destination.Destination;
                                }
                            }
                            else if (link.Destination.Type == PdfDestinationType.PageNumberDestination)
                            {
                                PdfPageNumberDestination pnd = link.Destination as PdfPageNumberDestination;

                                // A new array holding the same entries is built, so the direct
                                // destination does not share the old destination's array object.
                                PdfCosArray coords = new PdfCosArray();
                                for (int k = 0; k < pnd.CosArray.Length; k++)
                                {
                                    coords.Add(pnd.CosArray[k]);
                                }

                                PdfPageDirectDestination directDestination = null;
                                // A target past the last page leaves directDestination null, so
                                // the link ends with no destination. For example, with 10 pages,
                                // pageIndex 8 and page number 3, the index is 11, which fails the
                                // check.
                                if (pageIndex + pnd.PageNumber < document.Pages.Count)
                                {
                                    directDestination = new PdfPageDirectDestination(coords);
                                    directDestination.Page = document.Pages[pageIndex + pnd.PageNumber];
                                }

                                link.Destination = directDestination;
                            }
                        }
                        else
                        {
                            // The GoTo action is examined only when the link has no destination of
                            // its own.
                            PdfGoToAction action = link.Action as PdfGoToAction;
                            if (action != null && action.Destination != null)
                            {
                                if (action.Destination.Type == PdfDestinationType.NamedDestination)
                                {
                                    PdfNamedDestination destination = destinations[(action.Destination as PdfNamedDestination).Name];
                                    if (destination != null)
                                    {
                                        action.Destination = destination.Destination;
                                    }
                                }
                                else if (action.Destination.Type == PdfDestinationType.PageNumberDestination)
                                {
                                    PdfPageNumberDestination pnd = action.Destination as PdfPageNumberDestination;

                                    PdfCosArray coords = new PdfCosArray();
                                    for (int k = 0; k < pnd.CosArray.Length; k++)
                                    {
                                        coords.Add(pnd.CosArray[k]);
                                    }

                                    PdfPageDirectDestination directDestination = null;
                                    if (pageIndex + pnd.PageNumber < document.Pages.Count)
                                    {
                                        directDestination = new PdfPageDirectDestination(coords);
                                        directDestination.Page = document.Pages[pageIndex + pnd.PageNumber];
                                    }

                                    action.Destination = directDestination;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same rewriting as UpdateAnnotationDestinations to outline items: first the
        /// item's own destination, otherwise its GoTo action's destination. It then recurses into
        /// child items. Page-number targets here are written without a bounds check, so pageIndex +
        /// number has to be a valid index into Pages.
        /// </summary>
        private void UpdateOutlineDestinations(PdfFixedDocument document, int pageIndex, PdfOutlineItemCollection outlines, PdfNamedDestinationCollection destinations)
        {
            for (int i = 0; i < outlines.Count; i++)
            {
                if (outlines[i].Destination != null)
                {
                    if (outlines[i].Destination.Type == PdfDestinationType.NamedDestination)
                    {
                        PdfNamedDestination destination = destinations[(outlines[i].Destination as PdfNamedDestination).Name];
                        if (destination != null)
                        {
                            outlines[i].Destination = destination.Destination;
                        }
                    }
                    else if (outlines[i].Destination.Type == PdfDestinationType.PageNumberDestination)
                    {
                        PdfPageNumberDestination pnd = outlines[i].Destination as PdfPageNumberDestination;

                        PdfCosArray coords = new PdfCosArray();
                        for (int j = 0; j < pnd.CosArray.Length; j++)
                        {
                            coords.Add(pnd.CosArray[j]);
                        }

                        // The copied coordinates keep the original view parameters, while Page is
                        // rebound to the page in this document.
                        PdfPageDirectDestination directDestination = new PdfPageDirectDestination(coords);
                        directDestination.Page = document.Pages[pageIndex + pnd.PageNumber];
                        outlines[i].Destination = directDestination;
                    }
                }
                else
                {
                    PdfGoToAction action = outlines[i].Action as PdfGoToAction;
                    if (action != null && action.Destination != null)
                    {
                        if (action.Destination.Type == PdfDestinationType.NamedDestination)
                        {
                            PdfNamedDestination destination = destinations[(action.Destination as PdfNamedDestination).Name];
                            if (destination != null)
                            {
                                action.Destination = destination.Destination;
                            }
                        }
                        else if (action.Destination.Type == PdfDestinationType.PageNumberDestination)
                        {
                            PdfPageNumberDestination pnd = action.Destination as PdfPageNumberDestination;

                            PdfCosArray coords = new PdfCosArray();
                            for (int j = 0; j < pnd.CosArray.Length; j++)
                            {
                                coords.Add(pnd.CosArray[j]);
                            }

                            PdfPageDirectDestination directDestination = new PdfPageDirectDestination(coords);
                            directDestination.Page = document.Pages[pageIndex + pnd.PageNumber];
                            action.Destination = directDestination;
                        }
                    }
                }

                // Children are processed recursively with the same pageIndex and destinations, so
                // the whole imported tree is covered.
                if (outlines[i].Items.Count > 0)
                {
                    this.UpdateOutlineDestinations(document, pageIndex, outlines[i].Items, destinations);
                }
            }
        }
        #endregion IO methods

        #region Property Getters and Setters
        /// <summary>
        /// Null until BeginSave has run.
        /// </summary>
        internal PdfWriteContext WriteContext
        {
            get { return this.fileStreamDictionary; }
        }

        /// <summary>
        /// Gets or sets PDF version for document.
        /// </summary>
        public PdfVersion PdfVersion
        {
            get
            {
                PdfVersion v = PdfVersion.Unknown;

                // The catalog Version entry takes precedence over the file header.
                string vStr = this.File.Catalog.GetKeyValueAsString(PdfNames.Version, "");
                if (vStr == "")
                {
                    // Without a catalog entry, the parser's header version is prefixed with "/" so
                    // both sources compare against the same name strings. For example, a header of
                    // "1.7" becomes "/1.7" and maps to Version17. Any string not listed below
                    // yields Unknown.
                    vStr = "/" + this.pdfFile.Parser.PdfVersion;
                }

                switch (vStr)
                {
                    case "/1.0":
                        v = PdfVersion.Version10;
                        break;
                    case "/1.1":
                        v = PdfVersion.Version11;
                        break;
                    case "/1.2":
                        v = PdfVersion.Version12;
                        break;
                    case "/1.3":
                        v = PdfVersion.Version13;
                        break;
                    case "/1.4":
                        v = PdfVersion.Version14;
                        break;
                    case "/1.5":
                        v = PdfVersion.Version15;
                        break;
                    case "/1.6":
                        v = PdfVersion.Version16;
                        break;
                    case "/1.7":
                        v = PdfVersion.Version17;
                        break;
                    case "/2.0":
                        v = PdfVersion.Version20;
                        break;
                }

                return v;
            }

            set
            {
                if (value == PdfVersion.Unknown)
                {
                    throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
                }

                // Writes only the catalog Version entry and leaves the header untouched. The
                // getter reads the catalog first, so it reports the value set here. An enum value
                // not covered by the switch falls back to "/1.4".
                string value2 = "/1.4";

                switch (value)
                {
                    case PdfVersion.Version10:
                        value2 = "/1.0";
                        break;
                    case PdfVersion.Version11:
                        value2 = "/1.1";
                        break;
                    case PdfVersion.Version12:
                        value2 = "/1.2";
                        break;
                    case PdfVersion.Version13:
                        value2 = "/1.3";
                        break;
                    case PdfVersion.Version14:
                        value2 = "/1.4";
                        break;
                    case PdfVersion.Version15:
                        value2 = "/1.5";
                        break;
                    case PdfVersion.Version16:
                        value2 = "/1.6";
                        break;
                    case PdfVersion.Version17:
                        value2 = "/1.7";
                        break;
                    case PdfVersion.Version20:
                        value2 = "/2.0";
                        break;
                }

                this.File.Catalog[PdfNames.Version] = new PdfCosName(value2);
            }
        }

        /// <summary>
        /// Gets or sets PDF version extension.
        /// </summary>
        public PdfVersionExtension VersionExtension
        {
            get
            {
                return this.versionExtension;
            }

            set
            {
                // Assigning the same instance again does nothing.
                if (this.versionExtension != value)
                {
                    this.versionExtension = value;

                    if (this.versionExtension != null)
                    {

                        // The Extensions dictionary is created in the catalog on demand.
                        PdfCosDictionary extensions = this.File.Catalog[PdfNames.Extensions] as PdfCosDictionary;
                        if (extensions == null)
                        {
                            extensions = new PdfCosDictionary();
                            this.File.Catalog[PdfNames.Extensions] = extensions;
                        }

                        // An existing entry for this developer ID keeps its own dictionary and
                        // only receives the ExtensionLevel and BaseVersion values. Otherwise the
                        // extension's dictionary is stored under the developer ID.
                        PdfCosDictionary extensionsAdobeExtension1 = extensions[this.versionExtension.ExtensionDeveloperID] as PdfCosDictionary;
                        if (extensionsAdobeExtension1 == null)
                        {
                            extensions[this.versionExtension.ExtensionDeveloperID] = this.versionExtension.CosDictionary;
                        }
                        else
                        {
                            extensionsAdobeExtension1[PdfNames.ExtensionLevel] = this.versionExtension.CosDictionary[PdfNames.ExtensionLevel];
                            extensionsAdobeExtension1[PdfNames.BaseVersion] = this.versionExtension.CosDictionary[PdfNames.BaseVersion];
                        }
                    }
                    else
                    {
                        // Setting null clears ExtensionLevel and BaseVersion in the ADBE entry
                        // only. The Extensions dictionary and the ADBE entry themselves stay in
                        // the catalog.
                        PdfCosDictionary extensions = this.File.Catalog[PdfNames.Extensions] as PdfCosDictionary;
                        if (extensions != null)
                        {
                            PdfCosDictionary extensionsAdobeExtension1 = extensions[PdfNames.ADBE] as PdfCosDictionary;
                            if (extensionsAdobeExtension1 != null)
                            {
                                extensionsAdobeExtension1[PdfNames.ExtensionLevel] = null;
                                extensionsAdobeExtension1[PdfNames.BaseVersion] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets pages in this <see cref="PdfFixedDocument" />.
        /// </summary>
        public PdfPageCollection Pages
        {
            // Null when pages are turned off by the feature filter.
            get { return this.pages; }
        }

        /// <summary>
        /// Gets logical structure of document's content.
        /// </summary>
        public PdfOutlineItemCollection Outline
        {
            // Null when outline loading is turned off.
            get { return this.outline; }
        }

        /// <summary>
        /// Gets interactive query system.
        /// </summary>
        public PdfForm Form
        {
            // Null unless both pages and form fields were enabled at load.
            get { return this.form; }
        }

        /// <summary>
        /// Gets named destinations in document.
        /// </summary>
        public PdfNamedDestinationCollection NamedDestinations
        {
            get { return this.namedDestinations; }
        }

        /// <summary>
        /// Gets JavaScript blocks in document.
        /// </summary>
        public PdfJavaScriptBlockCollection JavaScriptBlocks
        {
            get { return this.javaScriptBlocks; }
        }

        /// <summary>
        /// Gets file attachments in this document.
        /// </summary>
        public PdfDocumentFileAttachmentCollection FileAttachments
        {
            get { return this.fileAttachments; }
        }

        /// <summary>
        /// Gets or sets output intents in document.
        /// </summary>
        public PdfOutputIntentCollection OutputIntents
        {
            get
            {
                return this.outputIntents;
            }

            set
            {
                // The collection's array is linked into the catalog, so later changes to the
                // collection reach the written file. Null removes the entry.
                this.outputIntents = value;

                if (this.outputIntents != null)
                {
                    this.pdfFile.Catalog[PdfNames.OutputIntents] = this.outputIntents.CosArray;
                }
                else
                {
                    this.pdfFile.Catalog[PdfNames.OutputIntents] = null;
                }
            }
        }

        /// <summary>
        /// Gets labeling ranges in this document.
        /// </summary>
        public PdfPageLabelingRangeCollection PageLabelingRanges
        {
            get { return this.pageLabelingRanges; }
        }

        /// <summary>
        /// Gets or sets optional content properties in this document.
        /// </summary>
        public PdfOptionalContentProperties OptionalContentProperties
        {
            get
            {
                return this.optionalContentProperties;
            }

            set
            {
                // The properties' dictionary becomes the catalog OCProperties entry, and null
                // removes that entry. UpdateOptionalContentProperties rewrites its contents at
                // save time.
                this.optionalContentProperties = value;

                if (this.optionalContentProperties != null)
                {
                    this.pdfFile.Catalog[PdfNames.OCProperties] = this.optionalContentProperties.CosDictionary;
                }
                else
                {
                    this.pdfFile.Catalog[PdfNames.OCProperties] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets XMP metadata in this document.
        /// </summary>
        public PdfXmpMetadata XmpMetadata
        {
            get
            {
                return this.xmpMetadata;
            }

            set
            {
                // The catalog Metadata entry receives the wrapper's CopyMemory value, and null
                // removes the entry.
                this.xmpMetadata = value;

                if (this.xmpMetadata != null)
                {
                    this.pdfFile.Catalog[PdfNames.Metadata] = this.xmpMetadata.CopyMemory;
                }
                else
                {
                    this.pdfFile.Catalog[PdfNames.Metadata] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets an action to display when document is opened.
        /// </summary>
        public PdfAction OpenAction
        {
            get { return this.openAction; }

            set
            {
                // The action's CosAction becomes the catalog OpenAction entry, and null removes
                // it.
                this.openAction = value;

                if (this.openAction != null)
                {
                    this.File.Catalog[PdfNames.OpenAction] = this.openAction.CosAction;
                }
                else
                {
                    this.File.Catalog[PdfNames.OpenAction] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets javascript action to execute before the document is closed.
        /// </summary>
        public PdfJavaScriptAction BeforeCloseAction
        {
            get { return this.beforeCloseAction; }

            set
            {
                // The field is stored first, and then the AA key WC is set or removed to match it.
                this.beforeCloseAction = value;

                this.SetAdditionalAction(PdfNames.WC, this.beforeCloseAction);
            }
        }

        /// <summary>
        /// Gets or sets javascript action to execute before the document is saved.
        /// </summary>
        public PdfJavaScriptAction BeforeSaveAction
        {
            get { return this.beforeSaveAction; }

            set
            {
                this.beforeSaveAction = value;

                this.SetAdditionalAction(PdfNames.WS, this.beforeSaveAction);
            }
        }

        /// <summary>
        /// Gets or sets javascript action to execute after the document is saved.
        /// </summary>
        public PdfJavaScriptAction AfterSaveAction
        {
            get { return this.afterSaveAction; }

            set
            {
                this.afterSaveAction = value;

                this.SetAdditionalAction(PdfNames.DS, this.afterSaveAction);
            }
        }

        /// <summary>
        /// Gets or sets javascript action to execute before the document is printed.
        /// </summary>
        public PdfJavaScriptAction BeforePrintAction
        {
            get { return this.beforePrintAction; }

            set
            {
                this.beforePrintAction = value;

                this.SetAdditionalAction(PdfNames.WP, this.beforePrintAction);
            }
        }

        /// <summary>
        /// Gets or sets javascript action to execute after the document is printed.
        /// </summary>
        public PdfJavaScriptAction AfterPrintAction
        {
            get { return this.afterPrintAction; }

            set
            {
                this.afterPrintAction = value;

                this.SetAdditionalAction(PdfNames.DP, this.afterPrintAction);
            }
        }

        /// <summary>
        /// Gets or sets document information.
        /// </summary>
        public PdfDocumentInformation DocumentInformation
        {
            get
            {
                return this.documentInformation;
            }

            set
            {
                // Assigning the same instance again does nothing. Otherwise File.Info is pointed
                // at the new information dictionary.
                if (this.documentInformation != value)
                {
                    this.documentInformation = value;

                    if (this.documentInformation != null)
                    {
                        this.File.Info = this.documentInformation.InformationDictionary;
                    }
                    else
                    {
                        // Clearing the information also drops the catalog Metadata entry, while
                        // the xmpMetadata field keeps its previous object.
                        this.File.Info = null;
                        this.File.Catalog[PdfNames.Metadata] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets viewer preferences.
        /// </summary>
        public PdfViewerPreferences ViewerPreferences
        {
            get
            {
                return this.viewerPreferences;
            }

            set
            {
                if (this.viewerPreferences != value)
                {
                    // The catalog entry is replaced with the new dictionary, or removed when null.
                    this.viewerPreferences = value;

                    if (this.viewerPreferences != null)
                    {
                        this.File.Catalog[PdfNames.ViewerPreferences] = this.viewerPreferences.CosDictionary;
                    }
                    else
                    {
                        this.File.Catalog[PdfNames.ViewerPreferences] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets display mode.
        /// </summary>
        public PdfDisplayMode DisplayMode
        {
            get
            {
                PdfDisplayMode pdfDisplayMode = PdfDisplayMode.UseNone;

                // A missing PageMode reads as /UseNone, and an unrecognised name also falls back
                // to UseNone.
                string mode = this.File.Catalog.GetKeyValueAsString(PdfNames.PageMode, "/UseNone");
                if (mode == "/UseNone")
                {
                    pdfDisplayMode = PdfDisplayMode.UseNone;
                }
                else if (mode == "/UseOutlines")
                {
                    pdfDisplayMode = PdfDisplayMode.UseOutlines;
                }
                else if (mode == "/UseThumbs")
                {
                    pdfDisplayMode = PdfDisplayMode.UseThumbs;
                }
                else if (mode == "/FullScreen")
                {
                    pdfDisplayMode = PdfDisplayMode.FullScreen;
                }
                else if (mode == "/UseOC")
                {
                    pdfDisplayMode = PdfDisplayMode.UseOC;
                }
                else if (mode == "/UseAttachments")
                {
                    pdfDisplayMode = PdfDisplayMode.UseAttachments;
                }

                return pdfDisplayMode;
            }

            set
            {
                // The name is built from the enum member's name, so UseOutlines becomes
                // "/UseOutlines". Nothing is written when the getter already reports the value, so
                // setting UseNone on a file without PageMode leaves the key absent.
                if (this.DisplayMode != value)
                {
                    this.File.Catalog[PdfNames.PageMode] = new PdfCosName("/" + value);
                }
            }
        }

        /// <summary>
        /// Gets or sets page layout.
        /// </summary>
        public PdfPageLayout PageLayout
        {
            get
            {
                PdfPageLayout layout = PdfPageLayout.SinglePage;

                // A missing PageLayout reads as /SinglePage, and any unrecognised name also yields
                // SinglePage.
                string mode = this.File.Catalog.GetString("/PageLayout", "/SinglePage");
                if (mode == "/SinglePage")
                {
                    layout = PdfPageLayout.SinglePage;
                }
                else if (mode == "/OneColumn")
                {
                    layout = PdfPageLayout.OneColumn;
                }
                else if (mode == "/TwoColumnLeft")
                {
                    layout = PdfPageLayout.TwoColumnLeft;
                }
                else if (mode == "/TwoColumnRight")
                {
                    layout = PdfPageLayout.TwoColumnRight;
                }
                else if (mode == "/TwoPageLeft")
                {
                    layout = PdfPageLayout.TwoPageLeft;
                }
                else if (mode == "/TwoPageRight")
                {
                    layout = PdfPageLayout.TwoPageRight;
                }

                return layout;
            }

            set
            {
                // The same rules as DisplayMode apply: the enum member's name with a "/" prefix,
                // written only when the reported layout differs.
                if (this.PageLayout != value)
                {
                    this.File.Catalog[PdfNames.PageLayout] = new PdfCosName("/" + value);
                }
            }
        }

        /// <summary>
        /// Maintains one key of the catalog AA dictionary. A non-null action stores its CosAction
        /// under v, creating AA on demand. A null action removes the key and drops AA from the
        /// catalog once it is empty. For example, clearing WC when WC was the only key removes AA
        /// entirely.
        /// </summary>
        private void SetAdditionalAction(PdfCosName v, PdfAction userAction)
        {
            if (userAction != null)
            {
                PdfCosDictionary userFieldsAdditionalActions = this.File.Catalog[PdfNames.AA] as PdfCosDictionary;
                if (userFieldsAdditionalActions == null)
                {
                    userFieldsAdditionalActions = new PdfCosDictionary();
                    this.File.Catalog[PdfNames.AA] = userFieldsAdditionalActions;
                }

                userFieldsAdditionalActions[v] = userAction.CosAction;
            }
            else
            {
                PdfCosDictionary userFieldsAdditionalActions = this.File.Catalog[PdfNames.AA] as PdfCosDictionary;
                if (userFieldsAdditionalActions != null)
                {
                    // Removing the key is done by assigning null, and the Count check that follows
                    // relies on that removal.
                    userFieldsAdditionalActions[v] = null;

                    if (userFieldsAdditionalActions.Count == 0)
                    {
                        this.File.Catalog[PdfNames.AA] = null;
                    }
                }
            }
        }
        #endregion

        #region Save related methods
        /// <summary>
        /// Asks every page to finish its font subsets, and does nothing when pages were never
        /// loaded. Save and EndSave call it after the catalog updates and just before writing.
        /// </summary>
        internal void FinishFontSubsets()
        {
            if (this.pages != null)
            {
                for (int i = 0; i < this.Pages.Count; i++)
                {
                    this.Pages[i].FinishFontSubsets();
                }
            }
        }

        /// <summary>
        /// Walks the top-level AcroForm Fields array. Each field dictionary has its Parent key
        /// removed, and its own DR resources are merged into the form's DR, which is written back
        /// at the end. Does nothing without a form.
        /// </summary>
        private void PrepareFormFields()
        {
            if (this.Form != null)
            {
                PdfCosDictionary drMerge = this.Form.AcroForm[PdfNames.DR] as PdfCosDictionary;
                if (this.Form != null)
                {
                    PdfCosArray fields = this.Form.AcroForm[PdfNames.Fields] as PdfCosArray;
                    if (fields != null)
                    {
                        for (int i = 0; i < fields.Length; i++)
                        {
                            PdfCosDictionary field = fields[i] as PdfCosDictionary;
                            if (field != null)
                            {
                                // IsModified is saved and restored around the Parent removal, so
                                // this step alone leaves the field's flag as it was.
                                bool isIndirect = field.IsModified;
                                field[PdfNames.Parent] = null;
                                field.IsModified = isIndirect;

                                PdfCosDictionary fieldDR = field[PdfNames.DR] as PdfCosDictionary;
                                if (fieldDR != null)
                                {
                                    // Merging accumulates: drMerge starts from the form's DR,
                                    // which may be null, and absorbs each field's DR in array
                                    // order.
                                    drMerge = PdfPageUtility.MergeResources(drMerge, fieldDR);
                                }
                            }
                        }
                    }

                    // The merged resources are written back even when no field had a DR, which
                    // re-stores the original value.
                    this.Form.AcroForm[PdfNames.DR] = drMerge;
                }
            }
        }

        /// <summary>
        /// Rebuilds the catalog's Names/JavaScript tree from the blocks, creating the Names
        /// dictionary and the tree when missing and setting the tree's Names array. With no blocks
        /// nothing happens, so an existing tree is left as it was.
        /// </summary>
        private void UpdateJavaScriptNameTree()
        {
            if (this.javaScriptBlocks != null && this.javaScriptBlocks.Count > 0)
            {
                PdfCosDictionary names = this.pdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;
                if (names == null)
                {
                    names = new PdfCosDictionary();
                    this.pdfFile.Catalog[PdfNames.Names] = names;
                }

                PdfCosDictionary nameTree = names[PdfNames.JavaScript] as PdfCosDictionary;
                if (nameTree == null)
                {
                    nameTree = new PdfCosDictionaryContainer();
                    names[PdfNames.JavaScript] = nameTree;
                }

                // UncheckDirectory is called on the collection before its array is read.
                this.javaScriptBlocks.UncheckDirectory();
                nameTree[PdfNames.Names] = this.javaScriptBlocks.CosArray;
            }
        }

        /// <summary>
        /// Rebuilds Names/Dests from the named destinations in the same way, creating missing
        /// dictionaries. With no destinations the tree is left as it was.
        /// </summary>
        private void UpdateNamedDestinationsNameTree()
        {
            if (this.namedDestinations != null && this.namedDestinations.Count > 0)
            {
                PdfCosDictionary names = this.pdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;
                if (names == null)
                {
                    names = new PdfCosDictionary();
                    this.pdfFile.Catalog[PdfNames.Names] = names;
                }

                PdfCosDictionary nameTree = names[PdfNames.Dests] as PdfCosDictionary;
                if (nameTree == null)
                {
                    nameTree = new PdfCosDictionaryContainer();
                    names[PdfNames.Dests] = nameTree;
                }

                // CopyMemory is called on the collection before its array is read.
                this.namedDestinations.CopyMemory();
                nameTree[PdfNames.Names] = this.namedDestinations.CosArray;
                // Kids is removed so the tree becomes a single node holding the flat Names array,
                // instead of mixing old child nodes with the new array.
                nameTree[PdfNames.Kids] = null;
            }
        }

        /// <summary>
        /// Base-class hook that rebuilds Names/EmbeddedFiles from the attachments in the same way,
        /// creating missing dictionaries. Unlike the Dests tree, Kids is not cleared here.
        /// </summary>
        protected override void UpdateFileAttachments()
        {
            if (this.fileAttachments != null && this.fileAttachments.Count > 0)
            {
                PdfCosDictionary names = this.File.Catalog[PdfNames.Names] as PdfCosDictionary;
                if (names == null)
                {
                    names = new PdfCosDictionary();
                    this.File.Catalog[PdfNames.Names] = names;
                }

                PdfCosDictionary nameTree = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (nameTree == null)
                {
                    nameTree = new PdfCosDictionaryContainer();
                    names[PdfNames.EmbeddedFiles] = nameTree;
                }

                this.fileAttachments.CopyMemory();
                nameTree[PdfNames.Names] = this.fileAttachments.CosArray;
            }
        }

        private void RemoveEmptyOutline()
        {
            // The "/Source:MIVOZA.Pdf" key marks the Outlines dictionary that LoadOutline creates
            // when a file had none. Outlines without the marker are left alone.
            PdfCosDictionary outline = this.pdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;
            if (outline != null && outline["/Source:MIVOZA.Pdf"] != null)
            {
                bool isIndirect = this.pdfFile.Catalog.IsModified;

                // The dictionary is dropped from the catalog if it is still empty. The marker key
                // is removed in either case so it is not written out, and the catalog's IsModified
                // flag is then restored.
                if (this.Outline.Count == 0)
                {
                    this.pdfFile.Catalog[PdfNames.Outlines] = null;
                }

                outline["/Source:MIVOZA.Pdf"] = null;
                this.pdfFile.Catalog.IsModified = isIndirect;
            }
        }

        /// <summary>
        /// Drops the catalog PageLabels entry when no labeling range is defined, and restores the
        /// catalog's IsModified flag so this step alone does not change it.
        /// </summary>
        private void RemoveEmptyPageLabels()
        {
            if (this.pageLabelingRanges.Count == 0)
            {
                bool isIndirect = this.pdfFile.Catalog.IsModified;
                this.File.Catalog[PdfNames.PageLabels] = null;
                this.pdfFile.Catalog.IsModified = isIndirect;
            }
        }

        /// <summary>
        /// Passes the document information to the XMP wrapper through ShowFunction. Runs only when
        /// both objects exist.
        /// </summary>
        private void UpdateXmpMetadata()
        {
            if (this.xmpMetadata != null && this.documentInformation != null)
            {
                this.xmpMetadata.ShowFunction(this.documentInformation);
            }
        }

        /// <summary>
        /// With at least one group, this sorts groups into EnabledGroupList and DisabledGroupList
        /// by DefaultState, collects locked groups, and gathers the groups whose view, print or
        /// export state is non-zero. It then regenerates the default configuration's Order from the
        /// display tree and writes an AS array with one usage entry per non-empty event. Without
        /// groups, the catalog OCProperties entry is removed and the catalog's IsModified flag is
        /// restored.
        /// </summary>
        private void UpdateOptionalContentProperties()
        {
            bool originalIndirectStatus = this.pdfFile.Catalog.IsModified;

            if (this.optionalContentProperties != null && this.optionalContentProperties.GroupList.Count > 0)
            {
                // rearange optional content groups, put hidden ocgs first
                for (int i = 0; i < this.optionalContentProperties.GroupList.Count; i++)
                {
                    // Groups are appended to these lists on every call, with no clearing
                    // beforehand.
                    if (this.optionalContentProperties.GroupList[i].DefaultState == 0)
                    {
                        // initialy invisible ocgs must be written first
                        this.optionalContentProperties.EnabledGroupList.Add(this.optionalContentProperties.GroupList[i]);
                    }
                    else
                    {
                        this.optionalContentProperties.DisabledGroupList.Add(this.optionalContentProperties.GroupList[i]);
                    }

                    if (this.optionalContentProperties.GroupList[i].Locked)
                    {
                        this.optionalContentProperties.LockedGroupList.Add(this.optionalContentProperties.GroupList[i]);
                    }
                }


                // get optional content group indirect references
                PdfCosArray viewIndirectReferences = new PdfCosArray();
                PdfCosArray printIndirectReferences = new PdfCosArray();
                PdfCosArray exportIndirectReferences = new PdfCosArray();

                // Each of the three states is checked separately, so one group can appear in the
                // view, print and export lists at once.
                for (int i = 0; i < this.optionalContentProperties.GroupList.Count; i++)
                {
                    if (this.optionalContentProperties.GroupList[i].VisibilityState != 0)
                    {
                        viewIndirectReferences.Add(this.optionalContentProperties.GroupList[i].CosDictionary);
                    }

                    if (this.optionalContentProperties.GroupList[i].PrintState != 0)
                    {
                        printIndirectReferences.Add(this.optionalContentProperties.GroupList[i].CosDictionary);
                    }

                    if (this.optionalContentProperties.GroupList[i].ExportState != 0)
                    {
                        exportIndirectReferences.Add(this.optionalContentProperties.GroupList[i].CosDictionary);
                    }
                }

                // The default configuration D is expected to be present in the properties
                // dictionary. Its Order is replaced wholesale with the display tree's array.
                PdfCosDictionary defaultConfiguration = this.optionalContentProperties.CosDictionary[PdfNames.D] as PdfCosDictionary;
                // now rebuid order array
                defaultConfiguration[PdfNames.Order] = this.optionalContentProperties.DisplayTree.Nodes.ToCosArray();

                PdfCosArray uiArray = null;
                // AS is created only when at least one event list is non-empty, which keeps
                // uiArray non-null inside each block below.
                if (viewIndirectReferences.Length > 0 || printIndirectReferences.Length > 0 || exportIndirectReferences.Length > 0)
                {
                    uiArray = new PdfCosArray();
                    defaultConfiguration[PdfNames.AS] = uiArray;
                }

                // create visibility ui for view state
                if (viewIndirectReferences.Length > 0)
                {
                    // Each usage entry has an Event, the group references and a Category array
                    // naming the same event, for example {Event: View, OCGs: [...], Category:
                    // [View]}.
                    PdfCosArray category = new PdfCosArray();
                    category.Add(PdfNames.View);

                    PdfCosDictionary visibilityStateUsageConfiguration = new PdfCosDictionary();
                    visibilityStateUsageConfiguration[PdfNames.Event] = PdfNames.View;
                    visibilityStateUsageConfiguration[PdfNames.OCGs] = viewIndirectReferences;
                    visibilityStateUsageConfiguration[PdfNames.Category] = category;
                    uiArray.Add(visibilityStateUsageConfiguration);
                }
                // create visibility ui for print state
                if (printIndirectReferences.Length > 0)
                {
                    // The print entry follows the view entry, so AS lists the events in the order
                    // view, print, export.
                    PdfCosArray category = new PdfCosArray();
                    category.Add(PdfNames.Print);

                    PdfCosDictionary visibilityStateUsageConfiguration = new PdfCosDictionary();
                    visibilityStateUsageConfiguration[PdfNames.Event] = PdfNames.Print;
                    visibilityStateUsageConfiguration[PdfNames.OCGs] = printIndirectReferences;
                    visibilityStateUsageConfiguration[PdfNames.Category] = category;
                    uiArray.Add(visibilityStateUsageConfiguration);
                }
                // create visibility ui for export state
                if (exportIndirectReferences.Length > 0)
                {
                    PdfCosArray category = new PdfCosArray();
                    category.Add(PdfNames.Export);

                    PdfCosDictionary visibilityStateUsageConfiguration = new PdfCosDictionary();
                    visibilityStateUsageConfiguration[PdfNames.Event] = PdfNames.Export;
                    visibilityStateUsageConfiguration[PdfNames.OCGs] = exportIndirectReferences;
                    visibilityStateUsageConfiguration[PdfNames.Category] = category;
                    uiArray.Add(visibilityStateUsageConfiguration);
                }
            }
            else
            {
                this.pdfFile.Catalog[PdfNames.OCProperties] = null;
                this.pdfFile.Catalog.IsModified = originalIndirectStatus;
            }
        }

        /// <summary>
        /// Saves this document to specified <paramref name="stream" />.
        /// </summary>
        /// <param name="stream">Stream that will contain document after save.</param>
        /// <param name="securityHandler">Security handler that will be used for encrypting document.</param>
        /// <param name="enableObjectCompression">Determines whether objects are compressed.</param>
        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            // Catalog preparation runs in a fixed order before anything is written. Form fields
            // and outline are handled first, then page labels, the three name trees, optional
            // content and XMP, and finally font subsets. These steps only edit the object model,
            // so all of them must finish before PdfFile serialises it.
            this.PrepareFormFields();
            this.RemoveEmptyOutline();
            this.RemoveEmptyPageLabels();
            this.UpdateJavaScriptNameTree();
            this.UpdateNamedDestinationsNameTree();
            this.UpdateFileAttachments();

            this.UpdateOptionalContentProperties();
            this.UpdateXmpMetadata();
            this.FinishFontSubsets();
            this.OnBeforeSave();

            // The security handler receives the document ID and is prepared before any bytes are
            // written.
            if (securityHandler != null)
            {
                securityHandler.DocumentId = this.id;
                securityHandler.PrepareForWriting();
            }

            // Documents loaded with a feature filter go through SaveIncremental with the load marker.
            // Full documents are written by ConnectResource, which alone honours
            // enableObjectCompression.
            if (this.documentFeatures == null)
            {
                this.pdfFile.Save(stream, this.id, securityHandler, enableObjectCompression);
            }
            else
            {
                this.pdfFile.SaveIncremental(stream, this.id, securityHandler, this.initLogTime);
            }

            this.OnAfterSave(stream);
        }

        /// <summary>
        /// Begins document save operation on specified <paramref name="stream" />.
        /// This method is usefull when you want more control over write process.
        /// </summary>
        /// <param name="stream">Steam that will contain document after save.</param>
        public void BeginSave(Stream stream)
        {
            this.BeginSave(stream, null);
        }

        /// <summary>
        /// Begins document save operation on specified <paramref name="stream" />.
        /// This method is usefull when you want more control over write process.
        /// </summary>
        /// <param name="stream">Steam that will contain document after save.</param>
        /// <param name="securityHandler">Security handler that will be used for encrypting document.</param>
        public void BeginSave(Stream stream, PdfSecurityHandler securityHandler)
        {
            // In this path the handler is prepared when the write starts, not in EndSave.
            // initLogTime is passed whatever the feature filter is.
            if (securityHandler != null)
            {
                securityHandler.DocumentId = this.id;
                securityHandler.PrepareForWriting();
            }

            // The returned context is kept until EndSave finishes the write through it.
            this.fileStreamDictionary = this.pdfFile.BeginSave(stream, securityHandler, this.initLogTime);
        }

        /// <summary>
        /// Ends document save operation.
        /// </summary>
        public void EndSave()
        {
            // Runs the same catalog preparation as Save, but at the end of the write. It then
            // finishes through the context from BeginSave, which is null if BeginSave was never
            // called.
            this.PrepareFormFields();
            this.RemoveEmptyOutline();
            this.RemoveEmptyPageLabels();
            this.UpdateJavaScriptNameTree();
            this.UpdateNamedDestinationsNameTree();
            this.UpdateFileAttachments();

            this.UpdateOptionalContentProperties();
            this.UpdateXmpMetadata();
            this.FinishFontSubsets();
            this.OnBeforeSave();

            this.pdfFile.EndSave(this.fileStreamDictionary, this.id);
            // OnAfterSave receives the stream held by the write context.
            this.OnAfterSave(this.fileStreamDictionary.OutputStream);
        }
        #endregion Save related methods

        #region GetCosObjectCount GetCosObjectByNumber EnsureXRefTable

        /// <summary>
        /// Gets count of cos objects loaded with file.
        /// </summary>
        /// <returns>Cos object count.</returns>
        public int GetCosObjectCount()
        {
            // Zero when no objects were captured, for example when the file had no parser.
            int objectCount = 0;
            if (this.objects != null)
            {
                objectCount = this.objects.Length;
            }

            return objectCount;
        }

        /// <summary>
        /// Gets <see cref="PdfCosObject" /> by specified number.
        /// </summary>
        /// <param name="objectNumber">Object number of the object.</param>
        /// <returns>Returns object with the specified object number.</returns>
        public PdfCosObject GetCosObjectByNumber(uint objectNumber)
        {
            // Object numbers index the xref-sized array directly. Numbers at or beyond its length
            // return null, as do empty xref slots. The lookup reads objects.Length, so
            // InitDocument must have filled the array.
            PdfCosObject value = null;

            if (objectNumber < this.objects.Length)
            {
                value = this.objects[objectNumber];
            }

            return value;
        }
        #endregion
        #region Init
        /// <summary>
        /// Initializes document.
        /// </summary>
        /// <param name="file">File from which document will be initialized.</param>
        protected override void InitDocument(PdfFile file)
        {
            // Base initialization runs first. Pages are then created before the outline, form,
            // link resolution and named destinations, which all look pages up.
            base.InitDocument(file);

            this.securityHandler = file.SecurityHandler;

            // A null filter is replaced by new PdfDocumentFeatures(true) for this method only. The
            // field stays null, which Save checks later.
            PdfDocumentFeatures features = this.documentFeatures ?? new PdfDocumentFeatures(true);

            // fix for pdf files that includes perms dictionary without any modifications
            file.Catalog[PdfNames.Perms] = null;

            // Page graphics, annotations and form fields are passed to the page collection, so one
            // filter controls both document and page-level loading.
            if (features.EnablePages)
            {
                this.pages = new PdfPageCollection(this, features.EnablePageGraphics, features.EnablePageAnnotations, features.EnableDocumentFormFields);
            }

            // Version extension, page labels, actions, output intents, optional content and
            // document information load whatever the filter says.
            this.LoadVersionExtension();

            if (features.EnableDocumentOutline)
            {
                this.LoadOutline();
            }

            if (features.EnablePages && features.EnableDocumentFormFields)
            {
                // The form is built only after the page collection exists.
                this.LoadForm(file.Catalog);
            }

            if (features.EnablePages && features.EnablePageAnnotations)
            {
                // Link targets can only be bound to PdfPage objects when both pages and their
                // annotations are loaded.
                this.ResolveLinkDestinations();
            }

            if (features.EnableDocumentFileAttachments)
            {
                this.LoadFileAttachments();
            }

            if (features.EnableDocumentNamedDestinations)
            {
                this.LoadNamedDestinations();
            }

            if (features.EnableDocumentJavaScriptFragments)
            {
                this.LoadJavaScriptBlocks();
            }

            // LoadOptionalContentProperties runs after pages, so it can attach groups to each
            // page.
            this.LoadPageLabelingRanges();
            this.LoadActions();
            this.LoadOutputIntents();
            this.LoadOptionalContentProperties();
            this.LoadDocumentInformation();

            // DSS
            PdfCosDictionary dss = this.pdfFile.Catalog[PdfNames.DSS] as PdfCosDictionary;
            // A DSS dictionary in the catalog is wrapped as documentSecurityStore. Without one,
            // that field is not touched here.
            if (dss != null)
            {
                this.documentSecurityStore = new PdfDocumentSecurityStore(dss);
            }

            // Clearing the flag after loading means the catalog edits made while loading, such as
            // removing Perms, adding the empty Outlines dictionary or resetting AF, leave it
            // false.
            this.pdfFile.Catalog.IsModified = false;

            // With no feature filter a full rewrite is done and this stays 1. With a filter, Save
            // passes the loaded value to SaveIncremental instead of Save.
            this.initLogTime = 1;
            // For example, a parsed file with 120 xref entries stores 120 here.
            if (this.documentFeatures != null)
            {
                this.initLogTime = this.pdfFile.Parser.XrefEntryCount;
            }

            // always fill objects even if documentFeatures is null
            if (this.pdfFile.Parser != null)
            {
                // One slot per xref entry, so GetCosObjectCount equals the xref entry count even
                // when some slots stay null.
                this.objects = new PdfCosObject[this.pdfFile.Parser.XrefEntries.Length];
                for (int i = 0; i < this.objects.Length; i++)
                {
                    if (this.pdfFile.Parser.XrefEntries[i] != null)
                    {
                        this.objects[i] = this.pdfFile.Parser.XrefEntries[i].LoadedObject;
                    }
                }
            }
        }

        /// <summary>
        /// Only the ADBE entry of Extensions is wrapped. Entries from other developers are not
        /// read.
        /// </summary>
        private void LoadVersionExtension()
        {
            PdfCosDictionary extensions = this.File.Catalog[PdfNames.Extensions] as PdfCosDictionary;
            if (extensions != null)
            {
                PdfCosDictionary extensionsAdobeExtension1 = extensions[PdfNames.ADBE] as PdfCosDictionary;
                if (extensionsAdobeExtension1 != null)
                {
                    this.versionExtension = new PdfVersionExtension(extensionsAdobeExtension1);
                }
            }
        }

        /// <summary>
        /// Loads each page's annotations and binds link targets to PdfPage objects. For a GoTo
        /// action with a non-named destination, or otherwise a direct destination on the link
        /// itself, the first array element (the page dictionary) is mapped to a page index through
        /// RebuildBookmark and the page at that index is assigned. An index of -1, or one at or
        /// past the page count, is ignored.
        /// </summary>
        private void ResolveLinkDestinations()
        {
            // resolve page references
            for (int i = 0; i < this.pages.Count; i++)
            {
                this.pages[i].LoadAnnotations();

                PdfAnnotationCollection annots = this.pages[i].Annotations;
                for (int j = 0; j < annots.Count; j++)
                {
                    PdfLinkAnnotation link = annots[j] as PdfLinkAnnotation;
                    if (link != null)
                    {
                        PdfGoToAction action = link.Action as PdfGoToAction;
                        // The else branch also runs when the action is not a GoTo, or has a named
                        // or missing destination, so in those cases the link's own destination is
                        // tried instead.
                        if (action != null && action.Destination != null && action.Destination.Type != PdfDestinationType.NamedDestination)
                        {
                            PdfCosDictionary cosPage = action.Destination.CosArray[0] as PdfCosDictionary;
                            if (cosPage != null)
                            {
                                // For example, with 4 pages, an index of 2 binds the destination
                                // to Pages[2], while 4 or -1 leaves it unbound.
                                int index = this.pages.RebuildBookmark(cosPage);
                                if (index != -1 && index < this.pages.Count)
                                {
                                    (action.Destination as PdfPageDirectDestination).Page = this.pages[index];
                                }
                            }
                        }
                        else
                        {
                            PdfPageDirectDestination destination = link.Destination as PdfPageDirectDestination;
                            if (destination != null)
                            {
                                PdfCosDictionary cosPage = destination.CosArray[0] as PdfCosDictionary;
                                if (cosPage != null)
                                {
                                    int index = this.pages.RebuildBookmark(cosPage);
                                    if (index != -1 && index < this.pages.Count)
                                    {
                                        destination.Page = this.pages[index];
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void LoadOutline()
        {
            this.outline = new PdfOutlineItemCollection(null);
            // The collection receives a reference to this document through UncheckDirectory.
            this.outline.UncheckDirectory = this;

            PdfCosDictionary documentOutline = this.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
            if (documentOutline != null)
            {
                PdfCosDictionary firstOutlineItem = documentOutline[PdfNames.First] as PdfCosDictionary;

                this.LoadOutlineItems(firstOutlineItem, this.outline);

                // The outline dictionary's flag is cleared after loading, so reading the tree
                // leaves it unmodified.
                documentOutline.IsModified = false;
            }
            else
            {
                // Without an outline, an Outlines dictionary with Type, Count 0 and the
                // "/Source:MIVOZA.Pdf" marker is installed in the catalog. RemoveEmptyOutline
                // removes it at save time if no items were added.
                documentOutline = new PdfCosDictionaryContainer();
                documentOutline[PdfNames.Type] = PdfNames.Outlines;
                documentOutline[PdfNames.Count] = new PdfCosNumber(0);
                documentOutline["/Source:MIVOZA.Pdf"] = new PdfCosBoolean(true);
                documentOutline.IsModified = false;

                this.File.Catalog[PdfNames.Outlines] = documentOutline;
            }
        }

        /// <summary>
        /// Walks one sibling chain through Next from node, adding one item per dictionary and
        /// recursing into each item's First chain. CopyMemory is set on this level's collection
        /// only while its own chain is loaded.
        /// </summary>
        private void LoadOutlineItems(PdfCosDictionary node, PdfOutlineItemCollection items)
        {
            items.CopyMemory = true;

            while (node != null)
            {
                // Next is read before the item is built and its children are loaded, and node
                // advances to it at the end. A missing or non-dictionary Next ends the chain.
                PdfCosDictionary next = node[PdfNames.Next] as PdfCosDictionary;

                PdfOutlineItem item = new PdfOutlineItem(node);

                items.Add(item);

                // When InsertMethod is set, IsModified on its dictionary is cleared after each
                // Add.
                if (items.InsertMethod != null)
                {
                    items.InsertMethod.Dictionary.IsModified = false;
                }

                // resolve page reference
                PdfPageDirectDestination destination = item.Destination as PdfPageDirectDestination;
                // The page dictionary in the destination's first element is compared by reference
                // with each page's ContentStreamContainer. The first match is assigned, and
                // without a match Page stays unset.
                if (destination != null)
                {
                    PdfCosDictionary page = destination.CosArray[0] as PdfCosDictionary;
                    if (page != null)
                    {
                        // destination is refering to page
                        for (int i = 0; i < this.Pages.Count; i++)
                        {
                            if (page == this.Pages[i].ContentStreamContainer)
                            {
                                destination.Page = this.Pages[i];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // action destination
                    PdfGoToAction ad = item.Action as PdfGoToAction;
                    if (ad != null)
                    {
                        // action destination
                        destination = ad.Destination as PdfPageDirectDestination;
                        if (destination != null)
                        {
                            PdfCosDictionary page = destination.CosArray[0] as PdfCosDictionary;
                            if (page != null)
                            {
                                // destination is refering to page
                                for (int i = 0; i < this.Pages.Count; i++)
                                {
                                    if (page == this.Pages[i].ContentStreamContainer)
                                    {
                                        destination.Page = this.Pages[i];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Children are loaded before node advances, so the tree is built depth-first in
                // document order.
                this.LoadOutlineItems(node[PdfNames.First] as PdfCosDictionary, item.Items);

                node = next;

                // The item's flag is cleared last, after Add, destination binding and child
                // loading.
                item.Dictionary.IsModified = false;
            }

            items.CopyMemory = false;
        }

        private void LoadForm(PdfCosDictionary documentCatalog)
        {
            this.form = new PdfForm(this, documentCatalog);
            this.form.BuildFieldTree(); // this should be called after page initialization
        }

        private void LoadActions()
        {
            // OpenAction is read only when it is a dictionary. An OpenAction given as a
            // destination array leaves openAction null.
            PdfCosDictionary documentOpenAction = this.File.Catalog[PdfNames.OpenAction] as PdfCosDictionary;
            if (documentOpenAction != null)
            {
                this.openAction = PdfAction.CreateAction(documentOpenAction);
            }

            // Each AA entry is turned into an action and cast to a JavaScript action. An entry of
            // another action type yields null for that field.
            PdfCosDictionary documentAdditionalActions = this.File.Catalog[PdfNames.AA] as PdfCosDictionary;
            if (documentAdditionalActions != null)
            {
                PdfCosDictionary documentBeforeClose = documentAdditionalActions[PdfNames.WC] as PdfCosDictionary;
                if (documentBeforeClose != null)
                {
                    this.beforeCloseAction = PdfAction.CreateAction(documentBeforeClose) as PdfJavaScriptAction;
                }

                PdfCosDictionary documentBeforeSave = documentAdditionalActions[PdfNames.WS] as PdfCosDictionary;
                if (documentBeforeSave != null)
                {
                    this.beforeSaveAction = PdfAction.CreateAction(documentBeforeSave) as PdfJavaScriptAction;
                }

                PdfCosDictionary documentAfterSave = documentAdditionalActions[PdfNames.DS] as PdfCosDictionary;
                if (documentAfterSave != null)
                {
                    this.afterSaveAction = PdfAction.CreateAction(documentAfterSave) as PdfJavaScriptAction;
                }

                PdfCosDictionary documentBeforePrint = documentAdditionalActions[PdfNames.WP] as PdfCosDictionary;
                if (documentBeforePrint != null)
                {
                    this.beforePrintAction = PdfAction.CreateAction(documentBeforePrint) as PdfJavaScriptAction;
                }

                PdfCosDictionary documentAfterPrint = documentAdditionalActions[PdfNames.DP] as PdfCosDictionary;
                if (documentAfterPrint != null)
                {
                    this.afterPrintAction = PdfAction.CreateAction(documentAfterPrint) as PdfJavaScriptAction;
                }
            }
        }

        /// <summary>
        /// Besides Info, this also wraps the catalog ViewerPreferences dictionary and the Metadata
        /// stream when present. Each wrapper is built over the existing object.
        /// </summary>
        private void LoadDocumentInformation()
        {
            if (this.File.Info != null)
            {
                this.documentInformation = new PdfDocumentInformation(this.File.Info);
            }

            PdfCosDictionary catalogViewerPreferences = this.File.Catalog[PdfNames.ViewerPreferences] as PdfCosDictionary;
            if (catalogViewerPreferences != null)
            {
                this.viewerPreferences = new PdfViewerPreferences(catalogViewerPreferences);
            }

            PdfCosStream metadata = this.File.Catalog[PdfNames.Metadata] as PdfCosStream;
            if (metadata != null)
            {
                this.xmpMetadata = new PdfXmpMetadata(metadata);
            }
        }

        private void LoadJavaScriptBlocks()
        {
            this.javaScriptBlocks = new PdfJavaScriptBlockCollection(this.pdfFile.Catalog);
        }

        /// <summary>
        /// Loads the named destinations from the catalog, then binds each page-direct destination
        /// whose first element is a page container to a PdfPage. The page index comes from the
        /// parser, looked up by the container's loaded object number.
        /// </summary>
        private void LoadNamedDestinations()
        {
            this.namedDestinations = new PdfNamedDestinationCollection(this.pdfFile.Catalog, false);

            // if we are opening/importing, we must rebuild page destinations
            for (int i = 0; i < this.namedDestinations.Count; i++)
            {
                // Only page-direct destinations are bound. A negative index or a document without
                // pages leaves the destination unbound.
                PdfPageDirectDestination pageDirectDestination = this.namedDestinations[i].Destination as PdfPageDirectDestination;
                if (pageDirectDestination != null)
                {
                    PdfCosDictionaryContainer cosPage = pageDirectDestination.CosArray[0] as PdfCosDictionaryContainer;
                    if (cosPage != null)
                    {
                        int pageIndex = this.pdfFile.Parser.GetPageIndex(cosPage.LoadedObjectNumber);
                        if (pageIndex >= 0 && this.pages != null)
                        {
                            pageDirectDestination.Page = this.pages[pageIndex];
                        }
                    }
                }
            }
        }

        private void LoadFileAttachments()
        {
            // The catalog AF entry is replaced with a new empty array before the collection is
            // built, so any AF array the file held is discarded.
            this.pdfFile.Catalog["/AF"] = new PdfCosArray();

            this.fileAttachments = new PdfDocumentFileAttachmentCollection(this.pdfFile.Catalog);
        }

        private void LoadOutputIntents()
        {
            PdfCosArray docOutputIntents = this.File.Catalog[PdfNames.OutputIntents] as PdfCosArray;
            if (docOutputIntents != null)
            {
                this.outputIntents = new PdfOutputIntentCollection(docOutputIntents);
            }
        }

        /// <summary>
        /// For each page whose Resources has a Properties dictionary, every property dictionary
        /// typed /OCG is mapped to its group in GroupList and added to the page's
        /// OptionalContentGroups.
        /// </summary>
        private void LoadOptionalContentProperties()
        {
            PdfCosDictionary optionalContentProperties = this.pdfFile.Catalog[PdfNames.OCProperties] as PdfCosDictionary;
            if (optionalContentProperties != null)
            {
                this.optionalContentProperties = new PdfOptionalContentProperties(optionalContentProperties);

                for (int i = 0; this.pages != null && i < this.pages.Count; i++)
                {
                    PdfCosDictionary pageResources = this.pages[i].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
                    if (pageResources != null)
                    {
                        PdfCosDictionary pageResourcesProperties = pageResources[PdfNames.Properties] as PdfCosDictionary;
                        if (pageResourcesProperties != null)
                        {
                            // AllowAddRemoveItem is switched on only around these additions and
                            // switched off again afterwards.
                            this.pages[i].OptionalContentGroups.AllowAddRemoveItem = true;
                            // add all optional content groups
                            string[] propertyKeys = pageResourcesProperties.Keys;
                            foreach (string propertyName in propertyKeys)
                            {
                                PdfCosDictionary pageResourcesProperty = pageResourcesProperties[propertyName] as PdfCosDictionary;
                                if (pageResourcesProperty != null)
                                {
                                    string type = pageResourcesProperty.GetKeyValueAsString(PdfNames.Type, "");
                                    // Property entries of other types, or OCGs with no matching
                                    // group in GroupList, are skipped.
                                    if (type == "/OCG")
                                    {
                                        PdfOptionalContentGroup optionalContentGroup = this.optionalContentProperties.GroupList.GetOptionalContentGroupForCosObject(pageResourcesProperty);
                                        if (optionalContentGroup != null)
                                        {
                                            this.pages[i].OptionalContentGroups.Add(optionalContentGroup);
                                        }
                                    }
                                }
                            }

                            this.pages[i].OptionalContentGroups.AllowAddRemoveItem = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Built over the catalog whatever the feature filter says, so the collection always
        /// exists.
        /// </summary>
        private void LoadPageLabelingRanges()
        {
            this.pageLabelingRanges = new PdfPageLabelingRangeCollection(this.pdfFile.Catalog);
        }
        #endregion

        /// <summary>
        /// Called by Save and EndSave after catalog preparation and before writing. The body is
        /// empty.
        /// </summary>
        private void OnBeforeSave()
        {
        }

        /// <summary>
        /// Called after writing with the output stream. The body is empty.
        /// </summary>
        private void OnAfterSave(Stream stream)
        {
        }
    }
}
