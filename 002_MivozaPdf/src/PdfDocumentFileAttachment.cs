/*
 * Presents a file embedded in a PDF as one object over a chain of file specification, embedded
 * file dictionary and embedded file stream. The data, MIME type and dates live on the stream; the
 * file name, description and relationship live on the specification. The getters return null or
 * DateTime.MinValue when any link of the chain is missing. The setters for data, MIME type and
 * dates build the missing links first. A separate string mirrors the file name and is exposed
 * internally as Name.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents file attachment to PDF document.
    /// </summary>
    public class PdfDocumentFileAttachment
    {
        /// <summary>
        /// Root of the chain; the Payload, MimeType and date setters create it if it is null.
        /// </summary>
        PdfFileSpecification fileWrapper;
        /// <summary>
        /// Mirror of the file name, updated only by the FileName setter.
        /// </summary>
        PdfCosString descCos;

        /// <summary>
        /// Initializes new instance of <see cref="PdfDocumentFileAttachment"/> class.
        /// </summary>
        public PdfDocumentFileAttachment()
        {
            // Builds the chain from the stream up, so the file specification is complete before
            // any property is set.
            PdfEmbeddedFileStream paCos = new PdfEmbeddedFileStream();
            PdfEmbeddedFileDictionary fileSpecCos = new PdfEmbeddedFileDictionary();
            fileSpecCos.FileStream = paCos;
            this.fileWrapper = new PdfFileSpecification();
            this.fileWrapper.EmbeddedFile = fileSpecCos;
            // Needs fileWrapper to exist, since the setter writes into its dictionary.
            this.RelationshipToOwner = PdfFileAttachmentRelationship.Unspecified;
            this.descCos = new PdfCosString();

            // One timestamp is shared, so the creation and modification dates start equal.
            DateTime now = DateTime.Now;
            this.CreationDate = now;
            this.ModifyDate = now;
        }

        /// <summary>
        /// A loaded attachment gets its creation and modification dates set to now only when
        /// it holds no values for them.
        /// </summary>
        internal PdfDocumentFileAttachment(PdfCosDictionary cosFileAttachment)
        {
            // Name starts empty here and is not filled from the loaded file name.
            this.descCos = new PdfCosString();
            this.fileWrapper = new PdfFileSpecification(cosFileAttachment);

            DateTime now = DateTime.Now;
            // MinValue comes back both when the date is unset and when the chain is incomplete; in
            // the second case the setter builds the missing parts.
            if (this.CreationDate == DateTime.MinValue)
            {
                this.CreationDate = now;
            }

            if (this.ModifyDate == DateTime.MinValue)
            {
                this.ModifyDate = now;
            }
        }

        /// <summary>
        /// Initializes new instance of <see cref="PdfDocumentFileAttachment"/> class with specified file data.
        /// </summary>
        /// <param name="fileData">File data.</param>
        public PdfDocumentFileAttachment(byte[] fileData)
            : this()
        {
            // Runs after the parameterless constructor, so the chain already exists; a null array
            // throws.
            this.Payload = fileData;
        }

        internal PdfFileSpecification FileSpec
        {
            get
            {
                return this.fileWrapper;
            }
            set
            {
                this.fileWrapper = value;
            }
        }

        internal PdfCosString Name
        {
            get
            {
                return this.descCos;
            }
            set
            {
                this.descCos = value;
            }
        }

        /// <summary>
        /// Gets or sets file relationship to owner.
        /// </summary>
        public PdfFileAttachmentRelationship RelationshipToOwner
        {
            get
            {
                PdfFileAttachmentRelationship relationshipToOwner = PdfFileAttachmentRelationship.Unspecified;
                // Reads the name with its leading slash and falls back to "/Unspecified" when the
                // key is absent.
                string relationshipToOwnerString = this.fileWrapper.CosDictionary.GetString("/AFRelationship", "/Unspecified");

                // Any name not matched below, including "/Unspecified", gives Unspecified.
                if (relationshipToOwnerString == "/Source")
                {
                    relationshipToOwner = PdfFileAttachmentRelationship.Source;
                }
                else if (relationshipToOwnerString == "/Data")
                {
                    relationshipToOwner = PdfFileAttachmentRelationship.Data;
                }
                else if (relationshipToOwnerString == "/Alternative")
                {
                    relationshipToOwner = PdfFileAttachmentRelationship.Alternative;
                }
                else if (relationshipToOwnerString == "/Supplement")
                {
                    relationshipToOwner = PdfFileAttachmentRelationship.Supplement;
                }

                return relationshipToOwner;
            }
            set
            {
                // Writes the enum name with a slash; for example, Supplement becomes
                // "/Supplement", which the getter parses back.
                this.fileWrapper.CosDictionary["/AFRelationship"] = new PdfCosName("/" + value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets actual file data.
        /// </summary>
        public byte[] Payload
        {
            get
            {
                byte[] payload = null;

                // Null is returned if any link of the chain is missing.
                if (this.fileWrapper != null && this.fileWrapper.EmbeddedFile != null && this.fileWrapper.EmbeddedFile.FileStream != null)
                {
                    payload = this.fileWrapper.EmbeddedFile.FileStream.Data;
                }

                return payload;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Data");
                }

                // Missing links are created in order, each on top of the one before it.
                if (this.fileWrapper == null)
                {
                    this.fileWrapper = new PdfFileSpecification();
                }

                if (this.fileWrapper.EmbeddedFile == null)
                {
                    this.fileWrapper.EmbeddedFile = new PdfEmbeddedFileDictionary();
                }

                if (this.fileWrapper.EmbeddedFile.FileStream == null)
                {
                    this.fileWrapper.EmbeddedFile.FileStream = new PdfEmbeddedFileStream();
                }

                this.fileWrapper.EmbeddedFile.FileStream.Data = value;
                // Replacing the data resets both dates, the creation date included. Each call to
                // DateTime.Now is separate, so the two values may differ slightly.
                this.fileWrapper.EmbeddedFile.FileStream.CreationDate = DateTime.Now;
                this.fileWrapper.EmbeddedFile.FileStream.ModifyDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Gets or sets file name.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileWrapper.FileName;
            }
            set
            {
                // Only a change is written, and it updates both the specification and the Name
                // mirror.
                if (value != this.FileName)
                {
                    this.fileWrapper.FileName = value;
                    this.descCos.Value = value;
                }
            }
        }

        public string MimeType
        {
            get
            {
                string mimeType = null;

                if (this.fileWrapper != null && this.fileWrapper.EmbeddedFile != null && this.fileWrapper.EmbeddedFile.FileStream != null)
                {
                    mimeType = this.fileWrapper.EmbeddedFile.FileStream.MimeType;
                }

                return mimeType;
            }
            set
            {
                if (this.fileWrapper == null)
                {
                    this.fileWrapper = new PdfFileSpecification();
                }

                if (this.fileWrapper.EmbeddedFile == null)
                {
                    this.fileWrapper.EmbeddedFile = new PdfEmbeddedFileDictionary();
                }

                if (this.fileWrapper.EmbeddedFile.FileStream == null)
                {
                    this.fileWrapper.EmbeddedFile.FileStream = new PdfEmbeddedFileStream();
                }

                this.fileWrapper.EmbeddedFile.FileStream.MimeType = value;
                // A new MIME type counts as a change and stamps the stream's modification date.
                this.fileWrapper.EmbeddedFile.FileStream.ModifyDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Gets or sets file description.
        /// </summary>
        public string Description
        {
            get
            {
                return this.fileWrapper.Description;
            }
            set
            {
                this.fileWrapper.Description = value;
                // Goes through the ModifyDate property, which builds the chain if needed before
                // stamping.
                this.ModifyDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Gets or sets file creation date.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                // MinValue signals a missing chain or unset date, which the loading constructor
                // relies on.
                DateTime d = DateTime.MinValue;

                if (this.fileWrapper != null && this.fileWrapper.EmbeddedFile != null && this.fileWrapper.EmbeddedFile.FileStream != null)
                {
                    d = this.fileWrapper.EmbeddedFile.FileStream.CreationDate;
                }

                return d;
            }
            set
            {
                // The date setters build the chain the same way Payload does, but stamp nothing
                // else.
                if (this.fileWrapper == null)
                {
                    this.fileWrapper = new PdfFileSpecification();
                }

                if (this.fileWrapper.EmbeddedFile == null)
                {
                    this.fileWrapper.EmbeddedFile = new PdfEmbeddedFileDictionary();
                }

                if (this.fileWrapper.EmbeddedFile.FileStream == null)
                {
                    this.fileWrapper.EmbeddedFile.FileStream = new PdfEmbeddedFileStream();
                }

                this.fileWrapper.EmbeddedFile.FileStream.CreationDate = value;
            }
        }

        /// <summary>
        /// Gets or sets modification date.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                DateTime d = DateTime.MinValue;

                if (this.fileWrapper != null && this.fileWrapper.EmbeddedFile != null && this.fileWrapper.EmbeddedFile.FileStream != null)
                {
                    d = this.fileWrapper.EmbeddedFile.FileStream.ModifyDate;
                }

                return d;
            }
            set
            {
                if (this.fileWrapper == null)
                {
                    this.fileWrapper = new PdfFileSpecification();
                }

                if (this.fileWrapper.EmbeddedFile == null)
                {
                    this.fileWrapper.EmbeddedFile = new PdfEmbeddedFileDictionary();
                }

                if (this.fileWrapper.EmbeddedFile.FileStream == null)
                {
                    this.fileWrapper.EmbeddedFile.FileStream = new PdfEmbeddedFileStream();
                }

                // Sets only the modification date; the creation date is left untouched.
                this.fileWrapper.EmbeddedFile.FileStream.ModifyDate = value;
            }
        }
    }
}
