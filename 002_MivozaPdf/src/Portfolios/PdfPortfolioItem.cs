/*
 * Represents one file embedded in a portfolio as a chain of file specification, embedded file
 * dictionary and embedded file stream. The contents, MIME type and both dates live on the
 * innermost stream. Name and description live on the file specification. The payload, MIME type
 * and date setters each create any missing link of that chain before writing. Their getters return
 * null or DateTime.MinValue when a link is absent. Collection item attributes are stored under /CI
 * on the file specification. The folder reference is kept only in a field.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core;
namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioItem
    {
        /// <summary>
        /// Owns the chain that every content, MIME type and date accessor walks.
        /// </summary>
        private PdfFileSpecification fileSpecification;
        /// <summary>
        /// Kept equal to FileName by the FileName setter.
        /// </summary>
        private PdfCosString nameKey;
        private PdfPortfolioItemAttributes attributes;
        private PdfPortfolioFolder folder;
        public PdfPortfolioItem()
        {
            // Builds the full chain up front so a new item never needs the lazy creation in the
            // setters.
            PdfEmbeddedFileStream descriptor = new PdfEmbeddedFileStream();
            PdfEmbeddedFileDictionary data = new PdfEmbeddedFileDictionary();
            data.FileStream = descriptor;

            this.fileSpecification = new PdfFileSpecification();
            this.fileSpecification.EmbeddedFile = data;

            this.nameKey = new PdfCosString();

            // Captures the time once so creation and modify dates start out identical.
            var creationDate = DateTime.Now;
            this.CreationDate = creationDate;
            this.ModifyDate = creationDate;
        }
        /// <summary>
        /// Loads an existing file specification dictionary. Attributes are wrapped only when a /CI
        /// dictionary is present, otherwise the field stays null.
        /// </summary>
        internal PdfPortfolioItem(PdfCosDictionary dictionary)
        {
            this.nameKey = new PdfCosString();

            this.fileSpecification = new PdfFileSpecification(dictionary);

            // Get Collection Item Info if exists.
            PdfCosDictionary ciDictionary = dictionary[PdfNames.CI] as PdfCosDictionary;

            if (ciDictionary != null)
                this.attributes = new PdfPortfolioItemAttributes(ciDictionary);

            // Loading from an existing dictionary stamps the current time only on dates that are
            // not stored.
            var creationDate = DateTime.Now;
            // MinValue is what the date getters return when no date can be read, so only that case
            // is stamped.
            if (this.CreationDate == DateTime.MinValue)
                this.CreationDate = creationDate;
            if (this.ModifyDate == DateTime.MinValue)
                this.ModifyDate = creationDate;
        }
        /// <summary>
        /// Chains to the default constructor first. The Payload setter then overwrites the creation
        /// and modify dates just set with new timestamps.
        /// </summary>
        internal PdfPortfolioItem(byte[] data)
            : this()
        {
            this.Payload = data;
        }
        internal PdfFileSpecification FileSpecification
        {
            get { return this.fileSpecification; }
            set { this.fileSpecification = value; }
        }
        internal PdfCosString NameKey
        {
            get { return this.nameKey; }
            set { this.nameKey = value; }
        }
        public byte[] Payload
        {
            get
            {
                byte[] data = null;
                // Null if any link of the chain is missing.
                if (this.fileSpecification != null && this.fileSpecification.EmbeddedFile != null && this.fileSpecification.EmbeddedFile.FileStream != null)
                    data = this.fileSpecification.EmbeddedFile.FileStream.Data;

                return data;
            }
            set
            {
                // Null contents are rejected rather than cleared.
                if (value == null)
                    throw new ArgumentNullException("Data");

                if (this.fileSpecification == null)
                    this.fileSpecification = new PdfFileSpecification();

                if (this.fileSpecification.EmbeddedFile == null)
                    this.fileSpecification.EmbeddedFile = new PdfEmbeddedFileDictionary();

                if (this.fileSpecification.EmbeddedFile.FileStream == null)
                    this.fileSpecification.EmbeddedFile.FileStream = new PdfEmbeddedFileStream();

                this.fileSpecification.EmbeddedFile.FileStream.Data = value;

                // Update all dates that are changed by setting FileData.
                // If these dates need to set up it is up users responsibility
                // to set proper values.
                this.fileSpecification.EmbeddedFile.FileStream.CreationDate = DateTime.Now;
                this.fileSpecification.EmbeddedFile.FileStream.ModifyDate = DateTime.Now;
            }
        }
        public string FileName
        {
            get { return this.fileSpecification.FileName; }
            set
            {
                // Writes only on change, and updates nameKey together with the file specification
                // so both hold the same name.
                if (value != this.FileName)
                {
                    this.fileSpecification.FileName = value;
                    this.nameKey.Value = value;
                }
            }
        }
        public string MimeType
        {
            get
            {
                string mimeType = null;
                if (this.fileSpecification != null && this.fileSpecification.EmbeddedFile != null && this.fileSpecification.EmbeddedFile.FileStream != null)
                    mimeType = this.fileSpecification.EmbeddedFile.FileStream.MimeType;

                return mimeType;
            }
            set
            {
                if (this.fileSpecification == null)
                    this.fileSpecification = new PdfFileSpecification();

                if (this.fileSpecification.EmbeddedFile == null)
                    this.fileSpecification.EmbeddedFile = new PdfEmbeddedFileDictionary();

                if (this.fileSpecification.EmbeddedFile.FileStream == null)
                    this.fileSpecification.EmbeddedFile.FileStream = new PdfEmbeddedFileStream();

                // Changing the MIME type also refreshes the modify date, but not the creation
                // date.
                this.fileSpecification.EmbeddedFile.FileStream.MimeType = value;
                this.fileSpecification.EmbeddedFile.FileStream.ModifyDate = DateTime.Now;
            }
        }
        public string Description
        {
            get { return this.fileSpecification.Description; }
            set
            {
                this.fileSpecification.Description = value;
                // Goes through ModifyDate, so the new time lands on the embedded file stream
                // rather than on the file specification.
                this.ModifyDate = DateTime.Now;
            }
        }
        public DateTime CreationDate
        {
            get
            {
                DateTime date = DateTime.MinValue;
                if (this.fileSpecification != null && this.fileSpecification.EmbeddedFile != null && this.fileSpecification.EmbeddedFile.FileStream != null)
                    date = this.fileSpecification.EmbeddedFile.FileStream.CreationDate;

                return date;
            }
            // Creates missing links of the chain so a date can be set even on a loaded item with
            // no embedded stream.
            set
            {
                if (this.fileSpecification == null)
                    this.fileSpecification = new PdfFileSpecification();

                if (this.fileSpecification.EmbeddedFile == null)
                    this.fileSpecification.EmbeddedFile = new PdfEmbeddedFileDictionary();

                if (this.fileSpecification.EmbeddedFile.FileStream == null)
                    this.fileSpecification.EmbeddedFile.FileStream = new PdfEmbeddedFileStream();

                this.fileSpecification.EmbeddedFile.FileStream.CreationDate = value;
            }
        }
        public DateTime ModifyDate
        {
            get
            {
                DateTime date = DateTime.MinValue;
                if (this.fileSpecification != null && this.fileSpecification.EmbeddedFile != null && this.fileSpecification.EmbeddedFile.FileStream != null)
                    date = this.fileSpecification.EmbeddedFile.FileStream.ModifyDate;

                return date;
            }
            set
            {
                if (this.fileSpecification == null)
                    this.fileSpecification = new PdfFileSpecification();

                if (this.fileSpecification.EmbeddedFile == null)
                    this.fileSpecification.EmbeddedFile = new PdfEmbeddedFileDictionary();

                if (this.fileSpecification.EmbeddedFile.FileStream == null)
                    this.fileSpecification.EmbeddedFile.FileStream = new PdfEmbeddedFileStream();

                this.fileSpecification.EmbeddedFile.FileStream.ModifyDate = value;
            }
        }
        public PdfPortfolioItemAttributes Attributes
        {
            get { return this.attributes; }
            set
            {
                // Writes the attributes dictionary under /CI of the file specification, or null
                // when the attributes are cleared.
                if (this.attributes != value)
                {
                    this.attributes = value;

                    if (this.attributes != null)
                        this.fileSpecification.CosDictionary[PdfNames.CI] = this.attributes.CosDictionary;
                    else
                        this.fileSpecification.CosDictionary[PdfNames.CI] = null;
                }
            }
        }
        public PdfPortfolioFolder Folder
        {
            get { return this.folder; }
            // Held only in memory and not written into any dictionary here.
            set
            {
                // Explicit assignment.
                this.folder = value;
            }
        }
    }
}
