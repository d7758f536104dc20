using System;
using System.Collections.ObjectModel;
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Represents PDF Document Security Store certificates, responses, or revocation lists collection.
    /// </summary>
    public class PdfDocumentSecurityStoreItemCollection : Collection<PdfDocumentSecurityStoreItem>
    {
        /// <summary>
        /// The array is kept in step with the list entry for entry; each override changes both at
        /// the same index.
        /// </summary>
        PdfCosArray collectionContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDocumentSecurityStoreItemCollection"/> class.
        /// </summary>
        public PdfDocumentSecurityStoreItemCollection()
        {
            this.collectionContainer = new PdfCosArray();
        }

        internal PdfDocumentSecurityStoreItemCollection(PdfCosArray cosCollection)
        {
            this.collectionContainer = cosCollection;

            for (int i = 0; i < cosCollection.Length; i++)
            {
                // Base insert is used to fill the list from the array that already holds the
                // streams, so they are not inserted a second time. Any non-stream entry gives an
                // item with a null stream.
                base.InsertItem(i, new PdfDocumentSecurityStoreItem(cosCollection[i] as PdfCosStream));
            }
        }

        internal PdfCosArray Collection
        {
            get
            {
                return this.collectionContainer;
            }
        }

        /// <summary>
        /// Inserts item to collection.
        /// </summary>
        /// <param name="index">Index where item will be inserted.</param>
        /// <param name="newItem">PDF document security item.</param>
        protected override void InsertItem(int index, PdfDocumentSecurityStoreItem newItem)
        {
            // An item already present is ignored without error, so a duplicate never enters either
            // list.
            if (base.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
                this.collectionContainer.Insert(index, newItem.CosStreamItem);
            }
        }

        /// <summary>
        /// Sets element at specified index.
        /// </summary>
        /// <param name="index">Index where element will be set.</param>
        /// <param name="newItem">PDF document security item.</param>
        protected override void SetItem(int index, PdfDocumentSecurityStoreItem newItem)
        {
            // SetItem does not check for duplicates.
            base.SetItem(index, newItem);
            this.collectionContainer[index] = newItem.CosStreamItem;
        }

        /// <summary>
        /// Removes item from collection.
        /// </summary>
        /// <param name="index">Index of item to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.collectionContainer.RemoveAt(index);
        }

        /// <summary>
        /// Removes all items from collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            this.collectionContainer.Clear();
        }
    }
}
