/*
 * Presents the document's embedded files as a list of PdfDocumentFileAttachment items backed by a
 * flat array of alternating name and file specification entries. The constructor flattens the
 * catalog's /Names /EmbeddedFiles name tree into that array and builds one attachment per pair.
 * The overridden list operations then edit the array at the matching positions, and when the
 * catalog has an /AF array they add or remove the file specification there as well. CopyMemory
 * normalises names through WinAnsi encoding and sorts them, with each swap routed through SetItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Provides access to all document file attachments.
	/// </summary>
	public class PdfDocumentFileAttachmentCollection :
        Collection<PdfDocumentFileAttachment>
    {
        /// <summary>
        /// The catalog's /AF array, or null when the catalog has none, in which case it is never
        /// touched.
        /// </summary>
        private PdfCosArray m_filespecs;
        /// <summary>
        /// Flat pairs: entry 2k is the name string and entry 2k+1 the file specification dictionary
        /// of item k.
        /// </summary>
        private PdfCosArray m_names;

        #region constructors

        /// <summary>
        /// Creates new instance of the PdfDocumentFileAttachmentCollection class.
        /// </summary>
        internal PdfDocumentFileAttachmentCollection(PdfCosDictionary catalog)
        {
            PdfCosDictionary namedDestinationsDictionary = catalog[PdfNames.Names] as PdfCosDictionary;

            if (namedDestinationsDictionary != null)
            {
                PdfCosDictionary embeddedFilespecs = namedDestinationsDictionary[PdfNames.EmbeddedFiles] as PdfCosDictionary;

                if (embeddedFilespecs != null)
                {
                    m_names = CreateNamesArray(embeddedFilespecs);
                }
            }

            if (m_names == null)
            {
                m_names = new PdfCosArray();
            }

            m_filespecs = catalog["/AF"] as PdfCosArray;

            for (int i = 0; i < m_names.Length; i += 2)
            {
                PdfCosDictionary filespecDictionary = m_names[i + 1] as PdfCosDictionary;

                var attachment = new PdfDocumentFileAttachment(filespecDictionary);
                attachment.Name = m_names[i] as PdfCosString;
                // base.InsertItem skips the override, so the pairs already in m_names are not
                // inserted a second time; an m_names of length 4 yields items 0 and 1.
                base.InsertItem(i / 2, attachment);
            }
        }

        #endregion

        #region properties

        internal PdfCosArray CosArray
        {
            get
            {
                return m_names;
            }
        }

        #endregion

        #region methods



        private PdfCosArray CreateNamesArray(PdfCosDictionary embeddedFilespecs)
        {
            PdfCosArray names = new PdfCosArray();
            CreateNamesArray(names, embeddedFilespecs);
            return names;
        }

        private void CreateNamesArray(PdfCosArray seedFilespecs, PdfCosDictionary sourceFilespecs)
        {
            // Copies the leaf /Names pairs whose value is a dictionary, then recurses into /Kids
            // in order, so the result follows the tree's leaf order.
            PdfCosArray names = sourceFilespecs[PdfNames.Names] as PdfCosArray;

            if (names != null)
            {
                for (int i = 0; i < names.Length; i += 2)
                {
                    PdfCosString key = names[i] as PdfCosString;
                    PdfCosDictionary attachmentDictionary = names[i + 1] as PdfCosDictionary;

                    if (attachmentDictionary != null)
                    {
                        seedFilespecs.Add(key);
                        seedFilespecs.Add(attachmentDictionary);
                    }
                }
            }
            PdfCosArray kids = sourceFilespecs[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    CreateNamesArray(seedFilespecs, kid);
                }
            }
        }

        protected override void InsertItem(int index, PdfDocumentFileAttachment newItem)
        {
            // An item already in the list is ignored, so inserting the same attachment twice
            // leaves one copy.
            if (this.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);

                // A missing name gets a value built from the current tick count and the new Count,
                // then the pair goes in at positions 2*index and 2*index+1, e.g. index 1 uses
                // entries 2 and 3.
                if (string.IsNullOrEmpty(newItem.Name.Value) == true)
                {
                    newItem.Name.Value = DateTime.Now.Ticks.ToString() + this.Count.ToString();
                }

                m_names.Insert(index * 2, newItem.Name);
                m_names.Insert((index * 2) + 1, newItem.FileSpec.CosDictionary);

                // The file specification is appended to /AF only if it is not already there.
                if ((m_filespecs != null) && (m_filespecs.IndexOf(newItem.FileSpec.CosDictionary) == -1))
                {
                    m_filespecs.Add(newItem.FileSpec.CosDictionary);
                }
            }
        }

        protected override void SetItem(int index, PdfDocumentFileAttachment newItem)
        {
            base.SetItem(index, newItem);
            m_names[index * 2] = newItem.Name;
            m_names[(index * 2) + 1] = newItem.FileSpec.CosDictionary;

            if ((m_filespecs != null) && (m_filespecs.IndexOf(newItem.FileSpec.CosDictionary) == -1))
            {
                m_filespecs.Add(newItem.FileSpec.CosDictionary);
            }
        }

        protected override void RemoveItem(int index)
        {
            PdfDocumentFileAttachment filespec = this[index];

            base.RemoveItem(index);
            // The value at 2*index+1 is removed before the name at 2*index, so the first removal
            // does not shift the second position.
            m_names.RemoveAt((index * 2) + 1);
            m_names.RemoveAt(index * 2);

            if ((m_filespecs != null) && (m_filespecs.IndexOf(filespec.FileSpec.CosDictionary) != -1))
            {
                m_filespecs.Remove(filespec.FileSpec.CosDictionary);
            }
        }

        protected override void ClearItems()
        {
            // Clearing also empties /AF when the catalog has one.
            m_names.Clear();

            if (m_filespecs != null)
            {
                m_filespecs.Clear();
            }

            base.ClearItems();
        }

        internal void CopyMemory()
        {
            bool sorted = false;
            PdfWinAnsiEncoding encoder = PdfWinAnsiEncoding.Instance;

            for (int i = 0; i < this.Count; i++)
            {
                // Each name is encoded to WinAnsi bytes and decoded back, so the stored name holds
                // only what survives that round trip.
                byte[] nameBytes = encoder.Encode(this[i].Name.Value);
                this[i].Name.Value = encoder.Decode(nameBytes, 0, nameBytes.Length);
            }

            // Bubble sort by ordinal comparison, repeated until a pass makes no swap; the indexer
            // assignments go through SetItem, so m_names is reordered too.
            while (sorted == false)
            {
                sorted = true;
                for (int i = 0; i < this.Count - 1; i++)
                {
                    if (string.CompareOrdinal(this[i].Name.Value, this[i + 1].Name.Value) > 0)
                    {
                        PdfDocumentFileAttachment tmp = this[i];
                        this[i] = this[i + 1];
                        this[i + 1] = tmp;
                        sorted = false;
                    }
                }
            }
        }

        #endregion
        
        public PdfDocumentFileAttachment this[string name]
        {
            get
            {
                PdfDocumentFileAttachment attachment = null;

                for (int i = 0; i < this.Count; i++)
                {
                    // Returns the first attachment whose name matches exactly, or null when none
                    // does.
                    if (this[i].Name.Value == name)
                    {
                        attachment = this[i];
                        break;
                    }
                }

                return attachment;
            }
        }
    }
}
