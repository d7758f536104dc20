using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.DigitalSignatures;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represent PDF document.
    /// </summary>
    public abstract class PdfDocument
    {
        protected PdfFile pdfFile;
        protected byte[] id;
        protected PdfSecurityHandler securityHandler;
        protected PdfDocumentSecurityStore documentSecurityStore;

        /// <summary>
        /// Each document starts with its own new file.
        /// </summary>
        protected PdfDocument()
        {
            this.pdfFile = new PdfFile();
        }

        internal PdfFile File
        {
            get
            {
                return this.pdfFile;
            }
        }

        public PdfCosDictionary CosDictionary
        {
            get 
            {
                return this.pdfFile.Catalog; 
            }
        }

        /// <summary>
        /// Gets document ID. 
        /// Document ID can be found in trailer dictionary under "ID" key.
        /// </summary>
        public byte[] ID
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        /// Gets PDF security handler.
        /// </summary>
        public PdfSecurityHandler SecurityHandler
        {
            get
            {
                return this.securityHandler;
            }
        }

        /// <summary>
        /// Gets or sets PDF document security store.
        /// </summary>
        public PdfDocumentSecurityStore DocumentSecurityStore
        {
            get
            {
                return this.documentSecurityStore;
            }
            // Assigning a store links its dictionary into the file dictionary under DSS; null
            // removes the entry.
            set
            {
                this.documentSecurityStore = value;

                if (this.documentSecurityStore == null)
                {
                    this.pdfFile.Catalog[PdfNames.DSS] = null;
                }
                else
                {
                    this.pdfFile.Catalog[PdfNames.DSS] = this.documentSecurityStore.CosDictionary;
                }
            }
        }

        protected virtual void InitDocument(PdfFile file)
        {
            // The ID is 16 random bytes from Random, which is not a cryptographic source.
            Random rnd = new Random();
            this.id = new byte[16];

            for (int i = 0; i < id.Length; i++)
            {
                this.id[i] = (byte)rnd.Next(256);
            }
        }

        protected virtual void UpdateFileAttachments()
        {
        }

        /// <summary>
        /// Saves document to specified stream.
        /// </summary>
        /// <param name="stream">Stream where document will be saved.</param>
        public void Save(Stream stream)
        {
            this.Save(stream, null);
        }

        /// <summary>
        /// Saves document to specified stream using specified security handler settings.
        /// </summary>
        /// <param name="stream">Stream where document will be saved.</param>
        /// <param name="securityHandler">Security handler.</param>
        public void Save(Stream stream, PdfSecurityHandler securityHandler)
        {
            this.Save(stream, securityHandler, false);
        }

        /// <summary>
        /// Saves document to specified stream using specified security handler settings.
        /// </summary>
        /// <param name="stream">Stream where document will be saved.</param>
        /// <param name="enableObjectCompression">Enables/disables compression for COS objects.</param>
        public void Save(Stream stream, bool enableObjectCompression)
        {
            this.Save(stream, null, enableObjectCompression);
        }

        /// <summary>
        /// Saves document to specified stream using specified security handler settings.
        /// </summary>
        /// <param name="stream">Stream where document will be saved.</param>
        /// <param name="securityHandler">Security handler.</param>
        /// <param name="enableObjectCompression">Enables/disables compression for COS objects.</param>
        public virtual void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            // A null security handler is passed on as it is.
            this.pdfFile.Save(stream, this.id, securityHandler, enableObjectCompression);
        }
    }
}
