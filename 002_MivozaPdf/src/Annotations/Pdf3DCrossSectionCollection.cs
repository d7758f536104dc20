/*
 * Keeps a Collection of cross-section wrappers in step with the SA array of a COS dictionary.
 * Changes made through the Collection API are written through to SA. The overridden insert, set,
 * remove and clear hooks update the wrapper list and SA together. They create SA on the first
 * insert and store null once it is empty or cleared. The collection index is used directly as the
 * SA index when inserting or replacing.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents collection of 3D cross secions.
    /// </summary>
    public class Pdf3DCrossSectionCollection : Collection<Pdf3DCrossSection>
    {
        #region Fields

        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        #region internal and protected constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DCrossSectionCollection class that specified cos dictionary. 
        /// This constructors used internally and by object access layer.
        /// </summary>
        internal Pdf3DCrossSectionCollection(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;

            // A missing SA leaves the collection empty. SA is created only on a later insert.
            PdfCosArray cosArray = cosDictionary.GetArray("/SA", null);

            if (cosArray != null)
            {
                for (int i = 0; i < cosArray.Length; i++)
                {
                    PdfCosDictionary dict = cosArray[i] as PdfCosDictionary;
                    if (dict != null)
                    {
                        Pdf3DCrossSection item = new Pdf3DCrossSection(dict);
                        base.Add(item);
                    }
                }
            }
        }

        #endregion internal and protected constructors

        #endregion Constructors

        #region Methods

        #region protected interface

        protected override void InsertItem(int index, Pdf3DCrossSection newItem)
        {
            PdfCosArray cosArray = cosDictionary.GetArray("/SA", null);

            if (cosArray == null)
            {
                cosArray = new PdfCosArray();
                cosDictionary[PdfNames.SA] = cosArray;
            }

            // A dictionary already in SA is ignored, so adding the same cross section twice adds
            // it once to both the list and SA.
            if (cosArray.IndexOf(newItem.CosDictionary) == -1)
            {
                base.InsertItem(index, newItem);
                cosArray.Insert(index, newItem.CosDictionary);
            }
        }

        protected override void SetItem(int index, Pdf3DCrossSection newItem)
        {
            PdfCosArray cosArray = cosDictionary.GetArray("/SA", null);

            if (cosArray == null)
            {
                cosArray = new PdfCosArray();
                cosDictionary[PdfNames.SA] = cosArray;
            }

            // No duplicate check is made here; the entry at the same index is replaced in both the
            // list and SA.
            base.SetItem(index, newItem);
            cosArray[index] = newItem.CosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            Pdf3DCrossSection removedItem = this[index];
            base.RemoveItem(index);
            PdfCosArray cosArray = cosDictionary[PdfNames.SA] as PdfCosArray;

            if (cosArray != null)
            {
                // An SA left with no elements is replaced by null rather than kept as an empty
                // array.
                cosArray.Remove(removedItem.CosDictionary);
                if (cosArray.Length == 0)
                {
                    cosDictionary[PdfNames.SA] = null;
                }
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Storing null drops SA as a whole, including any non-dictionary elements it held.
            cosDictionary[PdfNames.SA] = null;
        }

        #endregion protected interface

        #endregion Methods
    }
}
