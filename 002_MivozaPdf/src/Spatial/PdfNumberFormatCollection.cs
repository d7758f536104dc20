/*
 * Keeps a list of PdfNumberFormat objects and the COS array of their dictionaries in step. Each
 * list operation is overridden to make the matching change on the array. When loading, items are
 * added through base.InsertItem, which bypasses the override, so the existing array is not written
 * back into itself.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents the collection of the NumberFormat.
    /// </summary>
    public class PdfNumberFormatCollection : Collection<PdfNumberFormat>
    {
        /// <summary>
        /// Backing array exposed through CosArray; every override below edits it after changing the
        /// list.
        /// </summary>
        private PdfCosArray cosNumberFormats = null;

        /// <summary>
        /// Creates a new instance of PdfNumberFormatCollection.
        /// </summary>
        public PdfNumberFormatCollection()
        {
            cosNumberFormats = new PdfCosArray();
        }

        /// <summary>
        /// Non-dictionary elements are skipped, and each loaded format is appended after the
        /// formats already loaded, so the list stays in array order.
        /// </summary>
        internal PdfNumberFormatCollection(PdfCosArray cosArray)
        {
            this.cosNumberFormats = cosArray;

            for (int arrayIndex = 0; arrayIndex < cosArray.Length; arrayIndex++)
            {
                PdfCosDictionary cosDictionary = cosArray[arrayIndex] as PdfCosDictionary;
                if (cosDictionary != null)
                {
                    PdfNumberFormat numberFormat = new PdfNumberFormat(cosDictionary);
                    base.InsertItem(this.Count, numberFormat);
                }
            }
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return cosNumberFormats;
            }
        }

        protected override void InsertItem(int index, PdfNumberFormat numberFormat)
        {
            base.InsertItem(index, numberFormat);
            // The IndexOf check stops a dictionary that is already in the array from being added
            // again. Inserting the same format twice therefore grows the list by two but the array
            // by one.
            if (cosNumberFormats.IndexOf(numberFormat.CosDictionary) == -1)
            {
                cosNumberFormats.Insert(index, numberFormat.CosDictionary);
            }
        }

        protected override void SetItem(int index, PdfNumberFormat viewport)
        {
            // Replaces the list item and the old dictionary in the backing array.
            PdfNumberFormat oldFormat = this[index];
            base.SetItem(index, viewport);
            // The old dictionary's position is looked up before it is removed, so the new
            // dictionary takes the same slot. If the old one is not in the array, the new
            // dictionary is appended at the end.
            int cosIndex = cosNumberFormats.IndexOf(oldFormat.CosDictionary);
            if (cosIndex != -1)
            {
                cosNumberFormats.Remove(oldFormat.CosDictionary);
                cosNumberFormats.Insert(cosIndex, viewport.CosDictionary);
            }
            else
            {
                cosNumberFormats.Insert(cosNumberFormats.Length, viewport.CosDictionary);
            }
        }

        protected override void RemoveItem(int index)
        {
            PdfNumberFormat numberFormat = this[index];
            base.RemoveItem(index);
            // The dictionary is removed from the array by value, not by index.
            cosNumberFormats.Remove(numberFormat.CosDictionary);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            cosNumberFormats.Clear();
        }
    }
}
