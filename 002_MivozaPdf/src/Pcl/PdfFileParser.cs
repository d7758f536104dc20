using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
namespace Mivoza.Pdf.Pcl
{
    // Reads the cross-reference data of an existing pdf file and loads its objects on demand.
    internal class PdfFileParser
    {
        /// <summary>
        /// Every read in the class seeks this wrapper, and the object parser is built on the same
        /// instance, so a Seek here decides where the next parse begins and any nested load leaves
        /// the position somewhere else.
        /// </summary>
        private PdfCachedStream stream;
        /// <summary>
        /// Parses tokens and objects at the current position of the shared stream;
        /// LoadSecurityHandler gives it the handler created for decryption.
        /// </summary>
        private PdfObjectParser objectParser;
        /// <summary>
        /// Null until LoadSecurityHandler or CheckPassword sets a PdfNullSecurityHandler or a
        /// standard handler; the loaders pass this field to LoadObject for reading stream data.
        /// </summary>
        private PdfSecurityHandler securityHandler;
        /// <summary>
        /// The three bytes after the header marker found by ReadHeader, decoded as WinAnsi; stays
        /// null if the marker is not in the first 1024 bytes.
        /// </summary>
        private string pdfVersion;
        /// <summary>
        /// Offset parsed after the last startxref keyword, or -1 when FindStartXref finds none.
        /// </summary>
        private long xrefOffset;
        /// <summary>
        /// Becomes true as soon as one section of the chain is read as an xref stream and is never
        /// reset.
        /// </summary>
        private bool hasXrefStream;
        /// <summary>
        /// Trailer dictionaries converted to streams, in the order ReadXrefSection reads them, so
        /// trailers[0] belongs to the section startxref points at; RebuildCrossReference inserts at
        /// the front, so the last trailer it finds becomes trailers[0]. The loaders read /Root,
        /// /Info, /Encrypt and /ID from trailers[0] only.
        /// </summary>
        private List<PdfCosStream> trailers;
        /// <summary>
        /// Set by LoadCatalog or LoadCatalogFromTrailer; the page and name-tree loaders read from
        /// it and write resolved entries back into it.
        /// </summary>
        private PdfCatalog catalog;
        private PdfCosDictionary ocProperties;
        private PdfCosDictionaryContainer info;
        /// <summary>
        /// Indexed by object number; a null slot means no entry was found for that number. Slots
        /// are only filled while still null, and each entry's LoadedObject is the cache LoadObject
        /// consults first.
        /// </summary>
        private CrossReferenceEntry[] xrefEntries;
        /// <summary>
        /// Leaf page objects in tree order; LoadPageTreeKids may append whole kid arrays, but
        /// LoadPageTree clears the list before CollectPages refills it from the leaves.
        /// </summary>
        private List<PdfCosObject> pages;
        /// <summary>
        /// OriginalObjectNumber of each leaf page in the order found, so a list position is the
        /// zero-based page index GetPageIndex returns.
        /// </summary>
        private List<long> pageObjectNumbers;
        /// <summary>
        /// /Count of the pages root as read by LoadPagesRoot; it stays 0 until then, so every page
        /// index check fails before that call.
        /// </summary>
        private int pageCount;
        /// <summary>
        /// Scratch space shared by header reads, the tokenizer, object parsing and stream data
        /// reads; its contents only hold until the next read, including reads done inside nested
        /// LoadObject calls.
        /// </summary>
        private byte[] buffer = new byte[1024 * 1024];
        /// <summary>
        /// Offsets of xref sections already read; ReadXrefSection consults it so a /Prev or
        /// /XRefStm chain that loops back ends instead of recursing forever.
        /// </summary>
        private HashSet<long> readSections = new HashSet<long>();

        /// <summary>
        /// Only wraps the input and creates the parser and empty lists; nothing is read and
        /// xrefEntries stays null until LoadCrossReference or RebuildCrossReference runs.
        /// </summary>
        internal PdfFileParser(Stream stream)
        {
            this.stream = new PdfCachedStream(stream);
            this.objectParser = new PdfObjectParser(this.stream);
            this.trailers = new List<PdfCosStream>();
            this.pages = new List<PdfCosObject>();
            this.pageObjectNumbers = new List<long>();
        }

        /// <summary>
        /// Needs trailers[0]. The null handler is installed first so that the /Encrypt dictionary
        /// itself is loaded without decryption; when there is no /Encrypt reference or it does not
        /// load as a dictionary container, the null handler stays and the object parser is left
        /// unchanged.
        /// </summary>
        internal void LoadSecurityHandler(string password)
        {
            securityHandler = new PdfNullSecurityHandler();

            PdfCosIndirectReference prevEncrypt = trailers[0]["/Encrypt"] as PdfCosIndirectReference;
            if (prevEncrypt != null)
            {
                PdfCosDictionaryContainer encrypt = LoadObject(prevEncrypt, securityHandler) as PdfCosDictionaryContainer;
                if (encrypt != null)
                {
                    // Resolves references nested in the encryption dictionary before the handler
                    // reads its values; markAsNew is false, so object numbers are kept.
                    LoadReferencedObjects(encrypt, false);

                    // Without an /ID array the handler is created with a null file identifier.
                    byte[] id = null;
                    PdfCosArray prevID = trailers[0]["/ID"] as PdfCosArray;

                    if (prevID != null)
                    {
                        // Only the first string of the /ID array is used, as raw bytes.
                        id = ((PdfCosString)prevID[0]).BinaryValue;
                    }

                    securityHandler = PdfStandardSecurityHandler.CreateForDecryption(encrypt, id, password);
                    // From here on the object parser holds this handler, and the loaders pass the
                    // same field to LoadObject for stream data.
                    this.objectParser.SecurityHandler = securityHandler;
                }
            }
        }

        /// <summary>
        /// Returns true when the file has no loadable /Encrypt dictionary or when passwordType is
        /// neither 1 nor 2; type 1 checks the password as user password and type 2 as owner
        /// password, against the keys CreateFromDictionary derives. It replaces the securityHandler
        /// field but, unlike LoadSecurityHandler, does not give the new handler to the object
        /// parser.
        /// </summary>
        internal bool CheckPassword(string password, int passwordType)
        {
            bool b = true;

            securityHandler = new PdfNullSecurityHandler();

            PdfCosIndirectReference prevEncrypt = trailers[0]["/Encrypt"] as PdfCosIndirectReference;
            if (prevEncrypt != null)
            {
                PdfCosDictionaryContainer encrypt = LoadObject(prevEncrypt, securityHandler) as PdfCosDictionaryContainer;

                if (encrypt != null)
                {
                    LoadReferencedObjects(encrypt, false);

                    PdfCosArray prevID = trailers[0]["/ID"] as PdfCosArray;
                    byte[] id = ((PdfCosString)prevID[0]).BinaryValue;
                    byte[] userKey;
                    byte[] ownerKey;
                    byte[] userKeyValidationSalt;
                    byte[] encryptionKeySalt;
                    byte[] ownerEncryptionKey;

                    securityHandler = PdfStandardSecurityHandler.CreateFromDictionary(encrypt, id, password, out userKey, out ownerKey, out userKeyValidationSalt, out encryptionKeySalt, out ownerEncryptionKey);

                    // Any other passwordType keeps b at true.
                    switch (passwordType)
                    {
                        case 1:
                            b = ((PdfStandardSecurityHandler)securityHandler).CheckUserPassword(userKey, ownerKey);
                            break;
                        case 2:
                            b = ((PdfStandardSecurityHandler)securityHandler).CheckOwnerPassword(userKey, ownerKey);
                            break;
                    }

                }
            }

            return b;
        }

        /// <summary>
        /// Throws PdfInvalidDataException when /Root in trailers[0] is not an indirect reference or
        /// does not load as a dictionary container.
        /// </summary>
        internal void LoadCatalog()
        {
            PdfCosIndirectReference rootRef;
            rootRef = trailers[0][PdfNames.Root] as PdfCosIndirectReference;

            if (rootRef == null)
            {
                throw new PdfInvalidDataException("Root entry is missing in file trailer.");
            }

            PdfCosDictionaryContainer root = LoadObject(rootRef, securityHandler) as PdfCosDictionaryContainer;

            if (root == null)
            {
                throw new PdfInvalidDataException("Root object is missing in Pdf file.");
            }

            // The loaded number goes into both LoadedObjectNumber and OriginalObjectNumber so the
            // catalog still matches its slot.
            catalog = new PdfCatalog(root);
            catalog.LoadedObjectNumber = root.LoadedObjectNumber;
            catalog.OriginalObjectNumber = root.LoadedObjectNumber;

            // Replaces the cached container with the catalog, so any later LoadObject of the root
            // number returns this same PdfCatalog instead of the plain container it wraps.
            xrefEntries[root.LoadedObjectNumber].LoadedObject = catalog;
        }

