/*
 * Wraps one folder dictionary of a portfolio folder tree and exposes its name, description, dates,
 * ID, parent, thumbnail and attributes as properties backed by dictionary keys. A folder loaded
 * from an existing dictionary builds its child collection at once. PdfPortfolioFolderCollection
 * walks the /Child and /Next chain and creates a nested folder for each entry. A single visited
 * set is passed through that recursion so that a chain looping back to an already loaded
 * dictionary ends the walk. GetMaxId, AssignIds and FindById each recurse depth-first over Folders
 * to read, renumber or search folder IDs across the whole subtree.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioFolder
    {
        private PdfCosDictionary dictionary;
        private PdfPortfolioFolder parent;
        private PdfPortfolioFolderCollection folders;
        private PdfPortfolioItemAttributes portfolioAttributes;
        private PdfImage thumbnail;
        /// <summary>
        /// Chains through the dictionary-loading constructor with a fresh container, so Folders
        /// exists before the type and both dates are written.
        /// </summary>
        public PdfPortfolioFolder()
            : this(new PdfCosDictionaryContainer())
        {
            // Set folder type.
            this.dictionary[PdfNames.Type] = PdfNames.Folder;
            this.CreationDate = DateTime.Now;
            this.ModifyDate = DateTime.Now;
        }
        public PdfPortfolioFolder(string name)
            : this()
        {
            this.Name = name;
        }
        internal PdfPortfolioFolder(PdfCosDictionary dictionary)
            : this(dictionary, new HashSet<PdfCosDictionary>())
        {
        }
        /// <summary>
        /// The visited set is shared by the whole load. Each dictionary is added before its
        /// children are read, which lets the child collection skip any dictionary already seen.
        /// </summary>
        internal PdfPortfolioFolder(PdfCosDictionary dictionary, HashSet<PdfCosDictionary> visited)
        {
            this.dictionary = dictionary;
            visited.Add(dictionary);
            this.folders = new PdfPortfolioFolderCollection(this, visited);
        }
        internal PdfCosDictionary CosDictionary
        {
            get { return this.dictionary; }
            set { this.dictionary = value; }
        }
        internal int Id
        {
            // Returns -1 when /ID is absent.
            get { return (int)this.dictionary.GetInt("/ID", -1); }
            set
            {
                this.dictionary[PdfNames.ID] = new PdfCosNumber(value);
            }
        }
        public string Name
        {
            get { return this.dictionary.GetString("/Name", "") as string; }
            set
            {
                // The name is required, so null and empty strings are both rejected. The getter
                // returns "" when /Name is absent.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("Name");

                // Folder name is reqired and cannot be null or empty
                this.dictionary[PdfNames.Name] = new PdfCosString(value);
            }
        }
        public string Description
        {
            get { return this.dictionary.GetString("/Desc", "") as string; }
            set
            {
                // Null removes the description by storing null under /Desc.
                if (value != null)
                {
                    this.dictionary[PdfNames.Desc] = new PdfCosString(value);
                }
                else
                {
                    // Remove item.
                    this.dictionary[PdfNames.Desc] = null;
                }
            }
        }
        public DateTime CreationDate
        {
            get
            {
                DateTime date = DateTime.MinValue;
                string dateString = this.dictionary.GetString("/CreationDate", "") as string;

                // An absent date string yields DateTime.MinValue instead of a parse attempt.
                if (dateString != "")
                    date = PdfValueConverter.ParsePdfDate(dateString);

                return date;

            }
            set
            {
                this.dictionary[PdfNames.CreationDate] = new PdfCosString(PdfValueConverter.FormatPdfDate(value));
            }
        }
        public DateTime ModifyDate
        {
            get
            {
                DateTime date = DateTime.MinValue;
                string dateString = this.dictionary.GetString("/ModDate", "") as string;

                if (dateString != "")
                    date = PdfValueConverter.ParsePdfDate(dateString);

                return date;
            }
            set
            {
                this.dictionary[PdfNames.ModDate] = new PdfCosString(PdfValueConverter.FormatPdfDate(value));
            }
        }
        public PdfPortfolioFolder Parent
        {
            get { return this.parent; }
            // Only the child collection sets this. It also stores the parent's dictionary under
            // /Parent, or null when the folder is detached.
            internal set
            {
                if (value != this.parent)
                {
                    this.parent = value;

                    if (this.parent != null)
                        this.dictionary[PdfNames.Parent] = this.parent.CosDictionary;
                    else
                        this.dictionary[PdfNames.Parent] = null;
                }
            }
        }
        public PdfPortfolioFolderCollection Folders
        {
            get { return this.folders; }
        }
        public PdfPortfolioItemAttributes PortfolioAttributes
        {
            get { return this.portfolioAttributes; }
            set
            {
                if (this.portfolioAttributes != value)
                {
                    this.portfolioAttributes = value;
                    if (this.portfolioAttributes != null)
                        this.dictionary[PdfNames.CI] = this.portfolioAttributes.CosDictionary;
                    else
                        this.dictionary[PdfNames.CI] = null;
                }
            }
        }
        public PdfImage Thumbnail
        {
            get { return this.thumbnail; }
            set
            {
                if (this.thumbnail != value)
                {
                    this.thumbnail = value;

                    if (this.thumbnail != null)
                        this.dictionary[PdfNames.Thumb] = this.thumbnail.ImageStream;
                    else
                        this.dictionary[PdfNames.Thumb] = null;
                }
            }
        }
        /// <summary>
        /// Returns the highest ID in this subtree, or -1 if no folder has one. For example, a root
        /// with ID 0 and children with IDs 3 and 1 gives 3.
        /// </summary>
        internal int GetMaxId()
        {
            int max = -1;

            if (max < this.Id)
                max = this.Id;

            // Find maximum.
            for (int i = 0; i < this.folders.Count; i++)
            {
                int temp = this.folders[i].GetMaxId();
                if (max < temp)
                    max = temp;
            }

            return max;
        }
        /// <summary>
        /// Numbers the subtree in pre-order and advances nextId past it. Starting at 5, a root with
        /// two leaf children gets 5, the children get 6 and 7, and nextId ends at 8.
        /// </summary>
        internal void AssignIds(ref int nextId)
        {
            this.Id = nextId;
            nextId++;

            for (int i = 0; i < this.folders.Count; i++)
            {
                this.folders[i].AssignIds(ref nextId);
            }
        }
        /// <summary>
        /// Pre-order search that stops at the first match and returns null when nothing matches.
        /// Folders without /ID read as -1, so a search for -1 can match them.
        /// </summary>
        internal PdfPortfolioFolder FindById(int id)
        {
            PdfPortfolioFolder foundFolder = null;

            if (this.Id == id)
            {
                foundFolder = this;
            }
            else
            {
                for (int i = 0; i < this.folders.Count; i++)
                {
                    foundFolder = this.folders[i].FindById(id);
                    if (foundFolder != null)
                        break;
                }
            }

            return foundFolder;
        }
    }
}
