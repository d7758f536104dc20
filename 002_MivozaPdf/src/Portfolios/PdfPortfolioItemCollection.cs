using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
namespace Mivoza.Pdf.Portfolios
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    /// <summary>
    /// Represents a collection of PDF portfolio items.
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    /// <seealso cref="PdfPortfolioItem"/>
    public class PdfPortfolioItemCollection : Collection<PdfPortfolioItem>
    {		
        /// <summary>
        /// Flat name tree pairs: item i's name is at 2*i and its file specification dictionary at
        /// 2*i+1, so the length stays even and always matches twice Count.
        /// </summary>
        private PdfCosArray mBookmark;

        internal PdfPortfolioItemCollection(PdfCosDictionary cosDictionary)
        {
            PdfCosDictionary namesDictionary = cosDictionary[Core.PdfNames.Names] as PdfCosDictionary;

            if (namesDictionary != null)
            {
                PdfCosDictionary embeddedFilesDictionary = namesDictionary[Core.PdfNames.EmbeddedFiles] as PdfCosDictionary;

                if (embeddedFilesDictionary != null)
                {
                    // Only an EmbeddedFiles dictionary under Names supplies entries; if either is
                    // missing the collection starts empty.
                    mBookmark = BuildNamesArray(embeddedFilesDictionary);
                }
            }

            if (mBookmark == null)
            {
                mBookmark = new PdfCosArray();
            }

            for (int idx = 0; idx < mBookmark.Length; idx += 2)
            {
                PdfCosDictionary valueDictionary = mBookmark[idx + 1] as PdfCosDictionary;
                PdfPortfolioItem component = new PdfPortfolioItem(valueDictionary);
                component.NameKey = mBookmark[idx] as PdfCosString;

                // Calls the base insert directly, because the override would add the pair to
                // mBookmark a second time.
                base.InsertItem(idx / 2, component);
            }
        }

        /// <summary>
        /// Gets the collection data
        /// </summary>
        internal PdfCosArray CosArray
        {
            get
            {
                return mBookmark;
            }
        }

        /// <summary>
        /// Builds a flat array of names and file specifications from the embedded files name tree.
        /// </summary>
        /// <param name="embddedFilesDictionary">The embdded files dictionary.</param>
        /// <returns></returns>
        private PdfCosArray BuildNamesArray(PdfCosDictionary embddedFilesDictionary)
        {
            PdfCosArray opcode = new PdfCosArray();
           
            CollectNames(opcode, embddedFilesDictionary);

            return opcode;
        }

        /// <summary>
        /// Collects the names and values of a name tree node and its kids.
        /// </summary>
        /// <param name="more">The list.</param>
        /// <param name="data">The dict.</param>
        private void CollectNames(PdfCosArray more, PdfCosDictionary data)
        {
            CollectNames(more, data, new List<PdfCosDictionary>());
        }

        /// <summary>
        /// Collects the names and values of a name tree node and its kids, visiting each node once.
        /// </summary>
        /// <param name="more">The list.</param>
        /// <param name="data">The dict.</param>
        /// <param name="visited">The nodes already visited.</param>
        private void CollectNames(PdfCosArray more, PdfCosDictionary data, List<PdfCosDictionary> visited)
        {
            if (data == null)
            {
                return;
            }

            // Nodes are compared by reference, so a Kids cycle or a shared kid is walked only once
            // instead of recursing without end.
            for (int v = 0; v < visited.Count; v++)
            {
                if (ReferenceEquals(visited[v], data))
                {
                    return;
                }
            }

            visited.Add(data);

            PdfCosArray namesArray = data[Core.PdfNames.Names] as PdfCosArray;
            if (namesArray != null)
            {
                // A trailing name with no value is ignored.
                for (int i = 0; i + 1 < namesArray.Length; i += 2)
                {
                    PdfCosString name = namesArray[i] as PdfCosString;
                    PdfCosDictionary dict = namesArray[i + 1] as PdfCosDictionary;

                    // Pairs whose value is not a dictionary are dropped as a whole, which keeps
                    // names and values aligned.
                    if (dict != null)
                    {                       
                        more.Add(name);
                        more.Add(dict);
                    }
                }
            }

            // A node's own Names come before its kids' entries, and kids are walked depth-first in
            // array order.
            PdfCosArray kids = data[Core.PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kidDictionary = kids[i] as PdfCosDictionary;

                    if (kidDictionary != null)
                    {
                        CollectNames(more, kidDictionary, visited);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts an item into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="newItem "/> should be inserted.</param>
        /// <param name="newItem">The object to insert.</param>
        protected override void InsertItem(int index, PdfPortfolioItem newItem)
        {
            // An item that IndexOf already finds is ignored without an error, and nothing is added
            // to mBookmark.
            if (this.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);

                // Runs after the base insert, so Count already includes the new item. For example,
                // the third item gets the current tick count followed by "3".
                if (string.IsNullOrEmpty(newItem.NameKey.Value))
                {
                    newItem.NameKey.Value = DateTime.Now.Ticks.ToString() + this.Count.ToString();
                }

                // Inserting at index 1 puts the name at 2 and the dictionary at 3, which shifts
                // later pairs by two and keeps them aligned.
                mBookmark.Insert(index * 2, newItem.NameKey);
                mBookmark.Insert(index * 2 + 1, newItem.FileSpecification.CosDictionary);
            }
        }

        /// <summary>
        /// Sets the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param> 
        /// <param name="newItem">The item.</param> 
        protected override void SetItem(int index, PdfPortfolioItem newItem)
        {
            base.SetItem(index, newItem);

            // The pair is replaced in place, so the positions of other pairs do not change.
            mBookmark[index * 2] = newItem.NameKey;
            mBookmark[index * 2 + 1] = newItem.FileSpecification.CosDictionary;
        }

        /// <summary>
        /// Removes the item at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param> 
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            // The value at 2*i+1 is removed first, so removing the name at 2*i does not shift the
            // value out of place.
            mBookmark.RemoveAt(index * 2 + 1);
            mBookmark.RemoveAt(index * 2);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            mBookmark.Clear();
            base.ClearItems();
        }

        /// <summary>
        /// Sorts the component.
        /// </summary>
        internal void UncheckDirectory()
        {
            // Encoding and then decoding with WinAnsi replaces each name with the form it takes in
            // that encoding, so sorting and lookups use that same text.
            PdfWinAnsiEncoding resources = PdfWinAnsiEncoding.Instance;

            for (int i = 0; i < this.Count; i++)
            {
                byte[] nameBytes = resources.Encode(this[i].NameKey.Value);
                this[i].NameKey.Value = resources.Decode(nameBytes, 0, nameBytes.Length);
            } 

            bool sorted = false;

            // Bubble sort that repeats until a pass makes no swap. An empty or one-item collection
            // finishes after one pass.
            while (!sorted)
            {
                sorted = true;

                for (int i = 0; i < this.Count - 1; i++)
                {
                    // Ordinal comparison orders names by character code, not by culture.
                    if (string.CompareOrdinal(this[i].NameKey.Value, this[i + 1].NameKey.Value) > 0)
                    {
                        PdfPortfolioItem tmp = this[i];
                        // Swapping through the indexer goes through SetItem, so mBookmark is
                        // reordered along with the items.
                        this[i] = this[i + 1];
                        this[i + 1] = tmp;

                        sorted = false;
                    }
                }
            } 
        }

        /// <summary>
        /// Gets an item with specified name.
        /// </summary>
        /// <param name="name">Item's name.</param>
        /// <returns>Retrieved item.</returns>
        /// <value>Item's name.</value>
        public PdfPortfolioItem this[string name]
        {
            get
            {
                PdfPortfolioItem searched = null;

                for (int i = 0; i < this.Count; i++)
                {
                    // Exact, case-sensitive match. The first match wins, and null is returned when
                    // nothing matches.
                    if (this[i].NameKey.Value == name)
                    {
                        searched = this[i];

                        break;
                    }
                }

                return searched;
            }
        }        
    }
}