        /// <summary>
        /// Resolves /OCProperties, then its /D configuration and the /ON, /OFF and /Locked arrays
        /// of that configuration, each given directly or by reference. A loaded /D, /ON, /OFF or
        /// /Locked is written back into its parent, but /OCProperties itself is only kept in the
        /// field, so the catalog still holds the reference. Missing entries and objects of another
        /// type are skipped without error.
        /// </summary>
        internal void LoadOCProperties()
        {
            ocProperties = catalog[PdfNames.OCProperties] as PdfCosDictionary;
            if (ocProperties == null)
            {
                var ocPropertiesRef = catalog[PdfNames.OCProperties] as PdfCosIndirectReference;
                if (ocPropertiesRef != null)
                {
                    ocProperties = LoadObject(ocPropertiesRef, securityHandler) as PdfCosDictionary;
                }
            }

            if (ocProperties != null)
            {
                PdfCosDictionary d = ocProperties[PdfNames.D] as PdfCosDictionary;
                if (d == null)
                {
                    var defaultConfigRef = ocProperties[PdfNames.D] as PdfCosIndirectReference;
                    if (defaultConfigRef != null)
                    {
                        d = LoadObject(defaultConfigRef, securityHandler) as PdfCosDictionary;
                        if (d != null)
                        {
                            // Written back so later readers of ocProperties see the dictionary,
                            // not the reference.
                            ocProperties[PdfNames.D] = d;
                        }
                    }
                }

                if (d != null)
                {
                    PdfCosArray on = d[PdfNames.ON] as PdfCosArray;
                    if (on == null)
                    {
                        var onRef = d[PdfNames.ON] as PdfCosIndirectReference;
                        if (onRef != null)
                        {
                            on = LoadObject(onRef, securityHandler) as PdfCosArray;
                            if (on != null)
                            {
                                d[PdfNames.ON] = on;
                            }
                        }
                    }

                    PdfCosArray off = d[PdfNames.OFF] as PdfCosArray;
                    if (off == null)
                    {
                        var offRef = d[PdfNames.OFF] as PdfCosIndirectReference;
                        if (offRef != null)
                        {
                            off = LoadObject(offRef, securityHandler) as PdfCosArray;
                            if (off != null)
                            {
                                d[PdfNames.OFF] = off;
                            }
                        }
                    }

                    PdfCosArray locked = d[PdfNames.Locked] as PdfCosArray;
                    if (locked == null)
                    {
                        var lockedRef = d[PdfNames.Locked] as PdfCosIndirectReference;
                        if (lockedRef != null)
                        {
                            locked = LoadObject(lockedRef, securityHandler) as PdfCosArray;
                            if (locked != null)
                            {
                                d[PdfNames.Locked] = locked;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only an indirect /Info is loaded; a direct dictionary in the trailer, or an object that
        /// is not a dictionary container, leaves info null.
        /// </summary>
        internal void LoadInfo()
        {
            PdfCosIndirectReference infoRef;
            infoRef = trailers[0][PdfNames.Info] as PdfCosIndirectReference;
            if (infoRef != null)
            {
                this.info = LoadObject(infoRef, securityHandler) as PdfCosDictionaryContainer;
            }
        }

        /// <summary>
        /// Needs catalog /Pages to be a dictionary already, as LoadPagesRoot leaves it. The first
        /// walk resolves kids and may append to pages; the list is then cleared so the second walk,
        /// CollectPages, alone decides its content and order.
        /// </summary>
        internal void LoadPageTree()
        {
            PdfCosDictionary node = catalog[PdfNames.Pages] as PdfCosDictionary;

            // need to add Parent entries for Pages Kids
            LoadPageTreeKids(node);

            // Drops whatever LoadPageTreeKids appended.
            pages.Clear();

            // need to check page node object numbers by original object numbers
            CollectPages(node);
        }

        /// <summary>
        /// Throws when /Pages is not an indirect reference or does not load as a dictionary or
        /// container. A plain dictionary is wrapped in a container numbered after the reference,
        /// and the result replaces the reference in the catalog, which FindPage, LoadPageTree and
        /// CollectPageObjectNumbers rely on when they cast catalog /Pages to a dictionary. The
        /// local named pages hides the field of the same name; the field list is not touched here.
        /// </summary>
        internal PdfCosDictionary LoadPagesRoot()
        {
            PdfCosIndirectReference catalogPagesRef = catalog[PdfNames.Pages] as PdfCosIndirectReference;
            if (catalogPagesRef == null)
            {
                throw new PdfInvalidDataException("Pages entry is missing in document catalog.");
            }

            PdfCosDictionaryContainer pages = null;

            PdfCosObject oPages = LoadObject(catalogPagesRef, securityHandler);
            if (oPages == null || (oPages.Type != PdfCosObjectType.Dictionary && oPages.Type != PdfCosObjectType.Cos))
            {
                throw new PdfInvalidDataException("Pages object is missing in Pdf file.");
            }

            if (oPages.Type == PdfCosObjectType.Dictionary)
            {
                pages = new PdfCosDictionaryContainer(((PdfCosDictionary)oPages));
                pages.LoadedObjectNumber = catalogPagesRef.ObjectNumber;
                pages.OriginalObjectNumber = catalogPagesRef.ObjectNumber;
            }
            else
            {
                pages = (PdfCosDictionaryContainer)oPages;
            }

            catalog[PdfNames.Pages] = pages;

            // check pages count
            if (pages[PdfNames.Count] != null && pages[PdfNames.Count].Type == PdfCosObjectType.IndirectReference)
            {
                // An indirect /Count is loaded and stored in place; for example /Count 12 0 R with
                // object 12 holding 5 becomes /Count 5 and pageCount 5.
                PdfCosObject count = LoadObject(pages[PdfNames.Count] as PdfCosIndirectReference, securityHandler);
                pages[PdfNames.Count] = count;
            }

            // A missing /Count gives 0, after which FindPage and the page loaders reject every
            // index.
            pageCount = pages.GetInt("/Count", 0);
            return pages;
        }


        /// <summary>
        /// Marks the node with a temporary /Visited key so a kid pointing back at an ancestor ends
        /// the recursion, and removes it at the end. A kid array whose length differs from the
        /// node's /Count is taken as holding intermediate nodes: each kid given by reference is
        /// loaded, replaced in the array and walked. An array whose length equals /Count is taken
        /// as the leaf pages and appended to pages as it stands.
        /// </summary>
        private void LoadPageTreeKids(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }

            node["/Visited"] = PdfCosNull.Instance; //to prevent load circular references
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                var oKids = node[PdfNames.Kids] as PdfCosIndirectReference;
                if (oKids != null)
                {
                    // A /Kids given by reference is loaded but not written back into the node.
                    kids = LoadObject(oKids, securityHandler) as PdfCosArray;
                }
            }

            int kidsCount = node.GetInt("/Count", 0);

            if (kids != null)
            {
                // Example: a node with /Count 3 and three kids appends them; a node with /Count 10
                // and two kids descends into both. A kid held directly rather than by reference is
                // not walked.
                if (kids.Length != kidsCount)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        var oChild = kids[i] as PdfCosIndirectReference;
                        if (oChild != null)
                        {
                            var child = LoadObject(oChild, securityHandler);
                            if (child != null)
                            {
                                kids[i] = child;
                                LoadPageTreeKids(child as PdfCosDictionaryContainer);
                            }
                        }
                    }

                    // Replacing references inside the array is loading, not editing, so the flag
                    // is cleared; the node gets the same treatment after /Visited is removed.
                    kids.IsModified = false;
                }
                else
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        pages.Add(kids[i]);
                    }
                }
            }

            node.RemoveKey("/Visited");
            node.IsModified = false;
        }

        /// <summary>
        /// Depth-first walk in kid order, so pages and pageObjectNumbers end up in page order. It
        /// uses the same /Visited marker as LoadPageTreeKids and replaces each node's /Parent
        /// reference and each kid reference with the loaded object. A node without a kid array
        /// counts as a page and must be a dictionary container, because its OriginalObjectNumber is
        /// recorded.
        /// </summary>
        private void CollectPages(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }

            node["/Visited"] = PdfCosNull.Instance; //to prevent load circular references

            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                var oKids = node[PdfNames.Kids] as PdfCosIndirectReference;
                if (oKids != null)
                {
                    kids = LoadObject(oKids, securityHandler) as PdfCosArray;
                }
            }

            var parentRef = node[PdfNames.Parent] as PdfCosIndirectReference;
            if (parentRef != null)
            {
                // Resolving /Parent here is what lets InheritResources and InheritAttribute follow
                // dictionary parents later.
                node[PdfNames.Parent] = LoadObject(parentRef, securityHandler);
            }

            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    var child = kids[i] as PdfCosDictionary;

                    if (child == null)
                    {
                        var oChild = kids[i] as PdfCosIndirectReference;
                        if (oChild != null)
                        {
                            child = LoadObject(oChild, securityHandler) as PdfCosDictionary;
                        }
                    }

