/*
 * Holds the document security store dictionary and three item collections bound to its Certs,
 * OCSPs and CRLs arrays. Each collection wraps a PdfCosArray, and its overrides mirror every
 * insert, set, remove and clear into that array, so edits made through a bound collection change
 * the dictionary too. The setters keep each field and its dictionary entry in step, and
 * CosDictionary is what PdfDocument places in the catalog under DSS.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Represents PDF Document Security Store.
    /// </summary>
    /// <remarks>
    /// Document Security Store is used for storing validation informations.
    /// </remarks>
    public class PdfDocumentSecurityStore
    {
        PdfCosDictionary docSecurityStore;
        PdfDocumentSecurityStoreItemCollection certs;
        PdfDocumentSecurityStoreItemCollection ocsps;
        PdfDocumentSecurityStoreItemCollection crls;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDocumentSecurityStore"/> class.
        /// </summary>
        public PdfDocumentSecurityStore()
        {
            // A new store starts with only its Type entry; the three collections stay null until
            // assigned.
            this.docSecurityStore = new PdfCosDictionaryContainer();
            this.docSecurityStore[PdfNames.Type] = PdfNames.DSS;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDocumentSecurityStore"/> class.
        /// </summary>
        /// <param name="cosDocumentSecurityStore">Document security store dictionary.</param>
        public PdfDocumentSecurityStore(PdfCosDictionary cosDocumentSecurityStore)
        {
            // The given dictionary is kept as is, so changes made through this store land in it.
            this.docSecurityStore = cosDocumentSecurityStore;

            PdfCosArray certsArray = cosDocumentSecurityStore[PdfNames.Certs] as PdfCosArray;

            // A collection is built only for an entry present as an array; a missing or non-array
            // entry leaves the property null.
            if (certsArray != null)
            {
                this.certs = new PdfDocumentSecurityStoreItemCollection(certsArray);
            }

            // This local shares the field's name; the field is reached through this below.
            PdfCosArray ocsps = cosDocumentSecurityStore[PdfNames.OCSPs] as PdfCosArray;

            if (ocsps != null)
            {
                this.ocsps = new PdfDocumentSecurityStoreItemCollection(ocsps);
            }

            PdfCosArray crlsArray = cosDocumentSecurityStore[PdfNames.CRLs] as PdfCosArray;

            if (crlsArray != null)
            {
                this.crls = new PdfDocumentSecurityStoreItemCollection(crlsArray);
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.docSecurityStore;
            }
        }

        /// <summary>
        /// Gets or sets certificates collection.
        /// </summary>
        public PdfDocumentSecurityStoreItemCollection Certificates
        {
            get
            {
                return this.certs;
            }
            set
            {
                this.certs = value;

                // Null writes a null value under the key rather than an empty array.
                if (this.certs == null)
                {
                    this.docSecurityStore[PdfNames.Certs] = null;
                }
                else
                {
                    // The collection's own array is stored, so later edits through the collection
                    // show up in the dictionary.
                    this.docSecurityStore[PdfNames.Certs] = this.certs.Collection;
                }
            }
        }

        /// <summary>
        /// Gets or sets the OCSP responses collection.
        /// </summary>
        public PdfDocumentSecurityStoreItemCollection OCSPs
        {
            get
            {
                return this.ocsps;
            }
            set
            {
                this.ocsps = value;

                if (this.ocsps == null)
                {
                    this.docSecurityStore[PdfNames.OCSPs] = null;
                }
                else
                {
                    // Same binding as Certificates, under the OCSPs key.
                    this.docSecurityStore[PdfNames.OCSPs] = this.ocsps.Collection;
                }
            }
        }

        /// <summary>
        /// Gets or sets certificate revocation list collection.
        /// </summary>
        public PdfDocumentSecurityStoreItemCollection CertificateRevocationLists
        {
            get
            {
                return this.crls;
            }
            set
            {
                this.crls = value;

                if (this.crls == null)
                {
                    this.docSecurityStore[PdfNames.CRLs] = null;
                }
                else
                {
                    // Same binding again, under the CRLs key.
                    this.docSecurityStore[PdfNames.CRLs] = this.crls.Collection;
                }
            }
        }
    }
}
