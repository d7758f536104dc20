/*
 * Wraps a collection sort dictionary, typed /CollectionSort when created new, and exposes its /S
 * entry as plain field names and its /A entry as ascending flags. Each getter accepts a single
 * value or an array and returns an array, or null when the entry is missing. The setters write
 * arrays.
 */
namespace Mivoza.Pdf.Portfolios
{
    using System;
    using Core;
    using Core.Cos;
    using Pcl;
	
    /// <summary>
    /// Represents a container of a document collection sorting information.
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    public class PdfPortfolioSortInformation
    {
        /// <summary>
        /// The internal constructor keeps the caller's dictionary itself, so changes made here
        /// change that dictionary.
        /// </summary>
        private PdfCosDictionary mResources;

        /// <summary>
        /// Creates a new instance of the PdfPortfolioSortInformation class.
        /// </summary>
        public PdfPortfolioSortInformation()
        {
            mResources = new PdfCosDictionary();

            mResources[PdfNames.Type] = PdfNames.CollectionSort;
        }

        internal PdfPortfolioSortInformation(PdfCosDictionary cosDictionary)
        {
            mResources = cosDictionary;
        }

        /// <summary>
        /// Gets the cos dictionary of the sort view
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return mResources;
            }
        }

        /// <summary>
        /// Gets sort ascending flags where applicable.
        /// </summary>
        public bool[] Ascending
        {
            get
            {
                bool[] ascending = null;

                // /A may be one boolean or an array of them; a single boolean is wrapped so that
                // both forms go through the same loop.
                PdfCosArray aArray = mResources[PdfNames.A] as PdfCosArray;
                if (aArray == null)
                {
                    PdfCosBoolean a = mResources[PdfNames.A] as PdfCosBoolean;
                    if (a != null)
                    {
                        aArray = new PdfCosArray();
                        aArray.Add(a);
                    }
                }
    
                if (aArray != null)
                {
                    ascending = new bool[aArray.Length];
                    for (int i = 0; i < ascending.Length; i++)
                    {
                        PdfCosBoolean a = aArray[i] as PdfCosBoolean;
                        if (a != null)
						{
                        ascending[i] = a.Value;
						}
                        else
                        {
                        // Array elements that are not booleans read as true.
                        ascending[i] = true; 
                        }
                    }
                }
    
                // Null when /A is missing or holds neither form.
                return ascending;
            }

            set
            {
                // A null or empty value removes /A instead of writing an empty array.
                if (value == null || value.Length == 0)
                {
                    mResources[PdfNames.A] = null;

                    return;
                }

                // Always written as an array, even for a single flag.
                PdfCosArray aArray = new PdfCosArray();
                for (int i = 0; i < value.Length; i++)
                {
                    aArray.Add(new PdfCosBoolean(value[i]));
                }
                   
                mResources[PdfNames.A] = aArray;
            }
        }

        /// <summary>
        /// Gets or sets an array of strings representing field names which values are used to sort documents.
        /// </summary>
        public string[] SortFields
        {
            get
            {
                string[] fieldNames = null;

                // /S may be one name or an array of names; a single name is wrapped the same way
                // as /A.
                PdfCosArray sArray = mResources[PdfNames.S] as PdfCosArray;
                if (sArray == null)
                {
                    PdfCosName s = mResources[PdfNames.S] as PdfCosName;
                    if (s != null)
                    {
                        sArray = new PdfCosArray();
                        sArray.Add(s);
                    }
                }

                if (sArray != null)
                {
                    fieldNames = new string[sArray.Length];
                    for (int i = 0; i < fieldNames.Length; i++)
                    {
                        string fieldName = sArray.GetElementAsString(i);

                        // The leading slash is removed before unescaping, so callers get bare
                        // field names.
                        if (fieldName.StartsWith("/"))
                        {
                            fieldName = fieldName.Substring(1);
                        } 

                        //name objects can contant escape symbols #xx
                        fieldName = PdfByteUtility.UnescapeName(fieldName);  

                        fieldNames[i] = fieldName;
                    }
                }

                return fieldNames;
            }
            set
            {
                if (value == null || value.Length == 0)
                {
                    // Unlike Ascending, an empty value is rejected with an exception instead of
                    // removing the entry.
                    throw new ArgumentNullException("SortFields", "SortFields property cannot be null or empty.");
                }

                PdfCosArray sArray = new PdfCosArray();

                for (int i = 0; i < value.Length; i++)
                {
                    // Each field is escaped and given a leading slash to form a name object, the
                    // reverse of the getter's steps.
                    string a = "/" + PdfByteUtility.EscapeName(value[i]);

                    sArray.Add(new PdfCosName(a));
                }

                mResources[PdfNames.S] = sArray;
            }
        }        
    }
}
