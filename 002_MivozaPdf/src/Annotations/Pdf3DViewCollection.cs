/*
 * Keeps a list of 3D views in step with the COS array it was built from; every insert, replace,
 * remove and clear is repeated on the array. Array positions are found by searching for each
 * view's dictionary, because non-dictionary elements are skipped when the list is built.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DViewCollection : Collection<Pdf3DView>
    {
        private PdfCosArray array;

		internal Pdf3DViewCollection(PdfCosArray array)
        {
            this.array = array;
            for (int i = 0; i < array.Length; i++)
            {
                PdfCosDictionary tempDictionary = array[i] as PdfCosDictionary;
                if (tempDictionary != null)
                {
                    Pdf3DView view = new Pdf3DView(tempDictionary);
                    // Items.Add bypasses InsertItem, so loading does not append the dictionaries
                    // to the array a second time.
                    Items.Add(view);
                }
            }
        }

        protected override void InsertItem(int index, Pdf3DView newItem)
        {
            // A view whose dictionary is already in the array is silently ignored, so neither the
            // list nor the array changes.
            if (array.IndexOf(newItem.CosDictionary) == -1)
            {
                // Places the new dictionary just before that of the view now at index, or appends
                // it when index equals Count.
                int arrayIndex = index < Count ? array.IndexOf(this[index].CosDictionary) : array.Length;
                base.InsertItem(index, newItem);
                array.Insert(arrayIndex, newItem.CosDictionary);
            }
        }

        protected override void SetItem(int index, Pdf3DView newItem)
        {
            int arrayIndex = array.IndexOf(this[index].CosDictionary);
            base.SetItem(index, newItem);
            array[arrayIndex] = newItem.CosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            Pdf3DView removedItem = this[index];
            base.RemoveItem(index);
            array.Remove(removedItem.CosDictionary);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Also removes array elements that were never wrapped as views.
            array.Clear();
        }
    }
}
