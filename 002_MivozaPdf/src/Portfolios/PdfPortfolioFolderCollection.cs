using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioFolderCollection : Collection<PdfPortfolioFolder>
    {
        private PdfPortfolioFolder parent;
        private PdfPortfolio portfolio;
        internal PdfPortfolioFolderCollection(PdfPortfolioFolder folder)
            : this(folder, new HashSet<PdfCosDictionary> { folder.CosDictionary })
        {
        }
        /// <summary>
        /// Loads existing children by walking the Child/Next chain. The walk stops at the end of
        /// the chain or at any dictionary already visited.
        /// </summary>
        internal PdfPortfolioFolderCollection(PdfPortfolioFolder folder, HashSet<PdfCosDictionary> visited)
        {
            this.parent = folder;
            int i = 0;

            PdfCosDictionary subDIctionary = folder.CosDictionary[PdfNames.Child] as PdfCosDictionary;

            while (subDIctionary != null && !visited.Contains(subDIctionary))
            {
                PdfPortfolioFolder subFolder = new PdfPortfolioFolder(subDIctionary, visited);
                // The base insert is used so that loading does not relink or reparent dictionaries
                // that are already linked on disk.
                base.InsertItem(i, subFolder);
                i++;
                subDIctionary = subDIctionary[PdfNames.Next] as PdfCosDictionary;
            }
        }
        public PdfPortfolioFolder Parent
        {
            get { return this.parent; }
        }
        internal PdfPortfolio Portfolio
        {
            get { return this.portfolio; }
            set { this.portfolio = value; }
        }
        protected override void InsertItem(int index, PdfPortfolioFolder newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("folder");
            }

            base.InsertItem(index, newItem);
            // Parent must be set before linking, so that the new item's Parent entry already
            // points at the owning folder.
            newItem.Parent = this.parent;
            this.LinkFolder(index, newItem);
        }
        protected override void SetItem(int index, PdfPortfolioFolder newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("folder");
            }

            PdfPortfolioFolder item = this.Items[index];
            // The predecessor has to be found while the old item is still in the Child/Next chain.
            PdfCosDictionary prevDict = this.FindPreviousDictionary(item.CosDictionary);

            if (prevDict != null)
            {
                // Set 'Next' pointer of the prev item to the next (new) item.
                // If item is last within the subset next pointer will be set to null.
                prevDict[PdfNames.Next] = null;
            }

            // Set 'Next' pointer of the item to null.
            // If item has next reference - item is removed from the middle of item set.
            item.CosDictionary[PdfNames.Next] = null;

            item.Parent = null;

            // LinkFolder then connects the new item to its neighbours in the collection. The
            // predecessor's Next was cleared above and is reset by LinkFolder unless the index is
            // 0.
            base.SetItem(index, newItem);
            newItem.Parent = this.parent;
            this.LinkFolder(index, newItem);
        }
        protected override void RemoveItem(int index)
        {
            // Get item that is being removed.
            PdfPortfolioFolder item = this.Items[index];

            // Remove item in base collection.
            base.RemoveItem(index);

            // Looked up after the base removal but before the item's Next is cleared. The chain
            // still contains the item, so the predecessor is still found.
            PdfCosDictionary prevDict = this.FindPreviousDictionary(item.CosDictionary);

            if (prevDict != null)
            {
                // Set 'Next' pointer of the prev item to null.
                // If item has next item, proper next reference will be set below.
                prevDict[PdfNames.Next] = null;
            }

            // Get reference to the next dictionary.
            PdfCosDictionary nextDict = item.CosDictionary[PdfNames.Next] as PdfCosDictionary;

            // If the removed item was last, prevDict stays without a Next entry, which makes it
            // the new tail.
            if (prevDict != null && nextDict != null)
            {
                // Item has next dictionary - update prev reference.
                prevDict[PdfNames.Next] = nextDict;
            }

            // Set 'Next' pointer of the item to null.
            item.CosDictionary[PdfNames.Next] = null;

            // The first element is referenced by the parent's Child entry rather than by a Next
            // entry, so that entry has to move to the new head, or be removed when the list is
            // empty.
            if (index == 0)
            {
                // Removing first element.
                this.parent.CosDictionary[PdfNames.Child] = null;

                if (this.Count > 0)
                {
                    this.parent.CosDictionary[PdfNames.Child] = this.Items[0].CosDictionary;
                }
            }

            item.Parent = null;
        }
        protected override void ClearItems()
        {
            // Set reference to first folder dictionary to null.
            this.parent.CosDictionary[PdfNames.Child] = null;

            // Reset all references within child folders.
            foreach (PdfPortfolioFolder folder in this.Items)
            {
                // Unlinks each direct child before the base list is emptied. Subtrees are kept
                // intact.
                folder.CosDictionary[PdfNames.Next] = null;
                folder.Parent = null;
            }

            base.ClearItems();
        }
        /// <summary>
        /// Keeps the dictionary chain in step with Items after an insert or replace at index. The
        /// item must already be in Items, so Count includes it.
        /// </summary>
        private void LinkFolder(int index, PdfPortfolioFolder folder)
        {
            if (index == 0)
            {
                if (this.Count > 1)
                {
                    folder.CosDictionary[PdfNames.Next] = this.Items[1].CosDictionary;
                }

                this.parent.CosDictionary[PdfNames.Child] = folder.CosDictionary;
            }
            else
            {
                // When the list holds a single item, index 0 takes the first branch, so here Count
                // is always at least 2.
                if (index == this.Count - 1)
                {
                    // Last Item.
                    folder.CosDictionary[PdfNames.Next] = null;

                    if (this.Count > 1)
                    {
                        this.Items[index - 1].CosDictionary[PdfNames.Next] = folder.CosDictionary;
                    }
                }
                else
                {
                    // Inserting item in the middle.
                    this.Items[index - 1].CosDictionary[PdfNames.Next] = folder.CosDictionary;
                    folder.CosDictionary[PdfNames.Next] = this.Items[index + 1].CosDictionary;
                }
            }
        }
        private PdfCosDictionary FindPreviousDictionary(PdfCosDictionary dictionary)
        {
            PdfCosDictionary prev = null;

            // Walks from the parent's Child entry. The result is null when the dictionary is the
            // head or is not in the chain.
            PdfCosDictionary folder = this.parent.CosDictionary[PdfNames.Child] as PdfCosDictionary;

            while (folder != null && folder != dictionary)
            {
                prev = folder;
                folder = folder[PdfNames.Next] as PdfCosDictionary;
            }

            return prev;
        }
    }
}
