/*
 * Keeps a schema dictionary and a lookup of its field definitions in step. The indexer writes or
 * removes an entry in both at once. Stored keys are the escaped name with a leading slash, and
 * Keys strips the slash and unescapes to return the caller's form. Loading from a dictionary wraps
 * each entry whose value is a dictionary, so a name-valued /Type entry is not taken as a field.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioAttributeDefinitions
    {
        private PdfCosDictionary dictionary;
        /// <summary>
        /// Keyed by the same slash-prefixed, escaped names as the schema dictionary, so both can be
        /// updated with one key.
        /// </summary>
        private Dictionary<string, PdfPortfolioAttributeDefinition> definitions;

        public PdfPortfolioAttributeDefinitions()
        {
            dictionary = new PdfCosDictionary();
            dictionary[PdfNames.Type] = PdfNames.CollectionSchema;

            definitions = new Dictionary<string, PdfPortfolioAttributeDefinition>();
        }

        internal PdfPortfolioAttributeDefinitions(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;

            definitions = new Dictionary<string, PdfPortfolioAttributeDefinition>();

            // Every key is visited; entries whose value is not a dictionary are skipped.
            string[] keys = dictionary.Keys;
            foreach (string key in keys)
            {
                PdfCosDictionary fieldDictionary = dictionary[key] as PdfCosDictionary;

                if (fieldDictionary != null)
                {
                    PdfPortfolioAttributeDefinition definition = new PdfPortfolioAttributeDefinition(fieldDictionary);

                    definitions[key] = definition;
                }
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        public PdfPortfolioAttributeDefinition this[string key]
        {
            get
            {
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("key", "key cannot be null or empty.");
                }

                // Example: "Size" becomes "/Size" (plus any escaping) before the lookup, and a key
                // with no definition returns null.
                key = "/" + PdfByteUtility.EscapeName(key);

                if (definitions.ContainsKey(key))
                {
                    return definitions[key];
                }

                return null;
            }
            set
            {
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("key", "key cannot be null or empty.");
                }

                // The reserved-name test uses the raw key, before the slash and escaping are
                // added.
                if (key == "Type")
                {
                    throw new ArgumentException("'Type' is a reserved key.", "key");
                }

                key = "/" + PdfByteUtility.EscapeName(key);
                if (value != null)
                {
                    // set valueg
                    dictionary[key] = value.CosDictionary;
                    definitions[key] = value;
                }
                else
                {
                    // A null value removes the key from both the lookup and the schema dictionary.
                    if (definitions.ContainsKey(key))
                    {
                        definitions.Remove(key);
                    }

                    dictionary.RemoveKey(key);
                }
            }
        }

        public string[] Keys
        {
            get
            {
                // The order comes from the Dictionary's enumeration, so it is not guaranteed to
                // match the order in the file.
                string[] keys = new string[definitions.Count];
                definitions.Keys.CopyTo(keys, 0);

                for (int i = 0; i < keys.Length; i++)
                {
                    // Removes the leading slash and converts back with UnescapeName, the counterpart
                    // to the conversion used by the indexer.
                    keys[i] = PdfByteUtility.UnescapeName(keys[i].Substring(1));
                }

                return keys;
            }
        }
    }

}
