/*
 * Wraps the PDF collection dictionary, the one with Type /Collection, that makes a document a
 * portfolio. It keeps typed wrappers for the sort, schema and folder sub-dictionaries next to the
 * raw dictionary. A new instance builds a fresh dictionary and root folder. A loaded instance
 * wraps whatever entries are already present. Each setter updates the wrapper field and the
 * matching dictionary key together, so the two stay in step.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Portfolios;
namespace Mivoza.Pdf.Pcl
{
    internal class PortfolioCollectionDictionary
    {
        /// <summary>
        /// Backing dictionary; every setter writes its wrapper's own dictionary into it under the
        /// matching key.
        /// </summary>
        private PdfCosDictionary dictionary;
        private PdfPortfolioItem initialItem;
        private PdfPortfolioSortInformation sortInformation;
        private PdfPortfolioAttributeDefinitions attributeDefinitions;
        private PdfPortfolioFolder rootFolder;
        internal PortfolioCollectionDictionary()
        {
            this.dictionary = new PdfCosDictionary();
            this.dictionary[PdfNames.Type] = PdfNames.Collection;

            // Goes through the property rather than the field so the new folder's dictionary is
            // also stored under /Folders.
            this.RootFolder = new PdfPortfolioFolder();
        }
        /// <summary>
        /// Loading path: sort and schema fields are filled directly because their dictionaries are
        /// already in place, and absent entries leave those fields null.
        /// </summary>
        internal PortfolioCollectionDictionary(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;

            PdfCosDictionary sortDictionary = this.dictionary[PdfNames.Sort] as PdfCosDictionary;

            if (sortDictionary != null)
                this.sortInformation = new PdfPortfolioSortInformation(sortDictionary);

            PdfCosDictionary schemaDictionary = this.dictionary[PdfNames.Schema] as PdfCosDictionary;

            if (schemaDictionary != null)
                this.attributeDefinitions = new PdfPortfolioAttributeDefinitions(schemaDictionary);

            // Create and initialize folder.
            PdfCosDictionary folderDictionary = this.dictionary[PdfNames.Folders] as PdfCosDictionary;

            // An existing /Folders tree is wrapped as is. When it is missing, the property both
            // creates a root and writes it into the dictionary, so RootFolder is never null after
            // construction.
            if (folderDictionary != null)
                this.rootFolder = new PdfPortfolioFolder(folderDictionary);
            else
                this.RootFolder = new PdfPortfolioFolder();
        }
        internal PdfCosDictionary CosDictionary
        {
            get { return this.dictionary; }
        }
        internal PdfPortfolioDisplayMode DisplayMode
        {
            get
            {
                PdfPortfolioDisplayMode mode = PdfPortfolioDisplayMode.Details;
                // A missing /View key yields "/D", so the default mode is Details.
                string displayType = this.dictionary.GetString("/View", "/D") as string;

                // Any value other than /D, /T or /H also falls back to Details.
                switch (displayType)
                {
                    case "/D":
                        mode = PdfPortfolioDisplayMode.Details;
                        break;
                    case "/T":
                        mode = PdfPortfolioDisplayMode.Tile;
                        break;
                    case "/H":
                        mode = PdfPortfolioDisplayMode.Hidden;
                        break;
                }
                return mode;
            }
            set
            {
                // Builds the name from the enum member's first letter, so Tile becomes "/T" and
                // Hidden becomes "/H", which mirrors the getter's cases.
                string displayType = "/" + value.ToString().Substring(0, 1);
                this.dictionary[PdfNames.View] = PdfNames.GetMatchingName(displayType);
            }
        }
        internal PdfPortfolioItem InitialItem
        {
            get { return this.initialItem; }
            set { this.initialItem = value; }
        }
        internal PdfPortfolioSortInformation SortInformation
        {
            get { return this.sortInformation; }
            // Skips the write when the same instance is assigned again. Null is stored under /Sort
            // in place of a dictionary.
            set
            {
                if (this.sortInformation != value)
                {
                    this.sortInformation = value;

                    if (this.sortInformation != null)
                        this.dictionary[PdfNames.Sort] = this.sortInformation.CosDictionary;
                    else
                        this.dictionary[PdfNames.Sort] = null;
                }
            }
        }
        internal PdfPortfolioAttributeDefinitions AttributeDefinitions
        {
            get { return this.attributeDefinitions; }
            set
            {
                // Same pattern as SortInformation, but for the /Schema entry.
                if (this.attributeDefinitions != value)
                {
                    this.attributeDefinitions = value;

                    if (this.attributeDefinitions != null)
                        this.dictionary[PdfNames.Schema] = this.attributeDefinitions.CosDictionary;
                    else
                        this.dictionary[PdfNames.Schema] = null;
                }
            }
        }
        internal PdfPortfolioFolder RootFolder
        {
            get { return this.rootFolder; }
            set
            {
                // Replacing the root rewires /Folders to the new folder's dictionary. The old
                // folder's dictionary is no longer referenced from here.
                if (this.rootFolder != value)
                {
                    // Set new.
                    this.rootFolder = value;

                    if (this.rootFolder != null)
                        this.dictionary[PdfNames.Folders] = this.rootFolder.CosDictionary;
                    else
                        this.dictionary[PdfNames.Folders] = null;
                }
            }
        }
    }
}
