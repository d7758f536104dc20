using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents a collection of PdfPage objects.
    /// </summary>
    public class PdfPageCollection : Collection<PdfPage>
    {
        #region LOCAL VARIABLES
        PdfFixedDocument document;

        PdfCosDictionaryContainer pagesDictionary;
        #endregion
        #region CONSTRUCTORS
        /// <summary>
        /// Wraps every page listed by the document's page source and adds it through
        /// base.InsertItem, so loading does not touch the page tree that already holds these pages.
        /// </summary>
        internal PdfPageCollection(PdfFixedDocument document, bool readContent, bool namesEnabled, bool parentFilter)
        {
            this.document = document;

            // The catalog must carry a Pages dictionary; if it is missing or of another type, the
            // Count lookup on the next line throws.
            this.pagesDictionary = document.File.Catalog[PdfNames.Pages] as PdfCosDictionaryContainer;
            // get the page count
            int pageCount = pagesDictionary.GetInt("/Count", 0);
            // get the kid array
            PdfCosArray kids = pagesDictionary[PdfNames.Kids] as PdfCosArray;
            // A Pages dictionary without a Kids array gets an empty one and a zero count, so the
            // overrides below can always cast Kids to an array.
            if (kids == null)
            {
                kids = new PdfCosArray();
                pagesDictionary[PdfNames.Kids] = kids;
                pagesDictionary[PdfNames.Count] = new PdfCosNumber(0);
            }

            // When a page source is attached, its length replaces the stored /Count, so a wrong
            // count in the file does not change how many pages are loaded.
            if (document.File.Parser != null)
            {
                pageCount = document.File.Parser.Pages.Count;
            }

            // If /Count is above zero but no page source is attached, the loop dereferences a null
            // source and throws.
            for (int i = 0; i < pageCount; i++)
            {
                PdfPage page = new PdfPage(document.File.Parser.Pages[i] as PdfCosDictionaryContainer, readContent, namesEnabled, parentFilter);
                page.Document = document;
                page.ContentStreamContainer.IsModified = false;
                base.InsertItem(i, page);
            }
        }
        #endregion
        #region PUBLIC METHODS
        protected override void InsertItem(int index, PdfPage newItem)
        {
            PdfCosArray kids = pagesDictionary[PdfNames.Kids] as PdfCosArray;

            // A page whose dictionary already sits in the root Kids array is skipped entirely: it
            // is not added to the list, and its fields and groups are not merged.
            if (kids.IndexOf(newItem.ContentStreamContainer) == -1)
            {
                base.InsertItem(index, newItem);

                // if kids array is empty, add it to the kid array 
                if (kids.Length == 0)
                {
                    // An empty root can take the page directly. Any other case goes through
                    // InsertIntoPageTree, which locates the right intermediate node from a
                    // neighbouring page.
                    kids.Insert(index, newItem.ContentStreamContainer);

                    // set the parent of the selected page
                    newItem.ContentStreamContainer[PdfNames.Parent] = pagesDictionary;

                    // increment count
                    pagesDictionary[PdfNames.Count] = new PdfCosNumber(kids.Length);
                }
                else
                {
                    // base.InsertItem has already run, so this[index] is the new page and the
                    // neighbours at index - 1 and index + 1 are already shifted into place.
                    InsertIntoPageTree(index, newItem.CosDictionary);
                }

                // set the new parent for the page
                newItem.Document = document;

                // handle the form fields
                for (int i = 0; i < newItem.Fields.Count; i++)
                {
                    // The lookup runs before AddDocumentField, so existingField is the field that was in
                    // the form before this page was added. When it is non-null, the page field
                    // gets reconciled with it.
                    PdfField existingField = document.Form.Fields[newItem.Fields[i].Name];
                    document.Form.Fields.AddDocumentField(newItem.Fields[i]);

                    if (existingField != null)
                    {
                        // copy the information from the existing field to the new page field
                        newItem.Fields.RemoveInternal(newItem.Fields[i]);
                        // copy the contents of the old field to the new field
                        newItem.Fields.InsertInternal(i, existingField);
                    }
                }

                // handle optional content groups
                if (newItem.OptionalContentGroups.Count > 0)
                {
                    // Optional content properties are only created when a page actually brings
                    // groups along, so documents without layers stay without an OCProperties
                    // entry.
                    if (document.OptionalContentProperties == null)
                    {
                        document.OptionalContentProperties = new PdfOptionalContentProperties();
                    }

                    for (int i = 0; i < newItem.OptionalContentGroups.Count; i++)
                    {
                        // check if the optional content group's resource already exists.
                        PdfOptionalContentGroup existingGroup = document.OptionalContentProperties.GroupList.GetOptionalContentGroupForCosObject(newItem.OptionalContentGroups[i].CosDictionary);

                        // Groups are matched by their underlying COS object, so the same group
                        // arriving from two pages is registered only once.
                        if (existingGroup == null)
                        {
                            // add it to the optional content groups.
                            document.OptionalContentProperties.GroupList.Add(newItem.OptionalContentGroups[i]);
                        }
                        else
                        {
                            // if group already exist, set it to the old existing group.
                            newItem.OptionalContentGroups.AllowAddRemoveItem = true;
                            // AllowAddRemoveItem is raised only around this replacement and lowered
                            // straight after it, so the swap to the existing group is done with
                            // that flag set.
                            newItem.OptionalContentGroups[i] = existingGroup;
                            newItem.OptionalContentGroups.AllowAddRemoveItem = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the replaced page's entry in its own parent's Kids array. If that page is not
        /// found in the tree, the entry in the root Kids array at the same index is replaced.
        /// </summary>
        protected override void SetItem(int index, PdfPage newItem)
        {
            // override to handle kids page dictionary array for a given index
            PdfPage oldItem = this[index];

            base.SetItem(index, newItem);

            PdfCosDictionary parent = oldItem.ContentStreamContainer[PdfNames.Parent] as PdfCosDictionary;
            PdfCosArray kids = null;
            int position = -1;
            if (parent != null)
            {
                kids = parent[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    position = kids.IndexOf(oldItem.ContentStreamContainer);
                }
            }
            if (position == -1)
            {
                parent = pagesDictionary;
                kids = pagesDictionary[PdfNames.Kids] as PdfCosArray;
                position = index;
            }
            // insert the page to the right place
            kids[position] = newItem.ContentStreamContainer;

            // set new parent for the page
            newItem.ContentStreamContainer[PdfNames.Parent] = parent;

            // update the count for the root
            pagesDictionary[PdfNames.Count] = new PdfCosNumber(Count);

            // set the document for the new page
            newItem.Document = document;
        }

        /// <summary>
        /// The page's fields are cleared and its document detached before it leaves the list, while
        /// this[index] still refers to it.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // remove the document from the page
            this[index].Fields.Clear();
            this[index].Document = null;

            PdfPage page = this[index];
            base.RemoveItem(index);
            // The page's dictionary is still needed here, after base.RemoveItem, so the walk up
            // its /Parent chain can decrement counts and prune nodes.
            RemoveFromPageTree(page);

            // remove any outlines that may point to this page
            ClearOutlineDestinations(document.Outline, page);
        }

        /// <summary>
        /// Only the root Kids array and Count are reset. Intermediate nodes and the pages' /Parent
        /// entries are left as they were.
        /// </summary>
        protected override void ClearItems()
        {
            // reset the kid document and the count
            base.ClearItems();

            PdfCosArray kids = pagesDictionary[PdfNames.Kids] as PdfCosArray;

            kids.Clear();
            pagesDictionary[PdfNames.Count] = new PdfCosNumber(0);
        }

        /// <summary>
        /// Returns the list index of the page that owns the given dictionary, compared by
        /// reference, or -1 if none does.
        /// </summary>
        internal int RebuildBookmark(PdfCosDictionary pageDictionary)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ContentStreamContainer == pageDictionary)
                {
                    return i;
                }
            }

            return -1;
        }


        public PdfPage Add()
        {
            PdfPage page = new PdfPage();

            Add(page);

            return page;
        }
        #endregion
        #region PRIVATE METHODS
        /// <summary>
        /// Inserts the page next to a neighbour's dictionary in that neighbour's parent. At index 0
        /// the neighbour is the following page, so the new page goes before it; otherwise it goes
        /// after the previous page.
        /// </summary>
        private void InsertIntoPageTree(int index, PdfCosDictionary pageDictionary)
        {
            // use the document of the current index to reposition the new document in the tree structure.
            PdfPage neighbour = null;
            int offset = 1;
            if (index > 0)
            {
                neighbour = this[index - 1];
                offset = 1;
            }
            else
            {
                neighbour = this[index + 1];
                offset = -1;
            }

            PdfCosDictionary parent = neighbour.CosDictionary[PdfNames.Parent] as PdfCosDictionary;
            if (parent != null)
            {
                PdfCosArray parentKids = parent[PdfNames.Kids] as PdfCosArray;
                if (parentKids != null)
                {
                    int position = parentKids.IndexOf(neighbour.CosDictionary);
                    // When the following page is the first kid, position 0 plus offset -1 would
                    // give -1. Offset 0 inserts in front of it instead.
                    if (position == 0 && offset == -1)
                    {
                        offset = 0;
                    }

                    parentKids.Insert(position + offset, pageDictionary);

                    pageDictionary[PdfNames.Parent] = parent;
                }


                // Each ancestor's Count grows by one, up to the root. Nodes without a numeric
                // Count are passed over, but the walk continues above them.
                while (parent != null)
                {
                    PdfCosNumber count = parent[PdfNames.Count] as PdfCosNumber;
                    if (count != null)
                    {
                        parent[PdfNames.Count] = new PdfCosNumber(count.Value + 1);
                    }

                    parent = parent[PdfNames.Parent] as PdfCosDictionary;
                }
            }
        }

        /// <summary>
        /// Walks up from the page, decrementing every ancestor's Count. A node whose count reaches
        /// zero is removed from its own parent on the next step.
        /// </summary>
        private void RemoveFromPageTree(PdfPage page)
        {
            PdfCosDictionary emptyNode = null;
            PdfCosDictionary node = page.CosDictionary;
            PdfCosDictionary parent = node[PdfNames.Parent] as PdfCosDictionary;
            while (parent != null)
            {
                emptyNode = null;
                PdfCosNumber count = parent[PdfNames.Count] as PdfCosNumber;
                double newCount;
                if (count != null)
                {
                    newCount = count.Value - 1;
                    parent[PdfNames.Count] = new PdfCosNumber(newCount);
                    // Example: the page's parent has Count 1, so it drops to 0, and that parent
                    // becomes the node to unlink from the grandparent. At Count 3 it drops to 2,
                    // node becomes null, and only the counts are changed above it.
                    emptyNode = (newCount == 0) ? parent : null;
                }

                PdfCosArray kids = parent[PdfNames.Kids] as PdfCosArray;
                if (kids != null && node != null)
                {
                    kids.Remove(node);

                    node[PdfNames.Parent] = null;
                }

                node = emptyNode;
                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }
        }

        /// <summary>
        /// Only top-level outline items are examined, and only direct page destinations that point
        /// at this exact page object.
        /// </summary>
        private void ClearOutlineDestinations(PdfOutlineItemCollection outlines, PdfPage page)
        {
            // remove any outlines that may point to this page
            for (int i = 0; i < outlines.Count; i++)
            {
                PdfPageDirectDestination destination = null;
                PdfGoToAction goToAction = outlines[i].Action as PdfGoToAction;
                if (goToAction != null)
                {
                    destination = goToAction.Destination as PdfPageDirectDestination;
                }
                else
                {
                    // The item's own Destination is checked only when its action is not a GoTo
                    // action.
                    destination = outlines[i].Destination as PdfPageDirectDestination;
                }

                if (destination != null && destination.Page == page)
                {
                    // The destination's page is set to null; the outline item itself is kept.
                    destination.Page = null;
                }
            }
        }
        #endregion
    }
}
