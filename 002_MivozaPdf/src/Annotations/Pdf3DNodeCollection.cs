/*
 * Keeps a Collection of Pdf3DNode wrappers in step with the NA array of a COS dictionary. The
 * constructor wraps each dictionary element of NA. After that, the overridden insert, set, remove
 * and clear hooks change the list and NA together. They create NA on the first insert and store
 * null once it empties or the collection is cleared. Each hook finds the affected node's own
 * dictionary in NA instead of reusing the list index.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a collection of 3D nodes.
    /// </summary>
    public class Pdf3DNodeCollection : Collection<Pdf3DNode>
    {
        #region Fields

        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        #region internal and protected constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DNodeCollection class that specified cosDictionary. 
        /// This constructors used internally and by object access layer.
        /// </summary>
        /// <param name="cosDictionary">Dictionary.</param>
        internal Pdf3DNodeCollection(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;

            // Only dictionary entries in NA are wrapped. If some entries are skipped, collection
            // indices and NA indices drift apart, so the overrides below find each node's own
            // position in NA.
            PdfCosArray cosArray = cosDictionary.GetArray("/NA", null);

            if (cosArray != null)
            {
                for (int i = 0; i < cosArray.Length; i++)
                {
                    PdfCosDictionary dict = cosArray[i] as PdfCosDictionary;
                    if (dict != null)
                    {
                        Pdf3DNode item = new Pdf3DNode(dict);
                        // Items.Add skips the InsertItem override. That override would find this
                        // dictionary already in NA and drop it.
                        Items.Add(item);
                    }
                }
            }
        }

        #endregion internal and protected constructors

        #endregion Constructors

        #region Methods

        #region protected interface

        protected override void InsertItem(int index, Pdf3DNode newItem)
        {
            PdfCosArray cosArray = cosDictionary.GetArray("/NA", null);

            if (cosArray == null)
            {
                cosArray = new PdfCosArray();
                cosDictionary[PdfNames.NA] = cosArray;
            }

            // A node whose dictionary is already in NA is ignored, so the same node is never
            // listed twice.
            if (cosArray.IndexOf(newItem.CosDictionary) == -1)
            {
                // Read before base.InsertItem shifts this[index]. E.g. NA = [d0, x, d1] with list
                // [d0, d1]: Insert(1, n) finds d1 at 2 and gives NA [d0, x, n, d1]. Inserting at
                // Count appends.
                int arrayIndex = index < Count ? cosArray.IndexOf(this[index].CosDictionary) : cosArray.Length;
                base.InsertItem(index, newItem);
                cosArray.Insert(arrayIndex, newItem.CosDictionary);
            }
        }

        protected override void SetItem(int index, Pdf3DNode newItem)
        {
            PdfCosArray cosArray = cosDictionary.GetArray("/NA", null);

            if (cosArray == null)
            {
                cosArray = new PdfCosArray();
                cosDictionary[PdfNames.NA] = cosArray;
            }
            // Looked up before base.SetItem replaces this[index], because afterwards the old
            // dictionary can no longer be reached through the list.
            int arrayIndex = cosArray.IndexOf(this[index].CosDictionary);
            base.SetItem(index, newItem);
            cosArray[arrayIndex] = newItem.CosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            Pdf3DNode removedItem = this[index];
            base.RemoveItem(index);
            PdfCosArray cosArray = cosDictionary.GetArray("/NA", null);

            if (cosArray != null)
            {
                // The removed node's dictionary is located by value rather than by the list index,
                // which can differ from its NA position.
                cosArray.Remove(removedItem.CosDictionary);
                if (cosArray.Length == 0)
                {
                    cosDictionary[PdfNames.NA] = null;
                }
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Storing null drops NA entirely, including any non-dictionary elements it held.
            cosDictionary[PdfNames.NA] = null;
        }

        #endregion protected interface

        #endregion Methods
    }
}
