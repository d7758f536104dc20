/*
 * Keeps a list of page labeling ranges in step with the document catalog's page labels tree, whose
 * Nums array stores alternating entries of a starting page number and a range dictionary. The
 * constructor walks any existing tree into the list. Each insert, replace, remove or clear then
 * mirrors the change into the root Nums array, where list index i maps to array positions 2i and
 * 2i+1. Before an insert or replace, a tree that uses Kids is first rebuilt as one root Nums
 * array, so those index positions line up with the list.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Defines a page labeling range collection.
    /// </summary>
    public class PdfPageLabelingRangeCollection : Collection<PdfPageLabelingRange>
    {
        /// <summary>
        /// Catalog dictionary that owns the page labels entry; every lookup reads it again, so
        /// replacing the entry here is seen by later calls.
        /// </summary>
        private PdfCosDictionary catalog;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPageLabelingRangeCollection"/> class.
        /// </summary>
        internal PdfPageLabelingRangeCollection(PdfCosDictionary catalog)
        {
            this.catalog = catalog;

            // A missing page labels entry, or one that is not a dictionary, leaves the collection
            // empty.
            PdfCosDictionary dictionary = catalog[PdfNames.PageLabels] as PdfCosDictionary;
            if (dictionary != null)
            {
                LoadRanges(dictionary);
            }
        }

        /// <summary>
        /// Depth-first walk that appends a node's Kids subtrees before the node's own Nums pairs,
        /// so ranges land in tree order.
        /// </summary>
        private void LoadRanges(PdfCosDictionary node)
        {
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            int kidIndex;
            PdfCosDictionary dictionary;
            if (kids != null)
            {
                for (kidIndex = 0; kidIndex < kids.Length; kidIndex++)
                {
                    dictionary = kids[kidIndex] as PdfCosDictionary;
                    // Kids entries that are not dictionaries are skipped.
                    if (dictionary != null)
                    {
                        LoadRanges(dictionary);
                    }
                }
            }
            PdfCosArray nums = node[PdfNames.Nums] as PdfCosArray;
            if (nums != null)
            {
                // Stepping by two up to Length - 1 reads whole pairs only; with five elements,
                // pairs start at 0 and 2 and the last element is ignored.
                for (int i = 0; i < nums.Length - 1; i += 2)
                {
                    int pageNumber = nums.GetElementAsInt(i);
                    // If the value is not a dictionary, null is passed on to the range
                    // constructor.
                    dictionary = nums[i + 1] as PdfCosDictionary;
                    PdfPageLabelingRange plRange = new PdfPageLabelingRange(dictionary);
                    plRange.DocumentPageNumber = pageNumber;
                    // Calls the base insert so that loading does not run the override, which would
                    // write the pair back into the Nums array.
                    base.InsertItem(Count, plRange);
                }
            }
        }

        /// <summary>
        /// Returns the root Nums array; with create set, it adds a missing page labels dictionary
        /// and a missing Nums array, otherwise it returns null when either is absent.
        /// </summary>
        private PdfCosArray GetNumsArray(bool create)
        {
            PdfCosArray nums = null;
            PdfCosDictionary dictionary = this.catalog[PdfNames.PageLabels] as PdfCosDictionary;
            if (dictionary == null)
            {
                if (create)
                {
                    dictionary = new PdfCosDictionaryContainer();
                    this.catalog[PdfNames.PageLabels] = dictionary;
                }
            }

            if (dictionary != null)
            {
                nums = dictionary[PdfNames.Nums] as PdfCosArray;
                if (nums == null)
                {
                    if (create)
                    {
                        nums = new PdfCosArray();
                        dictionary[PdfNames.Nums] = nums;
                    }
                }
            }

            return nums;
        }

        /// <summary>
        /// Inserts into the list and then into the Nums array; inserting at index 1 places the page
        /// number at position 2 and the dictionary at position 3.
        /// </summary>
        protected override void InsertItem(int index, PdfPageLabelingRange newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("PageLabelingRange");
            }

            // Flattening runs before the base insert, so the rebuilt array holds only the existing
            // ranges and the new pair is added once below.
            FlattenRanges();

            base.InsertItem(index, newItem);

            PdfCosArray nums = GetNumsArray(true);
            nums.Insert(2 * index, new PdfCosNumber(newItem.DocumentPageNumber));
            nums.Insert(2 * index + 1, newItem.Dictionary);
        }

        /// <summary>
        /// Replaces a page labels tree that uses Kids with a single root Nums array holding the
        /// loaded ranges in list order. A tree without Kids is left as it is.
        /// </summary>
        private void FlattenRanges()
        {
            PdfCosDictionary labels = this.catalog[PdfNames.PageLabels] as PdfCosDictionary;
            if (labels == null || labels[PdfNames.Kids] as PdfCosArray == null)
            {
                return;
            }

            // Drops the whole existing tree, Kids included, for an empty dictionary that
            // GetNumsArray then fills.
            this.catalog[PdfNames.PageLabels] = new PdfCosDictionaryContainer();
            PdfCosArray nums = GetNumsArray(true);
            for (int i = 0; i < Count; i++)
            {
                nums.Insert(2 * i, new PdfCosNumber(this[i].DocumentPageNumber));
                nums.Insert(2 * i + 1, this[i].Dictionary);
            }
        }

        protected override void SetItem(int index, PdfPageLabelingRange newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("PageLabelingRange");
            }

            FlattenRanges();
            base.SetItem(index, newItem);

            PdfCosArray nums = GetNumsArray(true);
            // Overwrites both slots of the pair in place, leaving the array length unchanged.
            nums[2 * index] = new PdfCosNumber(newItem.DocumentPageNumber);
            nums[2 * index + 1] = newItem.Dictionary;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            PdfCosArray nums = GetNumsArray(false);

            if (nums != null)
            {
                // With no Nums array, only the list entry is removed.
                nums.RemoveAt(2 * index);
                nums.RemoveAt(2 * index); // indexes moved down by -1.
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            PdfCosArray nums = GetNumsArray(false);

            if (nums != null)
            {
                // Empties the Nums array but keeps the page labels dictionary in the catalog.
                nums.Clear();
            }
        }
    }
}