                    if (child != null)
                    {
                        kids[i] = child;
                        CollectPages(child as PdfCosDictionaryContainer);
                    }
                    else
                    {
                        // A kid that does not load as a dictionary, such as a free or missing
                        // entry, is removed; i-- keeps the loop on the element that moved into its
                        // place.
                        kids.RemoveAt(i);
                        i--;

                        // Every ancestor's nonzero /Count drops by one, following /Parent as
                        // dictionary or reference. Example: a node with /Count 4 under a root with
                        // /Count 9 loses one broken kid, giving 3 and 8. The pageCount field is
                        // not changed here.
                        PdfCosDictionary par = node;

                        while (par != null)
                        {
                            int currCount = par.GetKeyValueAsInt(PdfNames.Count, 0);

                            if (currCount != 0)
                            {
                                currCount--;
                                par[PdfNames.Count] = new PdfCosNumber(currCount);
                            }

                            PdfCosDictionary next = par[PdfNames.Parent] as PdfCosDictionary;

                            if (next == null)
                            {
                                var oPar = par[PdfNames.Parent] as PdfCosIndirectReference;
                                if (oPar != null)
                                {
                                    next = LoadObject(oPar, securityHandler) as PdfCosDictionary;
                                }
                            }

                            par = next;
                        }
                    }
                }

                kids.IsModified = false;
            }
            else
            {
                // A node without kids is treated as a page.
                pages.Add(node);
                pageObjectNumbers.Add(((PdfCosDictionaryContainer)node).OriginalObjectNumber);
            }

            node.RemoveKey("/Visited");
            node.IsModified = false;
        }

        /// <summary>
        /// Starts at the catalog /Pages dictionary, so LoadPagesRoot must have run.
        /// </summary>
        internal void CollectPageObjectNumbers()
        {
            PdfCosDictionary node = catalog[PdfNames.Pages] as PdfCosDictionary;

            CollectPageObjectNumbersFrom(node);
        }

        /// <summary>
        /// Only the node passed in is handled here; its kids are walked by CollectPages, which also
        /// appends to pages, and only a node without kids is recorded here directly.
        /// </summary>
        private void CollectPageObjectNumbersFrom(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }

            node["/Visited"] = PdfCosNull.Instance; //to prevent load circular references
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                var oKids = node[PdfNames.Kids] as PdfCosIndirectReference;
                if (oKids != null)
                {
                    kids = LoadObject(oKids, securityHandler) as PdfCosArray;
                }
            }

            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    var child = kids[i] as PdfCosDictionary;
                    if (child == null)
                    {
                        var oChild = kids[i] as PdfCosIndirectReference;
                        if (oChild != null)
                        {
                            child = LoadObject(oChild, securityHandler) as PdfCosDictionary;
                        }
                    }

                    if (child != null)
                    {
                        kids[i] = child;
                        CollectPages(child as PdfCosDictionaryContainer);
                    }
                }

                kids.IsModified = false;
            }
            else
            {
                pageObjectNumbers.Add(((PdfCosDictionaryContainer)node).OriginalObjectNumber);
            }

            node.RemoveKey("/Visited");
            node.IsModified = false;
        }

        /// <summary>
        /// Walks the whole table in object-number order and loads every entry with no cached object
        /// yet. In-use entries are parsed at their offsets, compressed entries are unpacked from
        /// their object stream and free entries get the shared null object; entries of unknown type
        /// stay unloaded. Unlike LoadObject, dictionaries unpacked from object streams here are not
        /// wrapped in containers.
        /// </summary>
        internal void LoadAllObjects()
        {
            for (int i = 0; i < xrefEntries.Length; i++)
            {
                var me = xrefEntries[i];

                if (me != null && me.LoadedObject == null)
                {
                    switch (me.EntryType)
                    {
                        case 'n':
                            // seek to obj pos
                            this.stream.Seek(me.Offset, SeekOrigin.Begin);
                            // A stream whose /Length is a reference comes back from parsing
                            // without data; the block below reads it.
                            me.LoadedObject = this.objectParser.ReadIndirectObject(this.buffer);

                            PdfCosStream stream = me.LoadedObject as PdfCosStream;
                            // load encoded stream 
                            if (stream != null && stream.DataPosition > 0 && stream.InternalStream == null)
                            {
                                var length = stream[PdfNames.Length] as PdfCosIndirectReference;
                                if (length == null)
                                {
                                    // With a direct or missing /Length nothing more is read for
                                    // this entry.
                                    continue;
                                }

                                // Loading the length moves the shared stream, which is why it is
                                // sought back to DataPosition before the data is read.
                                PdfCosNumber strLength = LoadObject(length, securityHandler) as PdfCosNumber;
                                if (strLength == null)
                                {
                                    // If the length object is not a number, the size is taken as
                                    // width × height × 3 from the stream's /Width and /Height; 100
                                    // × 50 gives 15000 bytes, and missing keys give 0.
                                    int width = stream.GetKeyValueAsInt(PdfNames.Width, 0);
                                    int height = stream.GetKeyValueAsInt(PdfNames.Height, 0);
                                    strLength = new PdfCosNumber(width * height * 3);
                                }

                                if (strLength != null)
                                {
                                    this.stream.Seek(stream.DataPosition, SeekOrigin.Begin);
                                    stream.InternalStream = this.objectParser.ReadStreamData((int)strLength.Value, (int)stream.LoadedObjectNumber, (int)stream.GenerationNumber, securityHandler, buffer);
                                }
                            }
                            break;

                        case 'o':
                            // For a compressed entry the Offset field holds the object stream's
                            // number, which is loaded with generation 0.
                            PdfCosIndirectReference sRef = new PdfCosIndirectReference((int)me.Offset, 0);
                            var objStream = LoadObject(sRef, securityHandler) as PdfCosStream;
                            // Fills every slot whose entry names this object stream, so later
                            // compressed entries from the same stream find LoadedObject set and
                            // are skipped.
                            LoadObjectStream(objStream, i);
                            break;

                        case 'f':
                            me.LoadedObject = PdfCosNull.Instance;
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Looks key up in the catalog first and, if absent, in the /Names dictionary, loading
        /// /Names and writing it back when it is a reference. A referenced value is loaded and
        /// written back into the dictionary where it was found; a dictionary, container or array
        /// value then has everything it reaches loaded with object numbers kept. Example: /AcroForm
        /// 5 0 R in the catalog becomes the loaded object 5 with its nested references resolved.
        /// </summary>
        internal void LoadCatalogEntry(string key)
        {
            PdfCosDictionary parent = catalog; // Root dictionary
            PdfCosObject outputLength = parent[key];

            if (outputLength == null)
            {
                PdfCosDictionary names = parent[PdfNames.Names] as PdfCosDictionary;
                if (names == null)
                {
                    var namesRef = catalog[PdfNames.Names] as PdfCosIndirectReference;
                    if (namesRef != null)
                    {
                        names = LoadObject(namesRef, securityHandler) as PdfCosDictionary;
                        if (names != null)
                        {
                            catalog[PdfNames.Names] = names;
                        }
                    }
                }

                if (names != null)
                {
                    parent = names;
                    // Only consulted when the key is missing from the catalog.
                    outputLength = parent[key];
                }
            }
            if (outputLength != null && outputLength.Type == PdfCosObjectType.IndirectReference)
            {
                outputLength = LoadObject(outputLength as PdfCosIndirectReference, securityHandler);
            }

            if (outputLength != null)
            {
                parent[key] = outputLength;
                if (outputLength.Type == PdfCosObjectType.Cos ||
                    outputLength.Type == PdfCosObjectType.Dictionary ||
                    outputLength.Type == PdfCosObjectType.Array)
                {
                    LoadReferencedObjects(outputLength, false);
                }
            }
        }

        /// <summary>
        /// Resolves the page tree kids first, then loads /Outlines, direct or by reference, and
        /// everything it reaches with markAsNew true, which gives each container it pushes
        /// LoadedObjectNumber 0 and sets IsModified. Page and page-tree dictionaries reached
        /// through dictionary keys keep their references. The outline dictionary is returned but
        /// not written back into the catalog.
        /// </summary>
        internal PdfCosDictionary LoadOutlines()
        {
            LoadPageTreeKids(catalog[PdfNames.Pages] as PdfCosDictionary);

            PdfCosDictionary outlines = catalog[PdfNames.Outlines] as PdfCosDictionary;

            if (outlines == null)
            {
                var outlinesRef = catalog[PdfNames.Outlines] as PdfCosIndirectReference;
                if (outlinesRef != null)
                {
                    outlines = LoadObject(outlinesRef, securityHandler) as PdfCosDictionary;
                }
            }

            if (outlines != null)
            {
                LoadReferencedObjects(outlines, true);
            }

            return outlines;
        }

        /// <summary>
        /// Resolves the catalog's /Names dictionary, writing it back when loaded from a reference,
        /// then its /JavaScript entry, and loads everything that entry reaches with markAsNew true.
        /// LoadEmbeddedFiles and LoadDests follow the same steps for their own keys.
        /// </summary>
        internal void LoadJavaScript()
        {
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                var namesRef = catalog[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRef != null)
                {
                    names = LoadObject(namesRef, securityHandler) as PdfCosDictionary;
                    if (names != null)
                    {
                        catalog[PdfNames.Names] = names;
                    }
                }
            }

            if (names != null)
            {
                PdfCosDictionary javaScript = names[PdfNames.JavaScript] as PdfCosDictionary;

                if (javaScript == null)
                {
                    var jsRef = names[PdfNames.JavaScript] as PdfCosIndirectReference;
                    if (jsRef != null)
                    {
                        javaScript = LoadObject(jsRef, securityHandler) as PdfCosDictionary;
                    }
                }

                if (javaScript != null)
                {
                    // Stored back so the names dictionary holds the loaded tree instead of a
                    // reference.
                    names[PdfNames.JavaScript] = javaScript;
                    LoadReferencedObjects(javaScript, true);
                }
            }
        }

        /// <summary>
        /// Same steps as LoadJavaScript for the /EmbeddedFiles entry of /Names.
        /// </summary>
        internal void LoadEmbeddedFiles()
        {
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                var namesRef = catalog[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRef != null)
                {
                    names = LoadObject(namesRef, securityHandler) as PdfCosDictionary;
                    if (names != null)
                    {
                        catalog[PdfNames.Names] = names;
                    }
                }
            }

            if (names != null)
            {
                PdfCosDictionary embeddedFiles = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;

                if (embeddedFiles == null)
                {
                    var emlRef = names[PdfNames.EmbeddedFiles] as PdfCosIndirectReference;
                    if (emlRef != null)
                    {
                        embeddedFiles = LoadObject(emlRef, securityHandler) as PdfCosDictionary;
                    }
                }

                if (embeddedFiles != null)
                {
                    names[PdfNames.EmbeddedFiles] = embeddedFiles;
                    LoadReferencedObjects(embeddedFiles, true);
                }
            }
        }

        /// <summary>
        /// Same steps as LoadJavaScript for the /Dests entry of /Names.
        /// </summary>
        internal void LoadDests()
        {
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                var namesRef = catalog[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRef != null)
                {
                    names = LoadObject(namesRef, securityHandler) as PdfCosDictionary;
                    if (names != null)
                    {
                        catalog[PdfNames.Names] = names;
                    }
                }
            }

            if (names != null)
            {
                PdfCosDictionary dests = names[PdfNames.Dests] as PdfCosDictionary;

                if (dests == null)
                {
                    var destsRef = names[PdfNames.Dests] as PdfCosIndirectReference;
                    if (destsRef != null)
                    {
                        dests = LoadObject(destsRef, securityHandler) as PdfCosDictionary;
                    }
                }

                if (dests != null)
                {
                    names[PdfNames.Dests] = dests;
                    LoadReferencedObjects(dests, true);
                }
            }
        }

        /// <summary>
        /// Resolves the page's entries one level deep according to the flags and returns the
        /// dictionary FindPage found, changed in place. Keys are copied into an array first, so
        /// values written back during the loop do not disturb it. Any key without its own case,
        /// /Parent included, is replaced by its loaded object when it holds a reference.
        /// </summary>
        internal PdfCosDictionary LoadPageEntries(int pageIndex, bool loadAnnotations, bool loadContents)
        {
            if (pageIndex < 0 || pageIndex >= pageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = FindPage(pageIndex);
            string[] keys = page.Keys;

            foreach (string s in keys)
            {
                switch (s)
                {
                    case "/Annots":
                        if (!loadAnnotations)
                        {
                            continue;
                        }
                        // Loads the annotations and everything they reach, keeping object numbers.
                        LoadReferencedObjects(page[PdfNames.Annots], false);
                        break;

                    case "/Contents":
                        if (!loadContents)
                        {
                            continue;
                        }

                        PdfCosObject contents = page[PdfNames.Contents];
                        //we need stream as array to simplify rendering
                        if (contents.Type == PdfCosObjectType.IndirectReference)
                        {
                            PdfCosIndirectReference indRef = contents as PdfCosIndirectReference;
                            long c_id = indRef.ObjectNumber;
                            contents = LoadObject(indRef, this.securityHandler);
                            // When the referenced contents load as a container, the cache slot is
                            // emptied so the next LoadObject reads the object again from the file,
                            // and /Contents becomes a one-element array holding the original
                            // reference.
                            if (contents.Type == PdfCosObjectType.Cos)
                            {
                                xrefEntries[c_id].LoadedObject = null;
                                PdfCosArray contents_array = new PdfCosArray();
                                contents_array.Add(indRef);
                                page[PdfNames.Contents] = contents_array;
                            }
                        }

                        break;

                    case "/Resources":
                        PdfCosObject resources = page[PdfNames.Resources];
                        // Resources given by reference are loaded and written back; a reference
                        // that does not load leaves the entry as it was.
                        if (resources.Type == PdfCosObjectType.IndirectReference)
                        {
                            resources = LoadObject(resources as PdfCosIndirectReference, this.securityHandler);
                        }

                        if (resources == null)
                        {
                            continue;
                        }

                        page[PdfNames.Resources] = resources;

                        var res = resources as PdfCosDictionary;
                        // load resources refs
                        var font = res[PdfNames.Font] as PdfCosIndirectReference;
                        // Only the six resource categories themselves are resolved; individual
                        // fonts, images and other entries inside them stay references.
                        if (font != null)
                        {
                            res[PdfNames.Font] = LoadObject(font, this.securityHandler);
                        }

                        var xObject = res[PdfNames.XObject] as PdfCosIndirectReference;
                        if (xObject != null)
                        {
                            res[PdfNames.XObject] = LoadObject(xObject, this.securityHandler);
                        }

                        var colorSpace = res[PdfNames.ColorSpace] as PdfCosIndirectReference;
                        if (colorSpace != null)
                        {
                            res[PdfNames.ColorSpace] = LoadObject(colorSpace, this.securityHandler);
                        }

                        var pattern = res[PdfNames.Pattern] as PdfCosIndirectReference;
                        if (pattern != null)
                        {
                            res[PdfNames.Pattern] = LoadObject(pattern, this.securityHandler);
                        }

                        var shading = res[PdfNames.Shading] as PdfCosIndirectReference;
                        if (shading != null)
                        {
                            res[PdfNames.Shading] = LoadObject(shading, this.securityHandler);
                        }

                        var properties = res[PdfNames.Properties] as PdfCosIndirectReference;
                        if (properties != null)
                        {
                            res[PdfNames.Properties] = LoadObject(properties, this.securityHandler);
                        }

                        // Writing loaded values back is not an edit, so the resource and page
                        // flags are cleared.
                        res.IsModified = false;
                        break;

                    default:

                        PdfCosObject val = page[s];
                        if (val.Type == PdfCosObjectType.IndirectReference)
                        {
                            val = LoadObject(val as PdfCosIndirectReference, this.securityHandler);
                            page[s] = val;
                        }

                        break;
                }
            }

            page.IsModified = false;
            return page;
        }

        /// <summary>
        /// Returns the page found by index with inherited /Resources and page boxes filled in; with
        /// copyPage it returns a copy from PageDictionaryCopier that keeps the original's
        /// OriginalObjectNumber and has everything it reaches loaded with markAsNew true. For a
        /// copy without extendedLoad, loading runs against a per-entry copy of the table and the
        /// original array is put back before returning, so whatever LoadObject caches during the
        /// copy lands in the copied entries.
        /// </summary>
        internal PdfCosDictionary LoadPage(int pageIndex, bool copyPage, bool extendedLoad)
        {
            if (pageIndex < 0 || pageIndex >= pageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            // Kept so the table can be restored at the end.
            var bkpOffsets = xrefEntries;

            //copy merging offset
            if (copyPage && !extendedLoad)
            {
                var mergingOffsets = new CrossReferenceEntry[xrefEntries.Length];
                for (int i = 0; i < mergingOffsets.Length; i++)
                {
                    if (xrefEntries[i] != null)
                    {
                        // Uses the CrossReferenceEntry copy constructor; empty slots stay null.
                        mergingOffsets[i] = new CrossReferenceEntry(xrefEntries[i]);
                    }
                }

                xrefEntries = mergingOffsets;
            }

            PdfCosDictionary page = FindPage(pageIndex);

            // Runs before copying so the copy already carries the inherited resources.
            InheritResources(page);

            if (copyPage)
            {
                long origNum = ((PdfCosDictionaryContainer)page).OriginalObjectNumber;

                page = PageDictionaryCopier.CopyPage(page);

                ((PdfCosDictionaryContainer)page).OriginalObjectNumber = origNum;

                LoadReferencedObjects(page, true);
            }

            // Applied after any copy, so the boxes land on the returned dictionary. Example: a
            // page without /MediaBox under a node with /MediaBox [0 0 612 792] receives that
            // array.
            InheritAttribute(page, PdfNames.MediaBox);
            InheritAttribute(page, PdfNames.CropBox);
            InheritAttribute(page, PdfNames.TrimBox);
            InheritAttribute(page, PdfNames.BleedBox);
            InheritAttribute(page, PdfNames.ArtBox);

            xrefEntries = bkpOffsets;

            return page;
        }

        /// <summary>
        /// Only acts when the child lacks the key, and only one of the two loops can do anything: a
        /// /Parent still held as a reference drives the first, a /Parent already replaced by its
        /// dictionary, as CollectPages leaves it, drives the second. The first loop uses only
        /// cached objects and stops at a parent not yet loaded; the second also loads a value given
        /// by reference. A chain that switches between the two forms stops at the switch, and the
        /// first array found upward is stored on the child.
        /// </summary>
        private void InheritAttribute(PdfCosDictionary child, PdfCosName node)
        {
            if (child[node] == null)
            {
                PdfCosArray list = null;

                if (child[PdfNames.Parent] != null)
                {
                    var parRef = child[PdfNames.Parent] as PdfCosIndirectReference;

                    while (parRef != null)
                    {
                        // Uses the XrefEntries property, which during LoadPage's copy is the
                        // copied table.
                        var offEle = XrefEntries[parRef.ObjectNumber];

                        if (offEle == null)
                        {
                            break;
                        }

                        var offDict = offEle.LoadedObject as PdfCosDictionary;
                        if (offDict == null)
                        {
                            break;
                        }

                        // A value held by reference is not an array and is passed over here; the
                        // walk moves to the next ancestor.
                        list = offDict[node] as PdfCosArray;
                        if (list != null)
                        {
                            break;
                        }

                        parRef = offDict[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary pardict = child[PdfNames.Parent] as PdfCosDictionary;

                    while (pardict != null)
                    {
                        list = pardict[node] as PdfCosArray;

                        if (list == null)
                        {
                            var pRef = pardict[node] as PdfCosIndirectReference;
                            if (pRef != null)
                            {
                                var offEle = XrefEntries[pRef.ObjectNumber];

                                if (offEle == null)
                                {
                                    break;
                                }

                                if (offEle.LoadedObject == null)
                                {
                                    // Caches the loaded value in the slot; a value that is not an
                                    // array is cached as null and so is not inherited.
                                    offEle.LoadedObject = LoadObject(pRef, securityHandler) as PdfCosArray;
                                }

                                list = offEle.LoadedObject as PdfCosArray;
                            }
                        }

                        if (list != null)
                        {
                            break;
                        }

                        pardict = pardict[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (list != null)
                {
                    child[node] = list;
                }
            }
        }

        /// <summary>
        /// Same two-loop scheme as InheritAttribute for /Resources, but neither loop resolves a
        /// reference: an ancestor whose /Resources is a reference is passed over and the walk moves
        /// further up. The first dictionary found is stored on the child.
        /// </summary>
        private void InheritResources(PdfCosDictionary child)
        {
            if (child[PdfNames.Resources] == null)
            {
                PdfCosDictionary list = null;

                if (child[PdfNames.Parent] != null)
                {
                    var parRef = child[PdfNames.Parent] as PdfCosIndirectReference;

                    while (parRef != null)
                    {
                        var offEle = XrefEntries[parRef.ObjectNumber];

                        if (offEle == null)
                        {
                            break;
                        }

                        var offDict = offEle.LoadedObject as PdfCosDictionary;
                        if (offDict == null)
                        {
                            break;
                        }

                        list = offDict[PdfNames.Resources] as PdfCosDictionary;
                        if (list != null)
                        {
                            break;
                        }

                        parRef = offDict[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary pardict = child[PdfNames.Parent] as PdfCosDictionary;

                    while (pardict != null)
                    {
                        list = pardict[PdfNames.Resources] as PdfCosDictionary;

                        if (list != null)
                        {
                            break;
                        }

                        pardict = pardict[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (list != null)
                {
                    child[PdfNames.Resources] = list;
                }
            }
        }

        /// <summary>
        /// Inherits the two boxes onto the page itself, then builds a new dictionary holding only
        /// the page's boxes, /Rotate, /Contents and /Resources, and loads everything it reaches
        /// with markAsNew true. The returned dictionary has no /Parent, and its resources are the
        /// page's own, not inherited ones.
        /// </summary>
        internal PdfCosDictionary LoadPageForContent(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= pageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = FindPage(pageIndex);
            InheritAttribute(page, PdfNames.MediaBox);
            InheritAttribute(page, PdfNames.CropBox);

            PdfCosDictionary thumbnail = new PdfCosDictionary();

            thumbnail[PdfNames.MediaBox] = page[PdfNames.MediaBox];
            thumbnail[PdfNames.CropBox] = page[PdfNames.CropBox];
            thumbnail[PdfNames.Rotate] = page[PdfNames.Rotate];
            thumbnail[PdfNames.Contents] = page[PdfNames.Contents];
            thumbnail[PdfNames.Resources] = page[PdfNames.Resources];

            LoadReferencedObjects(thumbnail, true);

            InheritAttribute(thumbnail, PdfNames.MediaBox);
            InheritAttribute(thumbnail, PdfNames.CropBox);

            return thumbnail;
        }

        internal PdfObjectParser ObjectParser
        {
            get { return this.objectParser; }
        }

        internal PdfSecurityHandler SecurityHandler
        {
            get { return this.securityHandler; }
        }

        internal string PdfVersion
        {
            get { return this.pdfVersion; }
        }

        internal long XrefOffset
        {
            get { return this.xrefOffset; }
        }

        internal bool HasXrefStream
        {
            get { return this.hasXrefStream; }
        }

        internal PdfCatalog Catalog
        {
            get { return this.catalog; }
        }

        internal PdfCosDictionary OCProperties
        {
            get { return this.ocProperties; }
        }

        internal PdfCosDictionaryContainer Info
        {
            get { return this.info; }
        }

        /// <summary>
        /// Returns the live array, which LoadPage swaps for a copy while copying a page.
        /// </summary>
        internal CrossReferenceEntry[] XrefEntries
        {
            get { return this.xrefEntries; }
        }

        internal List<PdfCosObject> Pages
        {
            get { return this.pages; }
        }

        internal int PageCount
        {
            get { return this.pageCount; }
        }

        /// <summary>
        /// Needs a loaded table; xrefEntries is null before LoadCrossReference or
        /// RebuildCrossReference.
        /// </summary>
        internal long XrefEntryCount
        {
            get { return this.xrefEntries.Length; }
        }

        /// <summary>
        /// Returns true only if the header marker is found, a positive startxref offset exists, the
        /// whole /XRefStm and /Prev chain parses, and every in-use entry's offset lies inside the
        /// file. Example: in a 10,000-byte file, an entry at offset 12,000 makes the result false.
        /// On false the table may be partly filled; RebuildCrossReference is the scanning
        /// alternative.
        /// </summary>
        internal bool LoadCrossReference()
        {
            bool b = false;
            if (ReadHeader())
            {
                this.xrefOffset = FindStartXref();
                if (this.xrefOffset > 0 && ReadXrefSection(this.buffer, xrefOffset))
                {
                    b = true;
                    for (int i = 0; i < this.xrefEntries.Length; i++)
                    {
                        if (this.xrefEntries[i] != null)
                        {
                            if (this.xrefEntries[i].EntryType == 'n')
                            {
                                if (this.xrefEntries[i].Offset < 0 || this.xrefEntries[i].Offset >= this.stream.Length)
                                {
                                    b = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return b;
        }

        /// <summary>
        /// Grows xrefEntries to size, keeping existing entries, and never shrinks it; the first
        /// call allocates. Example: a 10-entry table grown to 25 copies the 10 into a new array of
        /// 25.
        /// </summary>
        private void EnsureXrefSize(long size)
        {
            // every object occupies at least one byte of the file, so no table can be larger than the file
            if (size < 0 || size > this.stream.Length + 1)
            {
                // Example: a 500-byte file announcing /Size 2000 throws here instead of
                // allocating.
                throw new PdfInvalidDataException(string.Format("Cross-reference size {0} is out of range (0..{1})", size, this.stream.Length + 1));
            }

            if (this.xrefEntries == null)
            {
                this.xrefEntries = new CrossReferenceEntry[size];
            }
            else
            {
                if (size > this.xrefEntries.Length)
                {
                    var pbn = new CrossReferenceEntry[size];
                    System.Array.Copy(this.xrefEntries, 0, pbn, 0, this.xrefEntries.Length);
                    this.xrefEntries = pbn;
                }
            }
        }

        /// <summary>
        /// Reads the first 1024 bytes into the shared buffer and searches them for the five-byte
        /// header marker, so bytes before the marker are tolerated. The version is the three bytes
        /// right after the marker.
        /// </summary>
        internal bool ReadHeader()
        {
            this.stream.Seek(0, SeekOrigin.Begin);
            this.stream.Read(this.buffer, 0, 1024);
            byte[] government = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D };

            int pos = PdfByteUtility.IndexOf(this.buffer, 0, government);
            if (pos >= 0)
            {
                this.pdfVersion = PdfWinAnsiEncoding.Instance.Decode(this.buffer, pos + 5, 3);
            }

            return pos >= 0 ? true : false;
        }

        /// <summary>
        /// Reads the last 4 KB, or the whole file if shorter, and scans backward for the keyword
        /// bytes in x, so the last occurrence in the file wins. It skips whitespace after the nine
        /// keyword bytes and parses the digit run as the offset; -1 means no keyword was found.
        /// Example: a 100,000-byte file is read from 95,904.
        /// </summary>
        internal long FindStartXref()
        {
            byte[] y = new byte[4 * 1024];
            long offset = -1;

            long pos = this.stream.Length < y.Length ? 0 : this.stream.Length - y.Length;
            this.stream.Seek(pos, SeekOrigin.Begin);
            int ch = this.stream.Read(y, 0, y.Length);
            if (ch > 0)
            {
                byte[] x = new byte[] { 0x73, 0x74, 0x61, 0x72, 0x74, 0x78, 0x72, 0x65, 0x66 };
                for (int id = ch - x.Length; id >= 0; id--)
                {
                    if (PdfByteUtility.AreEqual(y, id, x, 0, x.Length))
                    {
                        // Moves past the nine keyword bytes.
                        id = id + 9;
                        while (PdfByteUtility.IsWhitespace(y[id]) && id < ch)
                        {
                            id++;
                        }

                        int len = id;
                        while (y[id] >= '0' && y[id] <= '9' && id < ch)
                        {
                            id++;
                        }

                        offset = (long)PdfValueConverter.ParseNumber(y, len, id - len);
                        break;
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Reads one section and then, recursively, its /XRefStm and /Prev sections, so the section
        /// startxref names is read first and, since entries only fill empty slots, its entries win
        /// over older ones. A repeated offset returns true at once. Example: 9000 with /Prev 4000,
        /// and 4000 with /Prev 9000, reads two sections and stops.
        /// </summary>
        internal bool ReadXrefSection(byte[] buffer, long offset)
        {
            if (!this.readSections.Add(offset))
            {
                // section already read
                return true;
            }

            if (ReadXrefAt(buffer, offset))
            {
                // Captured before recursing because nested reads append more trailers; ReadXrefAt
                // has just appended this section's trailer as the last element.
                PdfCosStream prev = this.trailers[this.trailers.Count - 1];

                // /XRefStm is followed before /Prev, so its entries take precedence over those of
                // older sections.
                long pos = (long)prev.GetNumber("/XRefStm", -1);
                if (pos > 0)
                {
                    if (!ReadXrefSection(buffer, pos))
                    {
                        return false;
                    }
                }

                pos = (long)prev.GetNumber("/Prev", -1);
                if (pos > 0)
                {
                    if (!ReadXrefSection(buffer, pos))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Skips leading whitespace and steps back one byte so the parser starts on the first
        /// significant byte. An 'x' starts a classic table, a digit the object number of an xref
        /// stream object; anything else returns false.
        /// </summary>
        internal bool ReadXrefAt(byte[] buffer, long offset)
        {
            bool b = false;
            this.stream.Seek(offset, SeekOrigin.Begin);

            int val = this.stream.ReadByte();
            while (PdfByteUtility.IsWhitespace(val))
            {
                val = this.stream.ReadByte();
            }

            this.stream.Seek(-1, SeekOrigin.Current);

            if (val == 'x')
            {
                // load xref table
                b = ReadXrefTable(buffer);
            }
            else if (val >= '0' && val <= '9')
            {
                // load direct object
                b = ReadXrefStream(buffer);
            }

            return b;
        }

        /// <summary>
        /// Expects the keyword line, then any number of subsections, each a header of first object
        /// number and count followed by that many entries of offset, generation and type. The first
        /// token not starting with a digit must be the trailer keyword followed by a dictionary,
        /// which ends the table; any unexpected token returns false.
        /// </summary>
        private bool ReadXrefTable(byte[] buffer)
        {
            byte[] xref = new byte[] { (byte)'x', (byte)'r', (byte)'e', (byte)'f' };
            this.stream.ReadLine(buffer);

            // trim xref token
            if (PdfByteUtility.IndexOf(buffer, 0, xref) == -1)
            {
                return false;
            }

            int bytesRead;
            PdfTokenType valueRead;

            while (true)
            {
                this.objectParser.Tokenizer.SkipWhitespace();
                int ch = this.stream.Peek();

                if (ch >= '0' && ch <= '9')
                {
                    // reads xref segment
                    bytesRead = this.objectParser.Tokenizer.NextToken(buffer, out valueRead);
                    if (valueRead != PdfTokenType.Integer)
                    {
                        return false;
                    }

                    int startXref = (int)PdfValueConverter.ParseNumber(buffer, 0, bytesRead);

                    bytesRead = this.objectParser.Tokenizer.NextToken(buffer, out valueRead);
                    if (valueRead != PdfTokenType.Integer)
                    {
                        return false;
                    }

                    int xrefCount = (int)PdfValueConverter.ParseNumber(buffer, 0, bytesRead);

                    // Negative values are rejected; the long sum below cannot wrap, so start
                    // 2,000,000,000 with count 2,000,000,000 reaches EnsureXrefSize as
                    // 4,000,000,000 and throws there unless the file is that large.
                    if (startXref < 0 || xrefCount < 0)
                    {
                        return false;
                    }

                    EnsureXrefSize((long)startXref + xrefCount);

                    for (int i = startXref; i < startXref + xrefCount; i++)
                    {
                        bytesRead = this.objectParser.Tokenizer.NextToken(buffer, out valueRead);
                        if (valueRead != PdfTokenType.Integer)
                        {
                            return false;
                        }

                        long offset = (long)PdfValueConverter.ParseNumber(buffer, 0, bytesRead);
                        bytesRead = this.objectParser.Tokenizer.NextToken(buffer, out valueRead);
                        if (valueRead != PdfTokenType.Integer)
                        {
                            return false;
                        }

                        int objGen = (int)PdfValueConverter.ParseNumber(buffer, 0, bytesRead);

                        bytesRead = this.objectParser.Tokenizer.NextToken(buffer, out valueRead);
                        // The type is taken from the first byte of the third token.
                        char inUse = (char)buffer[0];

                        // An entry landing in slot 1 with the free-list head's values shifts the
                        // subsection down by one. Example: a subsection 1 4 whose first entry is
                        // 0000000000 65535 f stores that entry in slot 0; with startXref now 0 the
                        // loop continues at 1 and places the remaining three in slots 1 to 3.
                        if (offset == 0 && objGen == 65535 && inUse == 'f' && i == 1)
                        {
                            i = 0; // ignore first erroneous xref
                            startXref--;
                        }

                        // Slots already filled by a newer section keep their entry.
                        if (this.xrefEntries[i] == null)
                        {
                            this.xrefEntries[i] = new CrossReferenceEntry(offset, objGen, inUse);
                        }
                    }
                }
                else
                {
                    bytesRead = this.objectParser.Tokenizer.NextToken(buffer, out valueRead);
                    if (valueRead != PdfTokenType.Trailer)
                    {
                        return false;
                    }

                    bytesRead = this.objectParser.Tokenizer.NextToken(buffer, out valueRead);
                    if (valueRead != PdfTokenType.DictionaryStart)
                    {
                        return false;
                    }

                    PdfCosDictionary trailer = this.objectParser.ReadDictionary(buffer, 0, 0);
                    if (trailer == null)
                    {
                        return false;
                    }

                    // insert trailer to xref table
                    PdfCosStream stream = trailer.ToStream();
                    // Stored as a stream so table trailers and xref-stream trailers share one
                    // list; ReadXrefSection reads /XRefStm and /Prev from this last element.
                    this.trailers.Add(stream);
                    return true;
                }
            }
        }

        /// <summary>
        /// Parses the indirect object at the current position; if it is not a stream nothing is
        /// read and false is returned. The stream doubles as the trailer and is appended before its
        /// entries are read. Without /W the result is false; otherwise entries come from the /Index
        /// pairs or, without /Index, from 0 up to /Size, all read in sequence from one decoded data
        /// stream, and the result is that of the last subsection read.
        /// </summary>
        internal bool ReadXrefStream(byte[] buffer)
        {
            bool b = false;
            PdfCosStream stream = this.objectParser.ReadIndirectObject(buffer) as PdfCosStream;

            if (stream != null)
            {
                this.hasXrefStream = true;

                this.trailers.Add(stream);

                int size = stream.GetInt("/Size", 0);
                EnsureXrefSize(size);

                // Makes sure the stream's own object number has a slot even if /Size is too small.
                if (stream.LoadedObjectNumber >= this.xrefEntries.Length)
                {
                    EnsureXrefSize(stream.LoadedObjectNumber + 1);
                }

                PdfCosArray w = stream["/W"] as PdfCosArray;
                if (w != null)
                {
                    // Byte widths of the type, offset and generation fields.
                    int c0 = w.GetElementAsInt(0);
                    int c1 = w.GetElementAsInt(1);
                    int c2 = w.GetElementAsInt(2);

                    PdfBlockStream dataStream = stream.DecodedStream as PdfBlockStream;
                    PdfCosArray index = stream["/Index"] as PdfCosArray;
                    if (index == null)
                    {
                        b = ReadXrefStreamEntries(dataStream, 0, size, c0, c1, c2);
                    }
                    else
                    {
                        // Example: /Index [0 3 10 2] with /W [1 2 1] reads three 4-byte records
                        // for objects 0 to 2, then two for 10 and 11.
                        for (int i = 0; i < index.Length; i += 2)
                        {
                            int startXref = index.GetElementAsInt(i);
                            int count = index.GetElementAsInt(i + 1);
                            if (startXref < 0 || count < 0)
                            {
                                return false;
                            }

                            EnsureXrefSize((long)startXref + count);
                            b = ReadXrefStreamEntries(dataStream, startXref, count, c0, c1, c2);
                        }
                    }
                }
            }

            return b;
        }

        /// <summary>
        /// Assembles each field big-endian from its byte width; widths 1, 2, 1 over bytes 01 03 E8
        /// 00 give type 1, offset 1000 and generation 0, an in-use entry at 1000. The bytes of
        /// every record are consumed even when the slot is already filled, keeping the data aligned
        /// for the next record.
        /// </summary>
        internal bool ReadXrefStreamEntries(PdfBlockStream data, int firstObject, int count, int typeWidth, int offsetWidth, int generationWidth)
        {
            int j;
            int type = 0;
            int offset_2 = 0;
            int _gen = 0;

            for (int i = firstObject; i < firstObject + count; i++)
            {
                type = offset_2 = _gen = 0;

                for (j = 0; j < typeWidth; j++)
                {
                    type = (type << 8) + data.ReadByte();
                }

                for (j = 0; j < offsetWidth; j++)
                {
                    offset_2 = (offset_2 << 8) + data.ReadByte();
                }

                for (j = 0; j < generationWidth; j++)
                {
                    _gen = (_gen << 8) + data.ReadByte();
                }

                if (this.xrefEntries[i] == null)
                {
                    // A zero type width makes every entry type 1, and zero offset or generation
                    // widths give 0.
                    var tt = typeWidth != 0 ? type : 1;

                    char inUse;
                    switch (tt)
                    {
                        // For type 2 the offset field holds the containing object stream's number
                        // and the generation field the object's index in it, stored here as the
                        // entry's generation.
                        case 2:
                            // object in object streams
                            inUse = 'o';
                            break;
                        case 1:
                            // uncompressed object
                            inUse = 'n';
                            break;
                        case 0:
                            // free space
                            inUse = 'f';
                            break;
                        default:
                            // Unknown types get the zero character, which LoadObject and
                            // LoadAllObjects leave unloaded.
                            inUse = '\0';
                            break;
                    }

                    long offset = offsetWidth != 0 ? offset_2 : 0;
                    int gen = generationWidth != 0 ? _gen : 0;

                    this.xrefEntries[i] = new CrossReferenceEntry(offset, gen, inUse);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the cached object for the reference's object number, loading it on first use;
        /// the generation number is not consulted. Number 0, numbers outside the table and empty
        /// slots give null. The result is stored in the entry, and a null result leaves the entry
        /// to be tried again on the next call.
        /// </summary>
        internal PdfCosObject LoadObject(PdfCosIndirectReference reference, PdfSecurityHandler securityHandler)
        {
            PdfCosObject o = null;

            long num = reference.ObjectNumber;

            if (num > 0 && num < this.xrefEntries.Length)
            {
                var offset = this.xrefEntries[num];
                if (offset != null)
                {
                    o = offset.LoadedObject;
                    if (o == null)
                    {
                        switch (offset.EntryType)
                        {
                            case 'n':
                                //direct object
                                // seek to obj pos
                                this.stream.Seek(offset.Offset, SeekOrigin.Begin);
                                // Parsing starts at the entry's offset; a stream whose /Length is
                                // a reference comes back without data.
                                o = this.objectParser.ReadIndirectObject(this.buffer);

                                PdfCosStream stream = o as PdfCosStream;
                                // load encoded stream 
                                if (stream != null && stream.DataPosition > 0 && stream.InternalStream == null)
                                {
                                    var length = stream[PdfNames.Length] as PdfCosIndirectReference;
                                    if (length != null)
                                    {
                                        // Loading the length moves the shared stream and may
                                        // overwrite the shared buffer, so the stream is sought
                                        // back to DataPosition before its data is read with this
                                        // handler.
                                        PdfCosNumber strLength = LoadObject(length, securityHandler) as PdfCosNumber;
                                        if (strLength != null)
                                        {
                                            this.stream.Seek(stream.DataPosition, SeekOrigin.Begin);
                                            stream.InternalStream = this.objectParser.ReadStreamData((int)strLength.Value, (int)stream.LoadedObjectNumber, (int)stream.GenerationNumber, securityHandler, this.buffer);
                                        }
                                    }
                                }
                                break;

                            case 'o':
                                // compressed objects
                                PdfCosIndirectReference sRef = new PdfCosIndirectReference((int)offset.Offset, 0);
                                // Loads the containing object stream through this same method, so
                                // it is cached too.
                                var objStream = LoadObject(sRef, securityHandler) as PdfCosStream;

                                // sort out all objects in stm and their offsets
                                LoadObjectStream(objStream, (int)num);
                                // LoadObjectStream filled the slot if the entry names this object
                                // stream; otherwise it is still null.
                                o = this.xrefEntries[num].LoadedObject;

                                PdfCosDictionary oDict = o as PdfCosDictionary;
                                if (oDict != null)
                                {
                                    // Wrapping in a container carrying the object number lets code
                                    // that reads LoadedObjectNumber or OriginalObjectNumber, such
                                    // as LoadCatalog and CollectPages, handle compressed objects
                                    // too.
                                    PdfCosDictionaryContainer dictContainer = new PdfCosDictionaryContainer(oDict);
                                    dictContainer.LoadedObjectNumber = num;
                                    dictContainer.OriginalObjectNumber = num;
                                    this.xrefEntries[num].LoadedObject = dictContainer;
                                    o = dictContainer;
                                }

                                break;

                            case 'f':
                                // Free entries resolve to the shared null object rather than null,
                                // so they are cached.
                                o = PdfCosNull.Instance;
                                break;
                        }

                        offset.LoadedObject = o;
                    }
                }
            }

            return o;
        }

        /// <summary>
        /// Reads /N header pairs of object number and offset relative to /First with a separate
        /// parser over the decoded data, then parses each object at /First plus its offset.
        /// Example: /N 2, /First 12 and header 7 0 8 25 put object 7 at data offset 12 and object 8
        /// at 37. An object is cached only if its entry is compressed and names this stream, so an
        /// object redefined by a newer section keeps that entry.
        /// </summary>
        private void LoadObjectStream(PdfCosStream objectStream, int objectNumber)
        {
            int N = objectStream.GetInt("/N", 0);
            int first = objectStream.GetInt("/First", 0);

            // Throws when /N is negative or exceeds the table size, before any arrays are
            // allocated.
            if (N < 0 || N > this.xrefEntries.Length)
            {
                throw new PdfInvalidDataException(string.Format("Object count {0} is out of range (0..{1})", N, this.xrefEntries.Length));
            }

            int[] on = new int[N];
            int[] off = new int[N];

            PdfBlockStream stm = objectStream.DecodedStream as PdfBlockStream;
            PdfObjectParser newcop = new PdfObjectParser(stm);

            PdfTokenType od = PdfTokenType.Integer;

            for (int i = 0; i < N; i++)
            {
                int readbyte = newcop.Tokenizer.NextToken(this.buffer, out od);

                // A token that is not an integer leaves 0, which fails the range check below and
                // throws.
                if (od == PdfTokenType.Integer)
                {
                    on[i] = (int)PdfValueConverter.ParseNumber(this.buffer, 0, readbyte);
                }

                readbyte = newcop.Tokenizer.NextToken(this.buffer, out od);

                if (od == PdfTokenType.Integer)
                {
                    off[i] = (int)PdfValueConverter.ParseNumber(this.buffer, 0, readbyte);
                }
            }

            for (int i = 0; i < N; i++)
            {
                if (on[i] < 1 || on[i] >= this.xrefEntries.Length)
                {
                    throw new PdfInvalidDataException(string.Format("Object {0} is out of range (1..{1})", on[i], this.xrefEntries.Length - 1));
                }

                stm.Seek(first + off[i], SeekOrigin.Begin);

                // read object
                PdfCosObject roce = newcop.ReadObject(this.buffer, on[i]);

                // set object
                if (this.xrefEntries[on[i]].EntryType == 'o' && this.xrefEntries[on[i]].Offset == objectStream.LoadedObjectNumber)
                {
                    this.xrefEntries[on[i]].LoadedObject = roce;
                }
            }
        }

        /// <summary>
        /// Walks every object already cached and replaces each reference inside it, at any depth of
        /// direct dictionaries and arrays, with the loaded object, or with the shared null object
        /// when nothing loads. An object first loaded during the walk is itself walked only if its
        /// slot comes later in the loop.
        /// </summary>
        internal void ResolveAllReferences()
        {
            for (int i = 0; i < this.xrefEntries.Length; i++)
            {
                if (this.xrefEntries[i] != null && this.xrefEntries[i].LoadedObject != null)
                {
                    switch (this.xrefEntries[i].LoadedObject.Type)
                    {
                        case PdfCosObjectType.Cos:
                        case PdfCosObjectType.Dictionary:
                            ResolveDictionaryReferences(this.xrefEntries[i].LoadedObject as PdfCosDictionary);
                            break;

                        case PdfCosObjectType.Array:
                            ResolveArrayReferences(this.xrefEntries[i].LoadedObject as PdfCosArray);
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Resolved objects are written in place but not walked here; only nested direct
        /// dictionaries and arrays are walked recursively.
        /// </summary>
        private void ResolveDictionaryReferences(PdfCosDictionary dictionary)
        {
            string[] keys = dictionary.Keys;

            foreach (string s in keys)
            {
                switch (dictionary[s].Type)
                {
                    case PdfCosObjectType.IndirectReference:
                        PdfCosObject o = LoadObject(dictionary[s] as PdfCosIndirectReference, securityHandler);
                        if (o == null)
                        {
                            o = PdfCosNull.Instance;
                        }

                        dictionary[s] = o;
                        break;

                    case PdfCosObjectType.Dictionary:
                        ResolveDictionaryReferences(dictionary[s] as PdfCosDictionary);
                        break;

                    case PdfCosObjectType.Array:
                        ResolveArrayReferences(dictionary[s] as PdfCosArray);
                        break;

                    default:
                        break;
                }
            }
        }

        private void ResolveArrayReferences(PdfCosArray array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                switch (array[i].Type)
                {
                    case PdfCosObjectType.IndirectReference:
                        PdfCosObject o = LoadObject(array[i] as PdfCosIndirectReference, securityHandler);
                        if (o == null)
                        {
                            o = PdfCosNull.Instance;
                        }

                        array[i] = o;
                        break;

                    case PdfCosObjectType.Dictionary:
                        ResolveDictionaryReferences(array[i] as PdfCosDictionary);
                        break;

                    case PdfCosObjectType.Array:
                        ResolveArrayReferences(array[i] as PdfCosArray);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Zero-based position in pageObjectNumbers, or -1 when the number is not a collected page.
        /// </summary>
        internal int GetPageIndex(long objectNumber)
        {
            return this.pageObjectNumbers.IndexOf(objectNumber);
        }

        /// <summary>
        /// Descends from the catalog /Pages dictionary counting leaf pages in kid order; returns
        /// null if the tree does not reach the index.
        /// </summary>
        internal PdfCosDictionary FindPage(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= this.pageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = null;
            PdfCosDictionary root = catalog[PdfNames.Pages] as PdfCosDictionary;
            PdfCosArray parentStructure = new PdfCosArray();

            parentStructure.Add(root);

            int c = 0;

            page = FindPageInTree(root, pageIndex, ref c);

            return page;
        }

        /// <summary>
        /// pagesBefore counts the leaves passed so far. A node is a leaf when its /Type is /Page or
        /// it has no /Kids; a subtree whose /Count range excludes the index is skipped without
        /// loading its kids, and a leaf counts as 1. Example: root kids A (/Count 3) and B (/Count
        /// 2), index 4: A covers 0 to 2 and is skipped, B covers 3 to 4, its first leaf is 3 and is
        /// skipped, and its second is returned.
        /// </summary>
        private PdfCosDictionary FindPageInTree(PdfCosDictionary node, int pageIndex, ref int pagesBefore)
        {
            if (node.GetString("/Type", string.Empty) == "/Page" || node[PdfNames.Kids] == null)
            {
                if (pageIndex == pagesBefore)
                {
                    return node;
                }
            }

            // Relies on accurate /Count values, which CollectPages lowers when it drops broken
            // kids.
            int TotalCount = node.GetInt("/Count", 1);
            if (pageIndex >= pagesBefore && pageIndex < pagesBefore + TotalCount)
            {
                PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
                if (kids == null)
                {
                    var oKids = node[PdfNames.Kids] as PdfCosIndirectReference;
                    if (oKids != null)
                    {
                        kids = LoadObject(oKids, this.securityHandler) as PdfCosArray;
                    }
                }

                if (kids == null)
                {
                    return null;
                }

                PdfCosDictionary child = null;

                for (int i = 0; i < kids.Length; i++)
                {
                    child = kids[i] as PdfCosDictionary;

                    if (child == null)
                    {
                        var oChild = kids[i] as PdfCosIndirectReference;
                        if (oChild != null)
                        {
                            child = LoadObject(oChild, this.securityHandler) as PdfCosDictionary;
                        }
                    }

                    child = FindPageInTree(child, pageIndex, ref pagesBefore);
                    if (child != null)
                    {
                        return child;
                    }
                }
            }
            else
            {
                pagesBefore = pagesBefore + TotalCount;
            }

            return null;
        }

        /// <summary>
        /// Iterative depth-first walk with an explicit stack, loading every reference reachable
        /// from current and writing the loaded object into its dictionary key or array slot. /Page
        /// and /Pages containers reached through a dictionary key keep their reference and are not
        /// walked, so annotations or outlines do not pull in the page tree; in arrays only /Page
        /// containers keep the reference. Values that are already containers when visited are not
        /// pushed; only containers just loaded from a reference are descended.
        /// </summary>
        private void LoadReferencedObjects(PdfCosObject current, bool markAsNew)
        {
            Stack<PdfCosObject> path = new Stack<PdfCosObject>();
            path.Push(current);

            while (path.Count > 0)
            {
                current = path.Pop();
                switch (current.Type)
                {
                    case PdfCosObjectType.Cos:
                    case PdfCosObjectType.Dictionary:

                        if (current.Type == PdfCosObjectType.Cos)
                        {
                            // markAsNew resets the container's number to 0 and flags it as
                            // modified.
                            if (markAsNew)
                            {
                                ((PdfCosDictionaryContainer)current).LoadedObjectNumber = 0;
                                ((PdfCosDictionaryContainer)current).IsModified = true;
                            }
                        }

                        PdfCosDictionary syncObject = current as PdfCosDictionary;

                        string[] keys = syncObject.Keys;

                        for (int i = 0; i < keys.Length; i++)
                        {
                            current = syncObject[keys[i]];

                            PdfCosObjectType type = current.Type;

                            if (type == PdfCosObjectType.IndirectReference)
                            {
                                current = LoadObject(current as PdfCosIndirectReference, securityHandler);

                                if (current != null)
                                {
                                    // Remembered so a page or page-tree reference can be restored
                                    // after the lookup.
                                    PdfCosObject syncObjectAvailableRef = syncObject[keys[i]];

                                    type = current.Type;
                                    syncObject[keys[i]] = current;

                                    if (current.Type == PdfCosObjectType.Cos)
                                    {
                                        current = current as PdfCosDictionaryContainer;
                                        type = PdfCosObjectType.Dictionary;

                                        PdfCosDictionary syncObjectAvailableObject = current as PdfCosDictionary;
                                        string t = syncObjectAvailableObject.GetString("/Type", string.Empty);

                                        if (t == "/Page" || t == "/Pages")
                                        {
                                            // Setting type to IndirectReference keeps the page
                                            // node off the stack.
                                            type = PdfCosObjectType.IndirectReference;
                                            syncObject[keys[i]] = syncObjectAvailableRef;
                                        }
                                    }
                                }
                            }

                            if (type == PdfCosObjectType.Array || type == PdfCosObjectType.Dictionary)
                            {
                                path.Push(current);
                            }
                        }

                        syncObject.IsModified = false;
                        break;

                    case PdfCosObjectType.Array:
                        PdfCosArray syncObjectAvailableArray = current as PdfCosArray;

                        for (int i = 0; i < syncObjectAvailableArray.Length; i++)
                        {
                            current = syncObjectAvailableArray[i];

                            PdfCosObjectType type = current.Type;

                            if (type == PdfCosObjectType.IndirectReference)
                            {
                                current = LoadObject(current as PdfCosIndirectReference, securityHandler);

                                if (current != null)
                                {
                                    if (current.Type == PdfCosObjectType.Cos)
                                    {
                                        // In an array, a /Page container leaves the reference in
                                        // place and is not pushed; any other container replaces it
                                        // and is walked.
                                        if (((PdfCosDictionary)current).GetString("/Type", string.Empty) != "/Page")
                                        {
                                            syncObjectAvailableArray[i] = current;
                                            type = PdfCosObjectType.Dictionary;
                                        }
                                    }
                                    else
                                    {
                                        type = current.Type;
                                        syncObjectAvailableArray[i] = current;
                                    }
                                }
                            }

                            if (type == PdfCosObjectType.Array || type == PdfCosObjectType.Dictionary)
                            {
                                path.Push(current);
                            }
                        }

                        syncObjectAvailableArray.IsModified = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Scanning path: tokenizes the file from position to its end and records each object's
        /// number, generation and start offset from the number, generation, obj pattern, building
        /// trailers from /XRef stream dictionaries and from stand-alone dictionaries. Later
        /// definitions of a number overwrite earlier ones, slot 0 becomes the free-list head, and
        /// the result is always true.
        /// </summary>
        internal bool RebuildCrossReference(long position)
        {
            this.stream.Position = position;
            long pos = this.stream.Position;
            this.stream.Read(this.buffer, 0, 1024);
            this.stream.Position = pos;

            byte[] s = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D };

            int usno = PdfByteUtility.IndexOf(this.buffer, 0, s);

            // If the header marker appears in the first 1024 bytes, the scan starts 8 bytes after
            // it, past the marker and its three version bytes.
            if (usno >= 0)
            {
                this.stream.Position = pos + usno + 8;
            }

            PdfCosObject encrypt = null;
            PdfCosObject id = null;
            PdfCosObject root = null;
            PdfCosObject info = null;
            PdfCosObject prev = null;

            long offset = 0;
            long objNum = 0;
            long maxObj = 0;
            long prevGen = 0;
            long prevOffset = 0;
            long lastOffset = 0;
            List<long[]> entries = new List<long[]>();

            int val = 0;
            PdfTokenType errno;

            do
            {
                offset = this.stream.Position;

                val = this.objectParser.Tokenizer.NextToken(this.buffer, out errno);
                // Keeps the last two integers and the offset where each began: objNum takes the
                // previous integer and prevOffset its offset. Example: 12 0 obj starting at 500
                // gives objNum 12, generation 0 and offset 500 when obj arrives.
                if (errno == PdfTokenType.Integer)
                {
                    prevOffset = lastOffset;
                    objNum = prevGen;
                    lastOffset = offset;

                    prevGen = (int)PdfValueConverter.ParseNumber(this.buffer, 0, val);
                }

                if (errno == PdfTokenType.Obj)
                {
                    long[] entry = new long[] { objNum, prevGen, prevOffset };
                    entries.Add(entry);

                    if (objNum > maxObj)
                    {
                        maxObj = objNum;
                    }

                    // treat as trailer
                    PdfCosDictionary triler = ReadObjectDictionary(ref encrypt, ref id);
                    // ReadObjectDictionary consumes the object's dictionary and skips any stream
                    // data, so binary bytes are not tokenized as objects.
                    if (triler != null)
                    {
                        string type = triler.GetKeyValueAsString(PdfNames.Type, string.Empty);
                        // An xref stream dictionary becomes a trailer carrying the latest
                        // /Encrypt, /ID, /Root, /Info and /Prev seen so far and /Size maxObj + 1;
                        // inserting at 0 makes the last trailer found trailers[0].
                        if (type == "/XRef")
                        {
                            if (triler[PdfNames.Encrypt] != null)
                            {
                                encrypt = triler[PdfNames.Encrypt];
                            }

                            if (triler[PdfNames.ID] != null)
                            {
                                id = triler[PdfNames.ID];
                            }

                            if (triler[PdfNames.Root] != null)
                            {
                                root = triler[PdfNames.Root];
                            }

                            if (triler[PdfNames.Info] != null)
                            {
                                info = triler[PdfNames.Info];
                            }

                            if (triler[PdfNames.Prev] != null)
                            {
                                prev = triler[PdfNames.Prev];
                            }

                            PdfCosStream newTriler = new PdfCosStream();
                            newTriler[PdfNames.Size] = new PdfCosNumber(maxObj + 1);
                            newTriler[PdfNames.Root] = root;
                            newTriler[PdfNames.Encrypt] = encrypt;
                            newTriler[PdfNames.Info] = info;
                            newTriler[PdfNames.Prev] = prev;
                            newTriler[PdfNames.ID] = id;

                            this.trailers.Insert(0, newTriler);
                        }
                    }
                }

                // A dictionary not introduced by obj, such as one after the trailer keyword, is
                // turned into a trailer the same way.
                if (errno == PdfTokenType.DictionaryStart)
                {
                    PdfCosDictionary triler = this.objectParser.ReadDictionary(this.buffer, 0, 0);
                    if (triler[PdfNames.Encrypt] != null)
                    {
                        encrypt = triler[PdfNames.Encrypt];
                    }

                    if (triler[PdfNames.ID] != null)
                    {
                        id = triler[PdfNames.ID];
                    }

                    if (triler[PdfNames.Root] != null)
                    {
                        root = triler[PdfNames.Root];
                    }

                    if (triler[PdfNames.Info] != null)
                    {
                        info = triler[PdfNames.Info];
                    }

                    if (triler[PdfNames.Prev] != null)
                    {
                        prev = triler[PdfNames.Prev];
                    }

                    PdfCosStream newTriler = new PdfCosStream();
                    newTriler[PdfNames.Size] = new PdfCosNumber(maxObj + 1);
                    newTriler[PdfNames.Root] = root;
                    newTriler[PdfNames.Encrypt] = encrypt;
                    newTriler[PdfNames.Info] = info;
                    newTriler[PdfNames.Prev] = prev;
                    newTriler[PdfNames.ID] = id;

                    this.trailers.Insert(0, newTriler);
                }

                if (errno == PdfTokenType.Error)
                {
                    // An unreadable token advances one byte so the scan keeps moving.
                    this.stream.ReadByte();
                }
            }
            while (errno != PdfTokenType.EndOfFile);

            // maxObj + 1 slots, checked against the file length by EnsureXrefSize.
            EnsureXrefSize(maxObj + 1);

            for (int o = 0; o < entries.Count; o++)
            {
                long[] entry = entries[o];
                objNum = entry[0];
                prevGen = entry[1];
                prevOffset = entry[2];
                // Entries are applied in file order, so a later definition of the same number
                // overwrites an earlier one.
                this.xrefEntries[objNum] = new CrossReferenceEntry(prevOffset, (int)prevGen, 'n');
            }

            this.xrefEntries[0] = new CrossReferenceEntry(0, 65536, 'f');

            return true;
        }

        /// <summary>
        /// Reads the dictionary that follows obj, if any, records /Encrypt and /ID of an /XRef
        /// dictionary into the caller's variables, and advances past the object body to stream,
        /// endobj, an error or the end. For a stream it skips the end-of-line after the keyword and
        /// tries /Length; when the token there is not endstream it scans forward byte by byte
        /// instead. A dictionary that fails to parse throws.
        /// </summary>
        private PdfCosDictionary ReadObjectDictionary(ref PdfCosObject encrypt, ref PdfCosObject id)
        {
            PdfTokenType errno;
            long length = 0;
            long offset = 0;
            PdfCosDictionary dic = null;

            this.objectParser.Tokenizer.NextToken(this.buffer, out errno);

            if (errno == PdfTokenType.DictionaryStart)
            {
                dic = this.objectParser.ReadDictionary(this.buffer, 0, 0);

                if (dic == null)
                {
                    throw new PdfInvalidDataException("Cannot parse dictionary.");
                }
                else
                {
                    // register encrypt dict for later use
                    string type = dic.GetString("/Type", string.Empty);
                    if (type == "/XRef")
                    {
                        if (dic[PdfNames.Encrypt] != null)
                        {
                            encrypt = dic[PdfNames.Encrypt];
                        }

                        if (dic[PdfNames.ID] != null)
                        {
                            id = dic[PdfNames.ID];
                        }
                    }

                    length = dic.GetInt("/Length", 0);

                    // An indirect /Length becomes 1 so the check below runs and, unless endstream
                    // follows one byte in, falls back to scanning.
                    if (length == 0 && dic[PdfNames.Length] is PdfCosIndirectReference)
                    {
                        length++;
                    }
                }
            }

            while (errno != PdfTokenType.Stream && errno != PdfTokenType.EndObj &&
                    errno != PdfTokenType.Error && errno != PdfTokenType.EndOfFile)
            {
                this.objectParser.Tokenizer.NextToken(this.buffer, out errno);
            }

            if (errno == PdfTokenType.Stream)
            {
                // handle stream, we need to find endstream token
                int valch = this.stream.ReadByte();
                // One byte after the keyword is always consumed; a CR followed by LF consumes
                // both.
                if (valch == 0x0D)
                {
                    valch = this.stream.Peek();
                    if (valch == 0x0A)
                    {
                        this.stream.ReadByte();
                    }
                }

                offset = this.stream.Position;

                // seek for /Length property
                if (length > 0)
                {
                    this.stream.Position = offset + length;
                    this.objectParser.Tokenizer.NextToken(this.buffer, out errno);

                    if (errno != PdfTokenType.EndStream)
                    {
                        this.stream.Position = offset;

                        byte[] szEndstream = new byte[] { 0x65, 0x6E, 0x64, 0x73, 0x74, 0x72, 0x65, 0x61, 0x6D }; //endstream
                        byte[] szEndobj = new byte[] { 0x65, 0x6E, 0x64, 0x6F, 0x62, 0x6A }; // endobj

                        // The window is the shorter marker's length, six bytes, so both markers
                        // are compared only on their first six bytes.
                        int minLen = szEndobj.Length;

                        // read bytes 
                        this.stream.Read(this.buffer, 0, minLen);
                        // Each pass shifts the window by one byte; the loop ends at a match or at
                        // end of file, leaving the stream just past the matched bytes.
                        while ((!PdfByteUtility.AreEqual(this.buffer, 0, szEndstream, 0, minLen)) && (!PdfByteUtility.AreEqual(this.buffer, 0, szEndobj, 0, minLen)))
                        {
                            valch = this.stream.ReadByte();
                            if (valch == -1)
                            {
                                break;
                            }

                            // shift buffer by 1 character
                            for (int i = 0; i < minLen - 1; i++)
                            {
                                this.buffer[i] = this.buffer[i + 1];
                            }

                            this.buffer[minLen - 1] = (byte)valch;
                        }

                        length = this.stream.Position - offset - minLen;
                    }
                }
            }

            return dic;
        }

        /// <summary>
        /// Builds the catalog from trailers[0] /Root using only the cache, without LoadObject, so
        /// the root object must already be loaded, for example by LoadAllObjects. Unlike
        /// LoadCatalog it sets no object numbers and does not replace the cached object.
        /// </summary>
        internal void LoadCatalogFromTrailer()
        {
            PdfCosDictionary triler = this.trailers[0];
            PdfCosIndirectReference rootRef = triler[PdfNames.Root] as PdfCosIndirectReference;
            if (rootRef != null)
            {
                var cat = XrefEntries[rootRef.ObjectNumber];
                this.catalog = new PdfCatalog(cat.LoadedObject as PdfCosDictionary);
            }
        }
    }
}
