/*
 * Builds and saves a PDF portfolio, a document whose catalog holds a collection dictionary and an
 * embedded-files name tree. A portfolio can start empty or be read from a stream. Initialisation
 * gives the file a random 16-byte id, an ADBE extension entry and an attachments page mode. It
 * adds a blank page when the page tree is empty, then wraps the catalog's collection dictionary or
 * creates one. Items, folders and the startup document live in the collection and item objects. On
 * Save, UpdateFileAttachments renames every embedded file with a folder id prefix and rewrites the
 * startup key, and LoadCollection reads that prefix back when a file is opened.
 */
using System;
using System.IO;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Represents a PDF portfolio (collection).
    /// </summary>
    public class PdfPortfolio : PdfDocument
    {
        /// <summary>
        /// Wraps the catalog's collection dictionary and is built by LoadCollection, so every
        /// property that forwards to it relies on InitDocument having run.
        /// </summary>
        private PortfolioCollectionDictionary collection;
        /// <summary>
        /// Holds the last value given to VersionExtension; it is not read from a loaded file,
        /// because InitDocument always replaces it with a new extension.
        /// </summary>
        private PdfVersionExtension versionExtension;
        /// <summary>
        /// Holds the embedded files as a flat array of name and file-specification pairs, read from
        /// the catalog in LoadCollection.
        /// </summary>
        private PdfPortfolioItemCollection items;
        #region CONSTRUCTORS
        /// <summary>
        /// Starts from a new PdfFile; InitDocument then adds the seed page and, if none exists, a
        /// collection dictionary.
        /// </summary>
        public PdfPortfolio()
        {
            // set the base class pdf file
            this.pdfFile = new PdfFile();
            this.InitDocument(pdfFile);
        }

        public PdfPortfolio(Stream stream)
            : this(stream, null)
        {
        }

        /// <summary>
        /// The password goes straight to PdfFile; the single-argument constructor passes null.
        /// </summary>
        public PdfPortfolio(Stream stream, string password)
        {
            this.pdfFile = new PdfFile(stream, password, null);
            this.InitDocument(pdfFile);
        }
        #endregion

        #region PUBLIC PROPERTIES
        public PdfVersion PdfVersion
        {
            get
            {
                // Stays Unknown when the catalog has no /Version key, because the empty default
                // matches no case.
                PdfVersion version = PdfVersion.Unknown;

                // The catalog /Version is compared as a name with its leading slash. Any value
                // other than 1.0 to 1.7 and 2.0 reads as Unknown.
                string versionName = File.Catalog.GetString("/Version", "");
                string name = versionName;
                switch (name)
                {
                    case "/1.0":
                        version = PdfVersion.Version10;
                        break;
                    case "/1.1":
                        version = PdfVersion.Version11;
                        break;
                    case "/1.2":
                        version = PdfVersion.Version12;
                        break;
                    case "/1.3":
                        version = PdfVersion.Version13;
                        break;
                    case "/1.4":
                        version = PdfVersion.Version14;
                        break;
                    case "/1.5":
                        version = PdfVersion.Version15;
                        break;
                    case "/1.6":
                        version = PdfVersion.Version16;
                        break;
                    case "/1.7":
                        version = PdfVersion.Version17;
                        break;
                    case "/2.0":
                        version = PdfVersion.Version20;
                        break;
                }

                return version;
            }
            set
            {
                if (value == PdfVersion.Unknown)
                {
                    throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
                }

                // /1.4 is the fallback name for any enum value the switch below does not list.
                string versionName = "/1.4";
                switch (value)
                {
                    case PdfVersion.Version10:
                        versionName = "/1.0";
                        break;
                    case PdfVersion.Version11:
                        versionName = "/1.1";
                        break;
                    case PdfVersion.Version12:
                        versionName = "/1.2";
                        break;
                    case PdfVersion.Version13:
                        versionName = "/1.3";
                        break;
                    case PdfVersion.Version14:
                        versionName = "/1.4";
                        break;
                    case PdfVersion.Version15:
                        versionName = "/1.5";
                        break;
                    case PdfVersion.Version16:
                        versionName = "/1.6";
                        break;
                    case PdfVersion.Version17:
                        versionName = "/1.7";
                        break;
                    case PdfVersion.Version20:
                        versionName = "/2.0";
                        break;
                }

                // write the version name in the version key of the catalog
                File.Catalog[PdfNames.Version] = new PdfCosName(versionName);
            }
        }

        public PdfVersionExtension VersionExtension
        {
            get
            {
                return versionExtension;
            }
            set
            {
                // Assigning the value already held leaves the catalog untouched.
                if (versionExtension != value)
                {
                    versionExtension = value;

                    if (versionExtension != null)
                    {
                        PdfCosDictionary extensions = File.Catalog[PdfNames.Extensions] as PdfCosDictionary;
                        if (extensions == null)
                        {
                            extensions = new PdfCosDictionary();

                            File.Catalog[PdfNames.Extensions] = extensions;
                        }

                        // An existing ADBE dictionary is kept, and only its level and base-version
                        // keys are overwritten, so any other entries in it survive; when there is
                        // none, the extension's own dictionary is stored.
                        PdfCosDictionary adbe = extensions[PdfNames.ADBE] as PdfCosDictionary;
                        if (adbe == null)
                        {
                            extensions[PdfNames.ADBE] = versionExtension.CosDictionary;
                        }
                        else
                        {
                            adbe[PdfNames.ExtensionLevel] = versionExtension.CosDictionary[PdfNames.ExtensionLevel];
                            adbe[PdfNames.BaseVersion] = versionExtension.CosDictionary[PdfNames.BaseVersion];
                        }
                    }
                    else
                    {
                        // Clearing keeps the Extensions and ADBE dictionaries and only removes the
                        // two keys that the setter writes.
                        PdfCosDictionary extensions = File.Catalog[PdfNames.Extensions] as PdfCosDictionary;
                        if (extensions != null)
                        {
                            PdfCosDictionary adbe = extensions[PdfNames.ADBE] as PdfCosDictionary;
                            if (adbe != null)
                            {
                                adbe[PdfNames.ExtensionLevel] = null;
                                adbe[PdfNames.BaseVersion] = null;
                            }
                        }
                    }
                }
            }
        }

        public PdfPortfolioItemCollection Items
        {
            get
            {
                return items;
            }
        }

        public PdfPortfolioDisplayMode DisplayMode
        {
            get
            {
                return collection.DisplayMode;
            }
            set
            {
                collection.DisplayMode = value;
            }
        }

        public PdfPortfolioItem StartupDocument
        {
            get
            {
                return collection.InitialItem;
            }
            set
            {
                collection.InitialItem = value;
            }
        }

        public PdfPortfolioSortInformation SortInformation
        {
            get
            {
                return collection.SortInformation;
            }
            set
            {
                collection.SortInformation = value;
            }
        }

        public PdfPortfolioAttributeDefinitions AttributeDefinitions
        {
            get
            {
                return collection.AttributeDefinitions;
            }
            set
            {
                collection.AttributeDefinitions = value;
            }
        }

        public PdfPortfolioFolderCollection Folders
        {
            get
            {
                // Returns null when the collection has no root folder, so callers must check
                // before adding folders.
                return collection.RootFolder != null ? collection.RootFolder.Folders : null;
            }
        }
        #endregion

        #region INTERNAL METHODS
        /// <summary>
        /// Brings the embedded-files name tree in line with the item objects before saving. Folder
        /// ids are renumbered first, then each name key is rebuilt as the folder prefix plus the
        /// file name. The new key is written to the item and to the array, and to /D when that
        /// entry is the startup document.
        /// </summary>
        protected override void UpdateFileAttachments()
        {
            if (collection.RootFolder != null)
            {
                // The counter starts at 0 and is passed by reference, so AssignIds numbers the
                // whole folder tree in one running sequence.
                int folderId = 0;
                collection.RootFolder.AssignIds(ref folderId);
            }

            // With no items nothing is written, so an existing Names or EmbeddedFiles entry is
            // left as it is.
            if (items != null && items.Count > 0)
            {
                PdfCosDictionary names = File.Catalog[PdfNames.Names] as PdfCosDictionary;
                if (names == null)
                {
                    names = new PdfCosDictionary();
                    File.Catalog[PdfNames.Names] = names;
                }

                PdfCosDictionary embeddedFiles = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (embeddedFiles == null)
                {
                    embeddedFiles = new PdfCosDictionaryContainer();
                    names[PdfNames.EmbeddedFiles] = embeddedFiles;
                }

                // set the new filenames
                for (int i = 0; i < items.CosArray.Length; i += 2)
                {
                    // Example: an item in the folder with Id 3 and FileName "a.pdf" gets the key
                    // "<3>a.pdf"; an item without a folder keeps its bare file name.
                    string folderPrefix = "";
                    if (items[i / 2].Folder != null)
                    {
                        folderPrefix = ("<" + items[i / 2].Folder.Id + ">");
                    }

                    PdfCosString fileName = new PdfCosString(folderPrefix + items[i / 2].FileName);

                    // The item and the array entry get the same new string, so later lookups by
                    // name key agree with the saved tree.
                    items[i / 2].NameKey = fileName;

                    items.CosArray[i] = fileName;
                    // The value at i + 1 is the pair's file specification. When it is the startup
                    // item's dictionary, /D is set to the renamed key, which is the key
                    // LoadCollection searches for.
                    if (collection != null && collection.InitialItem != null && items.CosArray[i + 1] == collection.InitialItem.FileSpecification.CosDictionary)
                    {
                        collection.CosDictionary[PdfNames.D] = fileName;
                    }
                }

                items.UncheckDirectory();
                embeddedFiles[PdfNames.Names] = items.CosArray;
            }
        }

        /// <summary>
        /// The attachment update runs first, so the names, folder ids and /D saved with the random
        /// id are current.
        /// </summary>
        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            this.UpdateFileAttachments();

            this.pdfFile.Save(stream, this.id, securityHandler, enableObjectCompression);
        }

        /// <summary>
        /// The order matters here. The base setup runs first, then the catalog entries are written,
        /// then the seed page is added, and the collection is loaded from the catalog last, after
        /// which the parser reference is dropped.
        /// </summary>
        protected override void InitDocument(PdfFile file)
        {
            base.InitDocument(file);

            // generate random id.
            Random random = new Random();
            // These 16 random bytes become the file id passed to PdfFile.Save.
            this.id = new byte[16];
            int i;
            for (i = 0; i < this.id.Length; i++)
            {
                this.id[i] = (byte)random.Next(256);
            }

            // set the default version to 1.7.  PDF 1.7 requires the extension object with the following values.
            PdfVersionExtension extension = new PdfVersionExtension();
            // The extension is level 3 on base version 1.7, written into the catalog through the
            // VersionExtension setter.
            extension.Level = 3;
            extension.PdfVersion = PdfVersion.Version17;
            this.VersionExtension = extension;

            // Sets the catalog page mode to the attachments name, so the file opens with its
            // attachments panel.
            file.Catalog[PdfNames.PageMode] = PdfNames.UseAttachments;

            // make sure no signature is cached in perms which are done in pdf fixed document only
            file.Catalog[PdfNames.Perms] = null;

            // initialize the portfolio, copy the template into the document
            this.AddSeedPage();

            // The collection is loaded after the seed page so that it reads the final catalog.
            this.LoadCollection();

            // The parser is dropped only after the page tree and collection have been built from
            // the catalog.
            this.pdfFile.Parser = null;
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Makes sure the catalog has a Pages dictionary, and gives it one blank page when its
        /// /Count is zero or missing.
        /// </summary>
        private void AddSeedPage()
        {
            PdfCosDictionary pages = this.pdfFile.Catalog[PdfNames.Pages] as PdfCosDictionary;
            if (pages == null)
            {
                pages = new PdfCosDictionaryContainer();
                pages[PdfNames.Type] = PdfNames.Pages;
                this.pdfFile.Catalog[PdfNames.Pages] = pages;
            }

            // if doesn't have any pages, add a seed page.  this needs to be done because no tools can cope with PDF 
            // files that do not have any pages.
            int pageCount = pages.GetInt("/Count", 0);
            // A missing /Count reads as 0, so a page tree without a count also gets a new Kids
            // array here, replacing any Kids it had.
            if (pageCount == 0)
            {
                pages[PdfNames.Count] = new PdfCosNumber(1);
                PdfCosArray kids = new PdfCosArray();
                pages[PdfNames.Kids] = kids;

                PdfCosDictionaryContainer page = new PdfCosDictionaryContainer();
                page[PdfNames.Type] = PdfNames.Page;
                // 612 by 792 points is 8.5 by 11 inches at 72 points per inch.
                page[PdfNames.MediaBox] = new PdfCosArray(new double[] { 0, 0, 612, 792 });
                page[PdfNames.Resources] = new PdfCosDictionary();
                page[PdfNames.Parent] = pages;
                kids.Add(page);
            }
        }

        /// <summary>
        /// Builds the item list, then either wraps the existing collection dictionary or creates
        /// one with the Details display mode and stores it in the catalog.
        /// </summary>
        private void LoadCollection()
        {
            items = new PdfPortfolioItemCollection(pdfFile.Catalog);

            // load the collection dictionary
            PdfCosDictionary collectionDictionary = (pdfFile.Catalog[PdfNames.Collection] as PdfCosDictionary);
            if (collectionDictionary != null)
            {
                collection = new PortfolioCollectionDictionary(collectionDictionary);

                // search for the current item
                string startupName = collection.CosDictionary.GetString("/D", "");
                // The loop does not stop at the first match, so if several keys equal /D, the last
                // one becomes the startup item.
                if (startupName != "")
                {
                    for (int i = 0; i < items.CosArray.Length; i += 2)
                    {
                        PdfCosString name = items.CosArray[i] as PdfCosString;
                        if (name != null && name.Value == startupName)
                        {
                            collection.InitialItem = items[i / 2];
                        }
                    }
                }

                // determine to which folder each file item belongs to
                if (collection.RootFolder != null)
                {
                    for (int i = 0; i < items.CosArray.Length; i += 2)
                    {
                        PdfCosString name = items.CosArray[i] as PdfCosString;
                        if (name != null)
                        {
                            string value = name.Value;
                            int start = value.IndexOf("<");
                            int end = value.IndexOf(">");
                            // Example: "<12>report.pdf" gives start 0 and end 3, so the text "12"
                            // is parsed. "<>a.pdf" fails the start < end - 1 test, and its item
                            // keeps no folder.
                            if (start != -1 && end != -1 && start < end - 1)
                            {
                                string folderIdText = value.Substring(start + 1, end - start - 1);
                                int folderId = -1;
                                // The id may have a sign and surrounding spaces and is read with
                                // the invariant culture; text that does not parse leaves Folder
                                // unset.
                                if (int.TryParse(folderIdText, NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out folderId))
                                {
                                    items[i / 2].Folder = collection.RootFolder.FindById(folderId);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // create the collection dictionary object and initialize it
                collection = new PortfolioCollectionDictionary();

                // set the view mode
                this.collection.DisplayMode = PdfPortfolioDisplayMode.Details;

                // add the colleciton dictionary to the file
                pdfFile.Catalog[PdfNames.Collection] = collection.CosDictionary;
            }
        }
        #endregion
    }
}
