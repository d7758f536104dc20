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
        private PdfCachedStream syncObjectAvailable;
        private PdfObjectParser outputLength;
        private PdfSecurityHandler namesEnabled;
        private string parentFilter;
        private long values;
        private bool previousVariable;
        private List<PdfCosStream> outputMap;
        private PdfCatalog idHandle;
        private PdfCosDictionary versionInstance;
        private PdfCosDictionaryContainer colorSet;
        private CrossReferenceEntry[] childName;
        private List<PdfCosObject> previousOptions;
        private List<long> parentSession;
        private int valuesSet;
        private byte[] logInitialized = new byte[1024 * 1024];
        private HashSet<long> readSections = new HashSet<long>();

        internal PdfFileParser(Stream syncObjectAvailable)
        {
            this.syncObjectAvailable = new PdfCachedStream(syncObjectAvailable);
            this.outputLength = new PdfObjectParser(this.syncObjectAvailable);
            this.outputMap = new List<PdfCosStream>();
            this.previousOptions = new List<PdfCosObject>();
            this.parentSession = new List<long>();
        }

        internal void ProcessToolbar(string syncObjectAvailable)
        {
            namesEnabled = new PdfNullSecurityHandler();

            PdfCosIndirectReference prevEncrypt = outputMap[0]["/Encrypt"] as PdfCosIndirectReference;
            if (prevEncrypt != null)
            {
                PdfCosDictionaryContainer encrypt = GenerateMenu(prevEncrypt, namesEnabled) as PdfCosDictionaryContainer;
                if (encrypt != null)
                {
                    RegisterVector(encrypt, false);

                    byte[] id = null;
                    PdfCosArray prevID = outputMap[0]["/ID"] as PdfCosArray;

                    if (prevID != null)
                    {
                        id = ((PdfCosString)prevID[0]).BinaryValue;
                    }

                    namesEnabled = PdfStandardSecurityHandler.DetachAction(encrypt, id, syncObjectAvailable);
                    this.outputLength.SecurityHandler = namesEnabled;
                }
            }
        }

        internal bool ConnectConnection(string syncObjectAvailable, int outputLength)
        {
            bool b = true;

            namesEnabled = new PdfNullSecurityHandler();

            PdfCosIndirectReference prevEncrypt = outputMap[0]["/Encrypt"] as PdfCosIndirectReference;
            if (prevEncrypt != null)
            {
                PdfCosDictionaryContainer encrypt = GenerateMenu(prevEncrypt, namesEnabled) as PdfCosDictionaryContainer;

                if (encrypt != null)
                {
                    RegisterVector(encrypt, false);

                    PdfCosArray prevID = outputMap[0]["/ID"] as PdfCosArray;
                    byte[] id = ((PdfCosString)prevID[0]).BinaryValue;
                    byte[] userKey;
                    byte[] ownerKey;
                    byte[] userKeyValidationSalt;
                    byte[] encryptionKeySalt;
                    byte[] ownerEncryptionKey;

                    namesEnabled = PdfStandardSecurityHandler.SplitStub(encrypt, id, syncObjectAvailable, out userKey, out ownerKey, out userKeyValidationSalt, out encryptionKeySalt, out ownerEncryptionKey);

                    switch (outputLength)
                    {
                        case 1:
                            b = ((PdfStandardSecurityHandler)namesEnabled).AddDatabase(userKey, ownerKey);
                            break;
                        case 2:
                            b = ((PdfStandardSecurityHandler)namesEnabled).JoinAddin(userKey, ownerKey);
                            break;
                    }

                }
            }

            return b;
        }

        internal void BuildOutline()
        {
            PdfCosIndirectReference rootRef;
            rootRef = outputMap[0][PdfNames.Root] as PdfCosIndirectReference;

            if (rootRef == null)
            {
                throw new PdfInvalidDataException("Root entry is missing in file trailer.");
            }

            PdfCosDictionaryContainer root = GenerateMenu(rootRef, namesEnabled) as PdfCosDictionaryContainer;

            if (root == null)
            {
                throw new PdfInvalidDataException("Root object is missing in Pdf file.");
            }

            idHandle = new PdfCatalog(root);
            idHandle.OrderRegistry = root.OrderRegistry;
            idHandle.OriginalObjectNumber = root.OrderRegistry;

            childName[root.OrderRegistry].ListDirectory = idHandle;
        }

        internal void QuoteOptions()
        {
            versionInstance = idHandle[PdfNames.OCProperties] as PdfCosDictionary;
            if (versionInstance == null)
            {
                var ocPropertiesRef = idHandle[PdfNames.OCProperties] as PdfCosIndirectReference;
                if (ocPropertiesRef != null)
                {
                    versionInstance = GenerateMenu(ocPropertiesRef, namesEnabled) as PdfCosDictionary;
                }
            }

            if (versionInstance != null)
            {
                PdfCosDictionary d = versionInstance[PdfNames.D] as PdfCosDictionary;
                if (d == null)
                {
                    var defaultConfigRef = versionInstance[PdfNames.D] as PdfCosIndirectReference;
                    if (defaultConfigRef != null)
                    {
                        d = GenerateMenu(defaultConfigRef, namesEnabled) as PdfCosDictionary;
                        if (d != null)
                        {
                            versionInstance[PdfNames.D] = d;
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
                            on = GenerateMenu(onRef, namesEnabled) as PdfCosArray;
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
                            off = GenerateMenu(offRef, namesEnabled) as PdfCosArray;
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
                            locked = GenerateMenu(lockedRef, namesEnabled) as PdfCosArray;
                            if (locked != null)
                            {
                                d[PdfNames.Locked] = locked;
                            }
                        }
                    }
                }
            }
        }

        internal void ConnectResource()
        {
            PdfCosIndirectReference infoRef;
            infoRef = outputMap[0][PdfNames.Info] as PdfCosIndirectReference;
            if (infoRef != null)
            {
                this.colorSet = GenerateMenu(infoRef, namesEnabled) as PdfCosDictionaryContainer;
            }
        }

        internal void LoadDrive()
        {
            PdfCosDictionary node = idHandle[PdfNames.Pages] as PdfCosDictionary;

            // need to add Parent entries for Pages Kids
            JoinTreeNode(node);

            previousOptions.Clear();

            // need to check page node object numbers by original object numbers
            CleanIcon(node);
        }

        internal PdfCosDictionary CloneVector()
        {
            PdfCosIndirectReference catalogPagesRef = idHandle[PdfNames.Pages] as PdfCosIndirectReference;
            if (catalogPagesRef == null)
            {
                throw new PdfInvalidDataException("Pages entry is missing in document catalog.");
            }

            PdfCosDictionaryContainer pages = null;

            PdfCosObject oPages = GenerateMenu(catalogPagesRef, namesEnabled);
            if (oPages == null || (oPages.Type != PdfCosObjectType.Dictionary && oPages.Type != PdfCosObjectType.Cos))
            {
                throw new PdfInvalidDataException("Pages object is missing in Pdf file.");
            }

            if (oPages.Type == PdfCosObjectType.Dictionary)
            {
                pages = new PdfCosDictionaryContainer(((PdfCosDictionary)oPages));
                pages.OrderRegistry = catalogPagesRef.PrintCondition;
                pages.OriginalObjectNumber = catalogPagesRef.PrintCondition;
            }
            else
            {
                pages = (PdfCosDictionaryContainer)oPages;
            }

            idHandle[PdfNames.Pages] = pages;

            // check pages count
            if (pages[PdfNames.Count] != null && pages[PdfNames.Count].Type == PdfCosObjectType.IndirectReference)
            {
                PdfCosObject count = GenerateMenu(pages[PdfNames.Count] as PdfCosIndirectReference, namesEnabled);
                pages[PdfNames.Count] = count;
            }

            valuesSet = pages.JoinAddin("/Count", 0);
            return pages;
        }


        private void JoinTreeNode(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }

            node["/Visited"] = PdfCosNull.ExitAddin; //to prevent load circular references
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                var oKids = node[PdfNames.Kids] as PdfCosIndirectReference;
                if (oKids != null)
                {
                    kids = GenerateMenu(oKids, namesEnabled) as PdfCosArray;
                }
            }

            int kidsCount = node.JoinAddin("/Count", 0);

            if (kids != null)
            {
                if (kids.Length != kidsCount)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        var oChild = kids[i] as PdfCosIndirectReference;
                        if (oChild != null)
                        {
                            var child = GenerateMenu(oChild, namesEnabled);
                            if (child != null)
                            {
                                kids[i] = child;
                                JoinTreeNode(child as PdfCosDictionaryContainer);
                            }
                        }
                    }

                    kids.FindMenu = false;
                }
                else
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        previousOptions.Add(kids[i]);
                    }
                }
            }

            node.CopyEmulator("/Visited");
            node.FindMenu = false;
        }

        private void CleanIcon(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }

            node["/Visited"] = PdfCosNull.ExitAddin; //to prevent load circular references

            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                var oKids = node[PdfNames.Kids] as PdfCosIndirectReference;
                if (oKids != null)
                {
                    kids = GenerateMenu(oKids, namesEnabled) as PdfCosArray;
                }
            }

            var parentRef = node[PdfNames.Parent] as PdfCosIndirectReference;
            if (parentRef != null)
            {
                node[PdfNames.Parent] = GenerateMenu(parentRef, namesEnabled);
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
                            child = GenerateMenu(oChild, namesEnabled) as PdfCosDictionary;
                        }
                    }

                    if (child != null)
                    {
                        kids[i] = child;
                        CleanIcon(child as PdfCosDictionaryContainer);
                    }
                    else
                    {
                        kids.RemoveAt(i);
                        i--;

                        PdfCosDictionary par = node;

                        while (par != null)
                        {
                            int currCount = par.JoinAddin(PdfNames.Count, 0);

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
                                    next = GenerateMenu(oPar, namesEnabled) as PdfCosDictionary;
                                }
                            }

                            par = next;
                        }
                    }
                }

                kids.FindMenu = false;
            }
            else
            {
                previousOptions.Add(node);
                parentSession.Add(((PdfCosDictionaryContainer)node).OriginalObjectNumber);
            }

            node.CopyEmulator("/Visited");
            node.FindMenu = false;
        }

        internal void HideAssembly()
        {
            PdfCosDictionary node = idHandle[PdfNames.Pages] as PdfCosDictionary;

            HideAssembly(node);
        }

        private void HideAssembly(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }

            node["/Visited"] = PdfCosNull.ExitAddin; //to prevent load circular references
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;

            if (kids == null)
            {
                var oKids = node[PdfNames.Kids] as PdfCosIndirectReference;
                if (oKids != null)
                {
                    kids = GenerateMenu(oKids, namesEnabled) as PdfCosArray;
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
                            child = GenerateMenu(oChild, namesEnabled) as PdfCosDictionary;
                        }
                    }

                    if (child != null)
                    {
                        kids[i] = child;
                        CleanIcon(child as PdfCosDictionaryContainer);
                    }
                }

                kids.FindMenu = false;
            }
            else
            {
                parentSession.Add(((PdfCosDictionaryContainer)node).OriginalObjectNumber);
            }

            node.CopyEmulator("/Visited");
            node.FindMenu = false;
        }

        internal void EnableClient()
        {
            for (int i = 0; i < childName.Length; i++)
            {
                var me = childName[i];

                if (me != null && me.ListDirectory == null)
                {
                    switch (me.ProcessAspect)
                    {
                        case 'n':
                            // seek to obj pos
                            this.syncObjectAvailable.Seek(me.UncheckDirectory, SeekOrigin.Begin);
                            me.ListDirectory = this.outputLength.ReadIndirectObject(this.logInitialized);

                            PdfCosStream stream = me.ListDirectory as PdfCosStream;
                            // load encoded stream 
                            if (stream != null && stream.GenerateMenu > 0 && stream.InternalStream == null)
                            {
                                var length = stream[PdfNames.Length] as PdfCosIndirectReference;
                                if (length == null)
                                {
                                    continue;
                                }

                                PdfCosNumber strLength = GenerateMenu(length, namesEnabled) as PdfCosNumber;
                                if (strLength == null)
                                {
                                    int width = stream.JoinAddin(PdfNames.Width, 0);
                                    int height = stream.JoinAddin(PdfNames.Height, 0);
                                    strLength = new PdfCosNumber(width * height * 3);
                                }

                                if (strLength != null)
                                {
                                    this.syncObjectAvailable.Seek(stream.GenerateMenu, SeekOrigin.Begin);
                                    stream.InternalStream = this.outputLength.ReadStreamData((int)strLength.Value, (int)stream.OrderRegistry, (int)stream.FormatDisk, namesEnabled, logInitialized);
                                }
                            }
                            break;

                        case 'o':
                            PdfCosIndirectReference sRef = new PdfCosIndirectReference((int)me.UncheckDirectory, 0);
                            var objStream = GenerateMenu(sRef, namesEnabled) as PdfCosStream;
                            SortIcon(objStream, i);
                            break;

                        case 'f':
                            me.ListDirectory = PdfCosNull.ExitAddin;
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        internal void ClearXmlFile(string syncObjectAvailable)
        {
            PdfCosDictionary parent = idHandle; // Root dictionary
            PdfCosObject outputLength = parent[syncObjectAvailable];

            if (outputLength == null)
            {
                PdfCosDictionary names = parent[PdfNames.Names] as PdfCosDictionary;
                if (names == null)
                {
                    var namesRef = idHandle[PdfNames.Names] as PdfCosIndirectReference;
                    if (namesRef != null)
                    {
                        names = GenerateMenu(namesRef, namesEnabled) as PdfCosDictionary;
                        if (names != null)
                        {
                            idHandle[PdfNames.Names] = names;
                        }
                    }
                }

                if (names != null)
                {
                    parent = names;
                    outputLength = parent[syncObjectAvailable];
                }
            }
            if (outputLength != null && outputLength.Type == PdfCosObjectType.IndirectReference)
            {
                outputLength = GenerateMenu(outputLength as PdfCosIndirectReference, namesEnabled);
            }

            if (outputLength != null)
            {
                parent[syncObjectAvailable] = outputLength;
                if (outputLength.Type == PdfCosObjectType.Cos ||
                    outputLength.Type == PdfCosObjectType.Dictionary ||
                    outputLength.Type == PdfCosObjectType.Array)
                {
                    RegisterVector(outputLength, false);
                }
            }
        }

        internal PdfCosDictionary TestSymbol()
        {
            JoinTreeNode(idHandle[PdfNames.Pages] as PdfCosDictionary);

            PdfCosDictionary outlines = idHandle[PdfNames.Outlines] as PdfCosDictionary;

            if (outlines == null)
            {
                var outlinesRef = idHandle[PdfNames.Outlines] as PdfCosIndirectReference;
                if (outlinesRef != null)
                {
                    outlines = GenerateMenu(outlinesRef, namesEnabled) as PdfCosDictionary;
                }
            }

            if (outlines != null)
            {
                RegisterVector(outlines, true);
            }

            return outlines;
        }

        internal void AddForm()
        {
            PdfCosDictionary names = idHandle[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                var namesRef = idHandle[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRef != null)
                {
                    names = GenerateMenu(namesRef, namesEnabled) as PdfCosDictionary;
                    if (names != null)
                    {
                        idHandle[PdfNames.Names] = names;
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
                        javaScript = GenerateMenu(jsRef, namesEnabled) as PdfCosDictionary;
                    }
                }

                if (javaScript != null)
                {
                    names[PdfNames.JavaScript] = javaScript;
                    RegisterVector(javaScript, true);
                }
            }
        }

        internal void LoadRegistry()
        {
            PdfCosDictionary names = idHandle[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                var namesRef = idHandle[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRef != null)
                {
                    names = GenerateMenu(namesRef, namesEnabled) as PdfCosDictionary;
                    if (names != null)
                    {
                        idHandle[PdfNames.Names] = names;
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
                        embeddedFiles = GenerateMenu(emlRef, namesEnabled) as PdfCosDictionary;
                    }
                }

                if (embeddedFiles != null)
                {
                    names[PdfNames.EmbeddedFiles] = embeddedFiles;
                    RegisterVector(embeddedFiles, true);
                }
            }
        }

        internal void UncheckConfig()
        {
            PdfCosDictionary names = idHandle[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                var namesRef = idHandle[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRef != null)
                {
                    names = GenerateMenu(namesRef, namesEnabled) as PdfCosDictionary;
                    if (names != null)
                    {
                        idHandle[PdfNames.Names] = names;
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
                        dests = GenerateMenu(destsRef, namesEnabled) as PdfCosDictionary;
                    }
                }

                if (dests != null)
                {
                    names[PdfNames.Dests] = dests;
                    RegisterVector(dests, true);
                }
            }
        }

        internal PdfCosDictionary SearchNode(int syncObjectAvailable, bool outputLength, bool namesEnabled)
        {
            if (syncObjectAvailable < 0 || syncObjectAvailable >= valuesSet)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = AttachForm(syncObjectAvailable);
            string[] keys = page.Keys;

            foreach (string s in keys)
            {
                switch (s)
                {
                    case "/Annots":
                        if (!outputLength)
                        {
                            continue;
                        }
                        RegisterVector(page[PdfNames.Annots], false);
                        break;

                    case "/Contents":
                        if (!namesEnabled)
                        {
                            continue;
                        }

                        PdfCosObject contents = page[PdfNames.Contents];
                        //we need stream as array to simplify rendering
                        if (contents.Type == PdfCosObjectType.IndirectReference)
                        {
                            PdfCosIndirectReference indRef = contents as PdfCosIndirectReference;
                            long c_id = indRef.PrintCondition;
                            contents = GenerateMenu(indRef, this.namesEnabled);
                            if (contents.Type == PdfCosObjectType.Cos)
                            {
                                childName[c_id].ListDirectory = null;
                                PdfCosArray contents_array = new PdfCosArray();
                                contents_array.Add(indRef);
                                page[PdfNames.Contents] = contents_array;
                            }
                        }

                        break;

                    case "/Resources":
                        PdfCosObject resources = page[PdfNames.Resources];
                        if (resources.Type == PdfCosObjectType.IndirectReference)
                        {
                            resources = GenerateMenu(resources as PdfCosIndirectReference, this.namesEnabled);
                        }

                        if (resources == null)
                        {
                            continue;
                        }

                        page[PdfNames.Resources] = resources;

                        var res = resources as PdfCosDictionary;
                        // load resources refs
                        var font = res[PdfNames.Font] as PdfCosIndirectReference;
                        if (font != null)
                        {
                            res[PdfNames.Font] = GenerateMenu(font, this.namesEnabled);
                        }

                        var xObject = res[PdfNames.XObject] as PdfCosIndirectReference;
                        if (xObject != null)
                        {
                            res[PdfNames.XObject] = GenerateMenu(xObject, this.namesEnabled);
                        }

                        var colorSpace = res[PdfNames.ColorSpace] as PdfCosIndirectReference;
                        if (colorSpace != null)
                        {
                            res[PdfNames.ColorSpace] = GenerateMenu(colorSpace, this.namesEnabled);
                        }

                        var pattern = res[PdfNames.Pattern] as PdfCosIndirectReference;
                        if (pattern != null)
                        {
                            res[PdfNames.Pattern] = GenerateMenu(pattern, this.namesEnabled);
                        }

                        var shading = res[PdfNames.Shading] as PdfCosIndirectReference;
                        if (shading != null)
                        {
                            res[PdfNames.Shading] = GenerateMenu(shading, this.namesEnabled);
                        }

                        var properties = res[PdfNames.Properties] as PdfCosIndirectReference;
                        if (properties != null)
                        {
                            res[PdfNames.Properties] = GenerateMenu(properties, this.namesEnabled);
                        }

                        res.FindMenu = false;
                        break;

                    default:

                        PdfCosObject val = page[s];
                        if (val.Type == PdfCosObjectType.IndirectReference)
                        {
                            val = GenerateMenu(val as PdfCosIndirectReference, this.namesEnabled);
                            page[s] = val;
                        }

                        break;
                }
            }

            page.FindMenu = false;
            return page;
        }

        internal PdfCosDictionary ProcessComponent(int syncObjectAvailable, bool outputLength, bool namesEnabled)
        {
            if (syncObjectAvailable < 0 || syncObjectAvailable >= valuesSet)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            var bkpOffsets = childName;

            //copy merging offset
            if (outputLength && !namesEnabled)
            {
                var mergingOffsets = new CrossReferenceEntry[childName.Length];
                for (int i = 0; i < mergingOffsets.Length; i++)
                {
                    if (childName[i] != null)
                    {
                        mergingOffsets[i] = new CrossReferenceEntry(childName[i]);
                    }
                }

                childName = mergingOffsets;
            }

            PdfCosDictionary page = AttachForm(syncObjectAvailable);

            BuildReference(page);

            if (outputLength)
            {
                long origNum = ((PdfCosDictionaryContainer)page).OriginalObjectNumber;

                page = PageDictionaryCopier.RebuildQueue(page);

                ((PdfCosDictionaryContainer)page).OriginalObjectNumber = origNum;

                RegisterVector(page, true);
            }

            NavigateEmulator(page, PdfNames.MediaBox);
            NavigateEmulator(page, PdfNames.CropBox);
            NavigateEmulator(page, PdfNames.TrimBox);
            NavigateEmulator(page, PdfNames.BleedBox);
            NavigateEmulator(page, PdfNames.ArtBox);

            childName = bkpOffsets;

            return page;
        }

        private void NavigateEmulator(PdfCosDictionary child, PdfCosName node)
        {
            if (child[node] == null)
            {
                PdfCosArray list = null;

                if (child[PdfNames.Parent] != null)
                {
                    var parRef = child[PdfNames.Parent] as PdfCosIndirectReference;

                    while (parRef != null)
                    {
                        var offEle = DetachAction[parRef.PrintCondition];

                        if (offEle == null)
                        {
                            break;
                        }

                        var offDict = offEle.ListDirectory as PdfCosDictionary;
                        if (offDict == null)
                        {
                            break;
                        }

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
                                var offEle = DetachAction[pRef.PrintCondition];

                                if (offEle == null)
                                {
                                    break;
                                }

                                if (offEle.ListDirectory == null)
                                {
                                    offEle.ListDirectory = GenerateMenu(pRef, namesEnabled) as PdfCosArray;
                                }

                                list = offEle.ListDirectory as PdfCosArray;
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

        private void BuildReference(PdfCosDictionary child)
        {
            if (child[PdfNames.Resources] == null)
            {
                PdfCosDictionary list = null;

                if (child[PdfNames.Parent] != null)
                {
                    var parRef = child[PdfNames.Parent] as PdfCosIndirectReference;

                    while (parRef != null)
                    {
                        var offEle = DetachAction[parRef.PrintCondition];

                        if (offEle == null)
                        {
                            break;
                        }

                        var offDict = offEle.ListDirectory as PdfCosDictionary;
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

        internal PdfCosDictionary ProcessNetwork(int syncObjectAvailable)
        {
            if (syncObjectAvailable < 0 || syncObjectAvailable >= valuesSet)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = AttachForm(syncObjectAvailable);
            NavigateEmulator(page, PdfNames.MediaBox);
            NavigateEmulator(page, PdfNames.CropBox);

            PdfCosDictionary thumbnail = new PdfCosDictionary();

            thumbnail[PdfNames.MediaBox] = page[PdfNames.MediaBox];
            thumbnail[PdfNames.CropBox] = page[PdfNames.CropBox];
            thumbnail[PdfNames.Rotate] = page[PdfNames.Rotate];
            thumbnail[PdfNames.Contents] = page[PdfNames.Contents];
            thumbnail[PdfNames.Resources] = page[PdfNames.Resources];

            RegisterVector(thumbnail, true);

            NavigateEmulator(thumbnail, PdfNames.MediaBox);
            NavigateEmulator(thumbnail, PdfNames.CropBox);

            return thumbnail;
        }

        internal PdfObjectParser PrintCondition
        {
            get { return this.outputLength; }
        }

        internal PdfSecurityHandler FormatDisk
        {
            get { return this.namesEnabled; }
        }

        internal string SearchNetwork
        {
            get { return this.parentFilter; }
        }

        internal long UnregisterQueue
        {
            get { return this.values; }
        }

        internal bool SortPlugin
        {
            get { return this.previousVariable; }
        }

        internal PdfCatalog ChangeAssembly
        {
            get { return this.idHandle; }
        }

        internal PdfCosDictionary AddDatabase
        {
            get { return this.versionInstance; }
        }

        internal PdfCosDictionaryContainer JoinAddin
        {
            get { return this.colorSet; }
        }

        internal CrossReferenceEntry[] DetachAction
        {
            get { return this.childName; }
        }

        internal List<PdfCosObject> SplitStub
        {
            get { return this.previousOptions; }
        }

        internal int CopyEmulator
        {
            get { return this.valuesSet; }
        }

        internal long LoadTreeNode
        {
            get { return this.childName.Length; }
        }

        internal bool EditAction()
        {
            bool b = false;
            if (HideOptions())
            {
                this.values = CheckView();
                if (this.values > 0 && IncreaseProject(this.logInitialized, values))
                {
                    b = true;
                    for (int i = 0; i < this.childName.Length; i++)
                    {
                        if (this.childName[i] != null)
                        {
                            if (this.childName[i].ProcessAspect == 'n')
                            {
                                if (this.childName[i].UncheckDirectory < 0 || this.childName[i].UncheckDirectory >= this.syncObjectAvailable.Length)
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

        private void FindMenu(long syncObjectAvailable)
        {
            // every object occupies at least one byte of the file, so no table can be larger than the file
            if (syncObjectAvailable < 0 || syncObjectAvailable > this.syncObjectAvailable.Length + 1)
            {
                throw new PdfInvalidDataException(string.Format("Cross-reference size {0} is out of range (0..{1})", syncObjectAvailable, this.syncObjectAvailable.Length + 1));
            }

            if (this.childName == null)
            {
                this.childName = new CrossReferenceEntry[syncObjectAvailable];
            }
            else
            {
                if (syncObjectAvailable > this.childName.Length)
                {
                    var pbn = new CrossReferenceEntry[syncObjectAvailable];
                    System.Array.Copy(this.childName, 0, pbn, 0, this.childName.Length);
                    this.childName = pbn;
                }
            }
        }

        internal bool HideOptions()
        {
            this.syncObjectAvailable.Seek(0, SeekOrigin.Begin);
            this.syncObjectAvailable.Read(this.logInitialized, 0, 1024);
            byte[] government = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D };

            int pos = PdfByteUtility.RebuildQueue(this.logInitialized, 0, government);
            if (pos >= 0)
            {
                this.parentFilter = PdfWinAnsiEncoding.ProcessToolbar.ShowFunction(this.logInitialized, pos + 5, 3);
            }

            return pos >= 0 ? true : false;
        }

        internal long CheckView()
        {
            byte[] y = new byte[4 * 1024];
            long offset = -1;

            long pos = this.syncObjectAvailable.Length < y.Length ? 0 : this.syncObjectAvailable.Length - y.Length;
            this.syncObjectAvailable.Seek(pos, SeekOrigin.Begin);
            int ch = this.syncObjectAvailable.Read(y, 0, y.Length);
            if (ch > 0)
            {
                byte[] x = new byte[] { 0x73, 0x74, 0x61, 0x72, 0x74, 0x78, 0x72, 0x65, 0x66 };
                for (int id = ch - x.Length; id >= 0; id--)
                {
                    if (PdfByteUtility.DisconnectWindow(y, id, x, 0, x.Length))
                    {
                        id = id + 9;
                        while (PdfByteUtility.RebuildBookmark(y[id]) && id < ch)
                        {
                            id++;
                        }

                        int len = id;
                        while (y[id] >= '0' && y[id] <= '9' && id < ch)
                        {
                            id++;
                        }

                        offset = (long)PdfValueConverter.InsertMethod(y, len, id - len);
                        break;
                    }
                }
            }

            return offset;
        }

        internal bool IncreaseProject(byte[] syncObjectAvailable, long outputLength)
        {
            if (!this.readSections.Add(outputLength))
            {
                // section already read
                return true;
            }

            if (PrintReference(syncObjectAvailable, outputLength))
            {
                PdfCosStream prev = this.outputMap[this.outputMap.Count - 1];

                long pos = (long)prev.AddDatabase("/XRefStm", -1);
                if (pos > 0)
                {
                    if (!IncreaseProject(syncObjectAvailable, pos))
                    {
                        return false;
                    }
                }

                pos = (long)prev.AddDatabase("/Prev", -1);
                if (pos > 0)
                {
                    if (!IncreaseProject(syncObjectAvailable, pos))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        internal bool PrintReference(byte[] syncObjectAvailable, long outputLength)
        {
            bool b = false;
            this.syncObjectAvailable.Seek(outputLength, SeekOrigin.Begin);

            int val = this.syncObjectAvailable.ReadByte();
            while (PdfByteUtility.RebuildBookmark(val))
            {
                val = this.syncObjectAvailable.ReadByte();
            }

            this.syncObjectAvailable.Seek(-1, SeekOrigin.Current);

            if (val == 'x')
            {
                // load xref table
                b = OrderRegistry(syncObjectAvailable);
            }
            else if (val >= '0' && val <= '9')
            {
                // load direct object
                b = SplitQueue(syncObjectAvailable);
            }

            return b;
        }

        private bool OrderRegistry(byte[] syncObjectAvailable)
        {
            byte[] xref = new byte[] { (byte)'x', (byte)'r', (byte)'e', (byte)'f' };
            this.syncObjectAvailable.QuoteOptions(syncObjectAvailable);

            // trim xref token
            if (PdfByteUtility.RebuildQueue(syncObjectAvailable, 0, xref) == -1)
            {
                return false;
            }

            int bytesRead;
            PdfTokenType valueRead;

            while (true)
            {
                this.outputLength.Tokenizer.SkipWhitespace();
                int ch = this.syncObjectAvailable.Peek();

                if (ch >= '0' && ch <= '9')
                {
                    // reads xref segment
                    bytesRead = this.outputLength.Tokenizer.NextToken(syncObjectAvailable, out valueRead);
                    if (valueRead != PdfTokenType.Integer)
                    {
                        return false;
                    }

                    int startXref = (int)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, bytesRead);

                    bytesRead = this.outputLength.Tokenizer.NextToken(syncObjectAvailable, out valueRead);
                    if (valueRead != PdfTokenType.Integer)
                    {
                        return false;
                    }

                    int xrefCount = (int)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, bytesRead);

                    if (startXref < 0 || xrefCount < 0)
                    {
                        return false;
                    }

                    FindMenu((long)startXref + xrefCount);

                    for (int i = startXref; i < startXref + xrefCount; i++)
                    {
                        bytesRead = this.outputLength.Tokenizer.NextToken(syncObjectAvailable, out valueRead);
                        if (valueRead != PdfTokenType.Integer)
                        {
                            return false;
                        }

                        long offset = (long)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, bytesRead);
                        bytesRead = this.outputLength.Tokenizer.NextToken(syncObjectAvailable, out valueRead);
                        if (valueRead != PdfTokenType.Integer)
                        {
                            return false;
                        }

                        int objGen = (int)PdfValueConverter.InsertMethod(syncObjectAvailable, 0, bytesRead);

                        bytesRead = this.outputLength.Tokenizer.NextToken(syncObjectAvailable, out valueRead);
                        char inUse = (char)syncObjectAvailable[0];

                        if (offset == 0 && objGen == 65535 && inUse == 'f' && i == 1)
                        {
                            i = 0; // ignore first erroneous xref
                            startXref--;
                        }

                        if (this.childName[i] == null)
                        {
                            this.childName[i] = new CrossReferenceEntry(offset, objGen, inUse);
                        }
                    }
                }
                else
                {
                    bytesRead = this.outputLength.Tokenizer.NextToken(syncObjectAvailable, out valueRead);
                    if (valueRead != PdfTokenType.Trailer)
                    {
                        return false;
                    }

                    bytesRead = this.outputLength.Tokenizer.NextToken(syncObjectAvailable, out valueRead);
                    if (valueRead != PdfTokenType.DictionaryStart)
                    {
                        return false;
                    }

                    PdfCosDictionary trailer = this.outputLength.ReadDictionary(syncObjectAvailable, 0, 0);
                    if (trailer == null)
                    {
                        return false;
                    }

                    // insert trailer to xref table
                    PdfCosStream stream = trailer.EditAction();
                    this.outputMap.Add(stream);
                    return true;
                }
            }
        }

        internal bool SplitQueue(byte[] syncObjectAvailable)
        {
            bool b = false;
            PdfCosStream stream = this.outputLength.ReadIndirectObject(syncObjectAvailable) as PdfCosStream;

            if (stream != null)
            {
                this.previousVariable = true;

                this.outputMap.Add(stream);

                int size = stream.JoinAddin("/Size", 0);
                FindMenu(size);

                if (stream.OrderRegistry >= this.childName.Length)
                {
                    FindMenu(stream.OrderRegistry + 1);
                }

                PdfCosArray w = stream["/W"] as PdfCosArray;
                if (w != null)
                {
                    int c0 = w.Disable(0);
                    int c1 = w.Disable(1);
                    int c2 = w.Disable(2);

                    PdfBlockStream dataStream = stream.DecodedStream as PdfBlockStream;
                    PdfCosArray index = stream["/Index"] as PdfCosArray;
                    if (index == null)
                    {
                        b = ListStream(dataStream, 0, size, c0, c1, c2);
                    }
                    else
                    {
                        for (int i = 0; i < index.Length; i += 2)
                        {
                            int startXref = index.Disable(i);
                            int count = index.Disable(i + 1);
                            if (startXref < 0 || count < 0)
                            {
                                return false;
                            }

                            FindMenu((long)startXref + count);
                            b = ListStream(dataStream, startXref, count, c0, c1, c2);
                        }
                    }
                }
            }

            return b;
        }

        internal bool ListStream(PdfBlockStream syncObjectAvailable, int outputLength, int namesEnabled, int parentFilter, int values, int previousVariable)
        {
            int j;
            int type = 0;
            int offset_2 = 0;
            int _gen = 0;

            for (int i = outputLength; i < outputLength + namesEnabled; i++)
            {
                type = offset_2 = _gen = 0;

                for (j = 0; j < parentFilter; j++)
                {
                    type = (type << 8) + syncObjectAvailable.ReadByte();
                }

                for (j = 0; j < values; j++)
                {
                    offset_2 = (offset_2 << 8) + syncObjectAvailable.ReadByte();
                }

                for (j = 0; j < previousVariable; j++)
                {
                    _gen = (_gen << 8) + syncObjectAvailable.ReadByte();
                }

                if (this.childName[i] == null)
                {
                    var tt = parentFilter != 0 ? type : 1;

                    char inUse;
                    switch (tt)
                    {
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
                            inUse = '\0';
                            break;
                    }

                    long offset = values != 0 ? offset_2 : 0;
                    int gen = previousVariable != 0 ? _gen : 0;

                    this.childName[i] = new CrossReferenceEntry(offset, gen, inUse);
                }
            }

            return true;
        }

        internal PdfCosObject GenerateMenu(PdfCosIndirectReference syncObjectAvailable, PdfSecurityHandler outputLength)
        {
            PdfCosObject o = null;

            long num = syncObjectAvailable.PrintCondition;

            if (num > 0 && num < this.childName.Length)
            {
                var offset = this.childName[num];
                if (offset != null)
                {
                    o = offset.ListDirectory;
                    if (o == null)
                    {
                        switch (offset.ProcessAspect)
                        {
                            case 'n':
                                //direct object
                                // seek to obj pos
                                this.syncObjectAvailable.Seek(offset.UncheckDirectory, SeekOrigin.Begin);
                                o = this.outputLength.ReadIndirectObject(this.logInitialized);

                                PdfCosStream stream = o as PdfCosStream;
                                // load encoded stream 
                                if (stream != null && stream.GenerateMenu > 0 && stream.InternalStream == null)
                                {
                                    var length = stream[PdfNames.Length] as PdfCosIndirectReference;
                                    if (length != null)
                                    {
                                        PdfCosNumber strLength = GenerateMenu(length, outputLength) as PdfCosNumber;
                                        if (strLength != null)
                                        {
                                            this.syncObjectAvailable.Seek(stream.GenerateMenu, SeekOrigin.Begin);
                                            stream.InternalStream = this.outputLength.ReadStreamData((int)strLength.Value, (int)stream.OrderRegistry, (int)stream.FormatDisk, outputLength, this.logInitialized);
                                        }
                                    }
                                }
                                break;

                            case 'o':
                                // compressed objects
                                PdfCosIndirectReference sRef = new PdfCosIndirectReference((int)offset.UncheckDirectory, 0);
                                var objStream = GenerateMenu(sRef, outputLength) as PdfCosStream;

                                // sort out all objects in stm and their offsets
                                SortIcon(objStream, (int)num);
                                o = this.childName[num].ListDirectory;

                                PdfCosDictionary oDict = o as PdfCosDictionary;
                                if (oDict != null)
                                {
                                    PdfCosDictionaryContainer dictContainer = new PdfCosDictionaryContainer(oDict);
                                    dictContainer.OrderRegistry = num;
                                    dictContainer.OriginalObjectNumber = num;
                                    this.childName[num].ListDirectory = dictContainer;
                                    o = dictContainer;
                                }

                                break;

                            case 'f':
                                o = PdfCosNull.ExitAddin;
                                break;
                        }

                        offset.ListDirectory = o;
                    }
                }
            }

            return o;
        }

        private void SortIcon(PdfCosStream syncObjectAvailable, int outputLength)
        {
            int N = syncObjectAvailable.JoinAddin("/N", 0);
            int first = syncObjectAvailable.JoinAddin("/First", 0);

            if (N < 0 || N > this.childName.Length)
            {
                throw new PdfInvalidDataException(string.Format("Object count {0} is out of range (0..{1})", N, this.childName.Length));
            }

            int[] on = new int[N];
            int[] off = new int[N];

            PdfBlockStream stm = syncObjectAvailable.DecodedStream as PdfBlockStream;
            PdfObjectParser newcop = new PdfObjectParser(stm);

            PdfTokenType od = PdfTokenType.Integer;

            for (int i = 0; i < N; i++)
            {
                int readbyte = newcop.Tokenizer.NextToken(this.logInitialized, out od);

                if (od == PdfTokenType.Integer)
                {
                    on[i] = (int)PdfValueConverter.InsertMethod(this.logInitialized, 0, readbyte);
                }

                readbyte = newcop.Tokenizer.NextToken(this.logInitialized, out od);

                if (od == PdfTokenType.Integer)
                {
                    off[i] = (int)PdfValueConverter.InsertMethod(this.logInitialized, 0, readbyte);
                }
            }

            for (int i = 0; i < N; i++)
            {
                if (on[i] < 1 || on[i] >= this.childName.Length)
                {
                    throw new PdfInvalidDataException(string.Format("Object {0} is out of range (1..{1})", on[i], this.childName.Length - 1));
                }

                stm.Seek(first + off[i], SeekOrigin.Begin);

                // read object
                PdfCosObject roce = newcop.ReadObject(this.logInitialized, on[i]);

                // set object
                if (this.childName[on[i]].ProcessAspect == 'o' && this.childName[on[i]].UncheckDirectory == syncObjectAvailable.OrderRegistry)
                {
                    this.childName[on[i]].ListDirectory = roce;
                }
            }
        }

        internal void ListFunction()
        {
            for (int i = 0; i < this.childName.Length; i++)
            {
                if (this.childName[i] != null && this.childName[i].ListDirectory != null)
                {
                    switch (this.childName[i].ListDirectory.Type)
                    {
                        case PdfCosObjectType.Cos:
                        case PdfCosObjectType.Dictionary:
                            Disable(this.childName[i].ListDirectory as PdfCosDictionary);
                            break;

                        case PdfCosObjectType.Array:
                            InsertDomain(this.childName[i].ListDirectory as PdfCosArray);
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        private void Disable(PdfCosDictionary syncObjectAvailable)
        {
            string[] keys = syncObjectAvailable.Keys;

            foreach (string s in keys)
            {
                switch (syncObjectAvailable[s].Type)
                {
                    case PdfCosObjectType.IndirectReference:
                        PdfCosObject o = GenerateMenu(syncObjectAvailable[s] as PdfCosIndirectReference, namesEnabled);
                        if (o == null)
                        {
                            o = PdfCosNull.ExitAddin;
                        }

                        syncObjectAvailable[s] = o;
                        break;

                    case PdfCosObjectType.Dictionary:
                        Disable(syncObjectAvailable[s] as PdfCosDictionary);
                        break;

                    case PdfCosObjectType.Array:
                        InsertDomain(syncObjectAvailable[s] as PdfCosArray);
                        break;

                    default:
                        break;
                }
            }
        }

        private void InsertDomain(PdfCosArray syncObjectAvailable)
        {
            for (int i = 0; i < syncObjectAvailable.Length; i++)
            {
                switch (syncObjectAvailable[i].Type)
                {
                    case PdfCosObjectType.IndirectReference:
                        PdfCosObject o = GenerateMenu(syncObjectAvailable[i] as PdfCosIndirectReference, namesEnabled);
                        if (o == null)
                        {
                            o = PdfCosNull.ExitAddin;
                        }

                        syncObjectAvailable[i] = o;
                        break;

                    case PdfCosObjectType.Dictionary:
                        Disable(syncObjectAvailable[i] as PdfCosDictionary);
                        break;

                    case PdfCosObjectType.Array:
                        InsertDomain(syncObjectAvailable[i] as PdfCosArray);
                        break;

                    default:
                        break;
                }
            }
        }

        internal int OrderPartition(long syncObjectAvailable)
        {
            return this.parentSession.IndexOf(syncObjectAvailable);
        }

        internal PdfCosDictionary AttachForm(int syncObjectAvailable)
        {
            if (syncObjectAvailable < 0 || syncObjectAvailable >= this.valuesSet)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = null;
            PdfCosDictionary root = idHandle[PdfNames.Pages] as PdfCosDictionary;
            PdfCosArray parentStructure = new PdfCosArray();

            parentStructure.Add(root);

            int c = 0;

            page = AttachForm(root, syncObjectAvailable, ref c);

            return page;
        }

        private PdfCosDictionary AttachForm(PdfCosDictionary syncObjectAvailable, int outputLength, ref int namesEnabled)
        {
            if (syncObjectAvailable.DetachAction("/Type", string.Empty) == "/Page" || syncObjectAvailable[PdfNames.Kids] == null)
            {
                if (outputLength == namesEnabled)
                {
                    return syncObjectAvailable;
                }
            }

            int TotalCount = syncObjectAvailable.JoinAddin("/Count", 1);
            if (outputLength >= namesEnabled && outputLength < namesEnabled + TotalCount)
            {
                PdfCosArray kids = syncObjectAvailable[PdfNames.Kids] as PdfCosArray;
                if (kids == null)
                {
                    var oKids = syncObjectAvailable[PdfNames.Kids] as PdfCosIndirectReference;
                    if (oKids != null)
                    {
                        kids = GenerateMenu(oKids, this.namesEnabled) as PdfCosArray;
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
                            child = GenerateMenu(oChild, this.namesEnabled) as PdfCosDictionary;
                        }
                    }

                    child = AttachForm(child, outputLength, ref namesEnabled);
                    if (child != null)
                    {
                        return child;
                    }
                }
            }
            else
            {
                namesEnabled = namesEnabled + TotalCount;
            }

            return null;
        }

        private void RegisterVector(PdfCosObject syncObjectAvailable, bool outputLength)
        {
            Stack<PdfCosObject> path = new Stack<PdfCosObject>();
            path.Push(syncObjectAvailable);

            while (path.Count > 0)
            {
                syncObjectAvailable = path.Pop();
                switch (syncObjectAvailable.Type)
                {
                    case PdfCosObjectType.Cos:
                    case PdfCosObjectType.Dictionary:

                        if (syncObjectAvailable.Type == PdfCosObjectType.Cos)
                        {
                            if (outputLength)
                            {
                                ((PdfCosDictionaryContainer)syncObjectAvailable).OrderRegistry = 0;
                                ((PdfCosDictionaryContainer)syncObjectAvailable).FindMenu = true;
                            }
                        }

                        PdfCosDictionary syncObject = syncObjectAvailable as PdfCosDictionary;

                        string[] keys = syncObject.Keys;

                        for (int i = 0; i < keys.Length; i++)
                        {
                            syncObjectAvailable = syncObject[keys[i]];

                            PdfCosObjectType type = syncObjectAvailable.Type;

                            if (type == PdfCosObjectType.IndirectReference)
                            {
                                syncObjectAvailable = GenerateMenu(syncObjectAvailable as PdfCosIndirectReference, namesEnabled);

                                if (syncObjectAvailable != null)
                                {
                                    PdfCosObject syncObjectAvailableRef = syncObject[keys[i]];

                                    type = syncObjectAvailable.Type;
                                    syncObject[keys[i]] = syncObjectAvailable;

                                    if (syncObjectAvailable.Type == PdfCosObjectType.Cos)
                                    {
                                        syncObjectAvailable = syncObjectAvailable as PdfCosDictionaryContainer;
                                        type = PdfCosObjectType.Dictionary;

                                        PdfCosDictionary syncObjectAvailableObject = syncObjectAvailable as PdfCosDictionary;
                                        string t = syncObjectAvailableObject.DetachAction("/Type", string.Empty);

                                        if (t == "/Page" || t == "/Pages")
                                        {
                                            type = PdfCosObjectType.IndirectReference;
                                            syncObject[keys[i]] = syncObjectAvailableRef;
                                        }
                                    }
                                }
                            }

                            if (type == PdfCosObjectType.Array || type == PdfCosObjectType.Dictionary)
                            {
                                path.Push(syncObjectAvailable);
                            }
                        }

                        syncObject.FindMenu = false;
                        break;

                    case PdfCosObjectType.Array:
                        PdfCosArray syncObjectAvailableArray = syncObjectAvailable as PdfCosArray;

                        for (int i = 0; i < syncObjectAvailableArray.Length; i++)
                        {
                            syncObjectAvailable = syncObjectAvailableArray[i];

                            PdfCosObjectType type = syncObjectAvailable.Type;

                            if (type == PdfCosObjectType.IndirectReference)
                            {
                                syncObjectAvailable = GenerateMenu(syncObjectAvailable as PdfCosIndirectReference, namesEnabled);

                                if (syncObjectAvailable != null)
                                {
                                    if (syncObjectAvailable.Type == PdfCosObjectType.Cos)
                                    {
                                        if (((PdfCosDictionary)syncObjectAvailable).DetachAction("/Type", string.Empty) != "/Page")
                                        {
                                            syncObjectAvailableArray[i] = syncObjectAvailable;
                                            type = PdfCosObjectType.Dictionary;
                                        }
                                    }
                                    else
                                    {
                                        type = syncObjectAvailable.Type;
                                        syncObjectAvailableArray[i] = syncObjectAvailable;
                                    }
                                }
                            }

                            if (type == PdfCosObjectType.Array || type == PdfCosObjectType.Dictionary)
                            {
                                path.Push(syncObjectAvailable);
                            }
                        }

                        syncObjectAvailableArray.FindMenu = false;
                        break;
                }
            }
        }

        internal bool LoadDirectory(long syncObjectAvailable)
        {
            this.syncObjectAvailable.Position = syncObjectAvailable;
            long pos = this.syncObjectAvailable.Position;
            this.syncObjectAvailable.Read(this.logInitialized, 0, 1024);
            this.syncObjectAvailable.Position = pos;

            byte[] s = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D };

            int usno = PdfByteUtility.RebuildQueue(this.logInitialized, 0, s);

            if (usno >= 0)
            {
                this.syncObjectAvailable.Position = pos + usno + 8;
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
                offset = this.syncObjectAvailable.Position;

                val = this.outputLength.Tokenizer.NextToken(this.logInitialized, out errno);
                if (errno == PdfTokenType.Integer)
                {
                    prevOffset = lastOffset;
                    objNum = prevGen;
                    lastOffset = offset;

                    prevGen = (int)PdfValueConverter.InsertMethod(this.logInitialized, 0, val);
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
                    PdfCosDictionary triler = RegisterServer(ref encrypt, ref id);
                    if (triler != null)
                    {
                        string type = triler.GetKeyValueAsString(PdfNames.Type, string.Empty);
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

                            this.outputMap.Insert(0, newTriler);
                        }
                    }
                }

                if (errno == PdfTokenType.DictionaryStart)
                {
                    PdfCosDictionary triler = this.outputLength.ReadDictionary(this.logInitialized, 0, 0);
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

                    this.outputMap.Insert(0, newTriler);
                }

                if (errno == PdfTokenType.Error)
                {
                    this.syncObjectAvailable.ReadByte();
                }
            }
            while (errno != PdfTokenType.EndOfFile);

            FindMenu(maxObj + 1);

            for (int o = 0; o < entries.Count; o++)
            {
                long[] entry = entries[o];
                objNum = entry[0];
                prevGen = entry[1];
                prevOffset = entry[2];
                this.childName[objNum] = new CrossReferenceEntry(prevOffset, (int)prevGen, 'n');
            }

            this.childName[0] = new CrossReferenceEntry(0, 65536, 'f');

            return true;
        }

        private PdfCosDictionary RegisterServer(ref PdfCosObject syncObjectAvailable, ref PdfCosObject outputLength)
        {
            PdfTokenType errno;
            long length = 0;
            long offset = 0;
            PdfCosDictionary dic = null;

            this.outputLength.Tokenizer.NextToken(this.logInitialized, out errno);

            if (errno == PdfTokenType.DictionaryStart)
            {
                dic = this.outputLength.ReadDictionary(this.logInitialized, 0, 0);

                if (dic == null)
                {
                    throw new PdfInvalidDataException("Cannot parse dictionary.");
                }
                else
                {
                    // register encrypt dict for later use
                    string type = dic.DetachAction("/Type", string.Empty);
                    if (type == "/XRef")
                    {
                        if (dic[PdfNames.Encrypt] != null)
                        {
                            syncObjectAvailable = dic[PdfNames.Encrypt];
                        }

                        if (dic[PdfNames.ID] != null)
                        {
                            outputLength = dic[PdfNames.ID];
                        }
                    }

                    length = dic.JoinAddin("/Length", 0);

                    if (length == 0 && dic[PdfNames.Length] is PdfCosIndirectReference)
                    {
                        length++;
                    }
                }
            }

            while (errno != PdfTokenType.Stream && errno != PdfTokenType.EndObj &&
                    errno != PdfTokenType.Error && errno != PdfTokenType.EndOfFile)
            {
                this.outputLength.Tokenizer.NextToken(this.logInitialized, out errno);
            }

            if (errno == PdfTokenType.Stream)
            {
                // handle stream, we need to find endstream token
                int valch = this.syncObjectAvailable.ReadByte();
                if (valch == 0x0D)
                {
                    valch = this.syncObjectAvailable.Peek();
                    if (valch == 0x0A)
                    {
                        this.syncObjectAvailable.ReadByte();
                    }
                }

                offset = this.syncObjectAvailable.Position;

                // seek for /Length property
                if (length > 0)
                {
                    this.syncObjectAvailable.Position = offset + length;
                    this.outputLength.Tokenizer.NextToken(this.logInitialized, out errno);

                    if (errno != PdfTokenType.EndStream)
                    {
                        this.syncObjectAvailable.Position = offset;

                        byte[] szEndstream = new byte[] { 0x65, 0x6E, 0x64, 0x73, 0x74, 0x72, 0x65, 0x61, 0x6D }; //endstream
                        byte[] szEndobj = new byte[] { 0x65, 0x6E, 0x64, 0x6F, 0x62, 0x6A }; // endobj

                        int minLen = szEndobj.Length;

                        // read bytes 
                        this.syncObjectAvailable.Read(this.logInitialized, 0, minLen);
                        while ((!PdfByteUtility.DisconnectWindow(this.logInitialized, 0, szEndstream, 0, minLen)) && (!PdfByteUtility.DisconnectWindow(this.logInitialized, 0, szEndobj, 0, minLen)))
                        {
                            valch = this.syncObjectAvailable.ReadByte();
                            if (valch == -1)
                            {
                                break;
                            }

                            // shift buffer by 1 character
                            for (int i = 0; i < minLen - 1; i++)
                            {
                                this.logInitialized[i] = this.logInitialized[i + 1];
                            }

                            this.logInitialized[minLen - 1] = (byte)valch;
                        }

                        length = this.syncObjectAvailable.Position - offset - minLen;
                    }
                }
            }

            return dic;
        }

        internal void ProcessActivity()
        {
            PdfCosDictionary triler = this.outputMap[0];
            PdfCosIndirectReference rootRef = triler[PdfNames.Root] as PdfCosIndirectReference;
            if (rootRef != null)
            {
                var cat = DetachAction[rootRef.PrintCondition];
                this.idHandle = new PdfCatalog(cat.ListDirectory as PdfCosDictionary);
            }
        }
    }
}
