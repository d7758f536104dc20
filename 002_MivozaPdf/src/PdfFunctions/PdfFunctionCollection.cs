using System;
using Mivoza.Pdf.Core.Cos;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents a collection of <see cref="PdfFunction"/> objects.
    /// </summary>
    public class PdfFunctionCollection : Collection<PdfFunction>
    {
        private PdfCosArray cosArray;

        internal PdfFunctionCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;

            // Entries that resolve to no dictionary are skipped, so item indices can shift against
            // the COS array.
            for (int i = 0; i < cosArray.Length; i++)
            {
                PdfCosDictionaryContainer sourceFunction = cosArray[i] as PdfCosDictionaryContainer;

                if (sourceFunction == null)
                {
                    PdfCosDictionary fn = cosArray.GetElement(i) as PdfCosDictionary;

                    if (fn != null)
                    {
                        sourceFunction = fn.ToContainer();
                    }
                }

                if (sourceFunction != null)
                {
                    PdfFunction function = PdfFunction.CreateFromCosFunction(sourceFunction);
                    // The base insert is called directly so the existing COS array is not written
                    // to again while loading.
                    base.InsertItem(this.Count, function);
                }
            }
        }

        /// <summary>
        /// Inserts the element at the specified index.
        /// </summary>
        /// <param name="index">The zero based index.</param>
        /// <param name="newItem">The element to insert.</param>
        protected override void InsertItem(int index, PdfFunction newItem)
        {
            base.InsertItem(index, newItem);

            // Adds the dictionary only if it is not already there, keeping the COS array free of
            // duplicate references.
            if (this.cosArray.IndexOf(newItem.CosDictionary) == -1)
            {
              this.cosArray.Insert(index, newItem.CosDictionary);
            }
        }

        /// <summary>
        /// Sets an element ad specified index.
        /// </summary>
        /// <param name="index">The inde of the element to replace.</param>
        /// <param name="newItem">The element to replace.</param>
        protected override void SetItem(int index, PdfFunction newItem)
        {
            base.SetItem(index, newItem);
            this.cosArray[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes the element at the specifed index.
        /// </summary>
        /// <param name="index">The zero bsed index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            PdfFunction removedItem = this[index];
            base.RemoveItem(index);
            if (removedItem != null)
            {
                // Removal is by dictionary reference, not by index.
                this.cosArray.Remove(removedItem.CosDictionary);
            }
        }

        /// <summary>
        /// Removes all elements from the <see cref="PdfFunctionCollection"/>.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            this.cosArray.Clear();
        }
    }
}
