/*
 * Wraps a collection item dictionary whose entries are the user-defined attribute values of a
 * portfolio item or folder. The indexer and Keys turn public plain-string keys into stored PDF
 * names and back again, using a leading slash plus PdfByteUtility escaping, so keys round-trip
 * between them. The /Type entry is reserved and kept out of both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioItemAttributes
    {
        private PdfCosDictionary dictionary;
        /// <summary>
        /// A new dictionary is tagged as a collection item before any attribute is added.
        /// </summary>
        public PdfPortfolioItemAttributes()
        {
            this.dictionary = new PdfCosDictionary();
            this.dictionary[PdfNames.Type] = PdfNames.CollectionItem;
        }
        internal PdfPortfolioItemAttributes(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }
        internal PdfCosDictionary CosDictionary
        {
            get { return this.dictionary; }
        }
        public PdfCosObject this[string attributeKey]
        {
            get
            {
                if (string.IsNullOrEmpty(attributeKey))
                    throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");

                // Public keys are plain strings, while the stored keys are names with a leading
                // slash, encoded through PdfByteUtility.
                attributeKey = "/" + PdfByteUtility.EscapeName(attributeKey);
                return this.dictionary[attributeKey];
            }
            set
            {
                if (string.IsNullOrEmpty(attributeKey))
                    throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");

                // Only the exact string "Type" is blocked. The check happens before escaping, so
                // it compares the caller's key as given.
                if (attributeKey == "Type")
                    throw new ArgumentException("'Type' is a reserved key, it cannot be used as an attribute key.", "attributeKey");

                attributeKey = "/" + PdfByteUtility.EscapeName(attributeKey);

                // Assigning null deletes the entry instead of storing a null value.
                if (value != null)
                {
                    this.dictionary[attributeKey] = value;
                }
                else
                {
                    // Remove the attribute.
                    this.dictionary.RemoveKey(attributeKey);
                }
            }
        }
        public string[] Keys
        {
            get
            {
                List<string> keys = new List<string>();

                // Each stored key has its leading slash removed and its name escaping undone, so
                // the results can be passed straight back to the indexer. The /Type entry is
                // skipped.
                string[] cosKeys = this.dictionary.Keys;
                for (int i = 0; i < cosKeys.Length; i++)
                {
                    if (cosKeys[i] == "/Type")
                        continue;

                    string key = PdfByteUtility.UnescapeName(cosKeys[i].Substring(1));
                    keys.Add(key);
                }

                return keys.ToArray();
            }
        }
    }
}
