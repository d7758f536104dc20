/*
 * Wraps a signature dictionary in a PdfSignatureDictionary and exposes its signer text entries
 * plus byte positions recorded by that wrapper. The string properties read through
 * GetKeyValueAsString with an empty-string default and write PdfCosString values, so a missing
 * entry reads as "" rather than null.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Represents PDF digital signature dictionary.
    /// </summary>
    public class PdfDigitalSignature : PdfCosObject
    {
        PdfSignatureDictionary dictionaryWrapper;
        /// <summary>
        /// Read and written only through SignatureSize; nothing else in this class uses it.
        /// </summary>
        int signatureSize = 4;

        internal PdfDigitalSignature(PdfCosDictionary dictionaryCos)
        {
            this.dictionaryWrapper = new PdfSignatureDictionary(dictionaryCos);
            // Cleared right after wrapping so the loaded dictionary does not count as changed
            // until a property is set.
            this.dictionaryWrapper.IsModified = false;
        }

        internal PdfSignatureDictionary DictionaryWrapper
        {
            get
            {
                return this.dictionaryWrapper;
            }
        }

        internal int SignatureSize
        {
            get
            {
                return this.signatureSize;
            }
            set
            {
                this.signatureSize = value;
            }
        }

        /// <summary>
        /// These three properties return positions held by the wrapper; ContentLength returns the
        /// wrapper's ContentsEnd value as is.
        /// </summary>
        internal long ContentOffset
        {
            get
            {
                return this.dictionaryWrapper.ContentsStart;
            }
        }

        internal long ContentLength
        {
            get
            {
                return this.dictionaryWrapper.ContentsEnd;
            }
        }

        internal long ByteRangeOffset
        {
            get
            {
                return this.dictionaryWrapper.ByteRangeStart;
            }
        }

        #region properties (public)

        /// <summary>
        /// Gets or sets location where signing happens.
        /// </summary>
        public string Location
        {
            get
            {
                return this.dictionaryWrapper.GetKeyValueAsString(PdfNames.Location, "");
            }
            set
            {
                // A null value is passed to the dictionary as null instead of being wrapped; the
                // other three setters follow the same pattern.
                this.dictionaryWrapper[PdfNames.Location] = value == null ? null : new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets reason for signing.
        /// </summary>
        public string Reason
        {
            get
            {
                return this.dictionaryWrapper.GetKeyValueAsString(PdfNames.Reason, "");
            }
            set
            {
                this.dictionaryWrapper[PdfNames.Reason] = value == null ? null : new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets name of person who signs the documents.
        /// </summary>
        public string Name
        {
            get
            {
                return this.dictionaryWrapper.GetKeyValueAsString(PdfNames.Name, "");
            }
            set
            {
                this.dictionaryWrapper[PdfNames.Name] = value == null ? null : new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets informations that can be used to contact the signing person.
        /// </summary>
        public string ContactInfo
        {
            get
            {
                return this.dictionaryWrapper.GetKeyValueAsString(PdfNames.ContactInfo, "");
            }
            set
            {
                this.dictionaryWrapper[PdfNames.ContactInfo] = value == null ? null : new PdfCosString(value);
            }
        }

        #endregion
    }
}
