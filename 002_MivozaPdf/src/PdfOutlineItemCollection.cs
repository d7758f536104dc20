/*
 * Keeps a list of outline items in step with the PDF outline dictionaries it mirrors. Each insert,
 * replace or remove updates the item's /Parent and the /Prev and /Next links among sibling
 * dictionaries. It also updates the /First, /Last and /Count entries of the owner dictionary. The
 * owner is the parent item's dictionary or, when there is no parent item, the catalog's /Outlines
 * dictionary. Top-level changes reach the catalog through m_document, so it must be set first. The
 * m_disableEvents flag stops InsertItem from changing /Count and decides whether touched
 * neighbours stay marked modified.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents collection of document outline items (or bookmarks).
	/// </summary>
	public class PdfOutlineItemCollection : Collection<PdfOutlineItem>
	{
		#region Internal constructors

		/// <summary>
		/// m_document is not set here, so a top-level collection needs UncheckDirectory assigned
		/// before items are inserted, replaced, removed or cleared.
		/// </summary>
		internal PdfOutlineItemCollection(PdfOutlineItem parent)
		{
			m_parent = parent;

			m_disableEvents = false;
		}

		#endregion

		#region Internal properties

		internal PdfOutlineItem InsertMethod
		{
			get
			{
				return m_parent;
			}
			set
			{
				m_parent = value;
			}
		}

		internal PdfFixedDocument UncheckDirectory
		{
			get
			{
				return m_document;
			}
			set
			{
				m_document = value;
			}
		}

		internal bool CopyMemory
		{
			get
			{
				return m_disableEvents;
			}
			set
			{
				m_disableEvents = value;
			}
		}

		#endregion

		#region Protected overridden methods

		protected override void InsertItem(int index, PdfOutlineItem newItem)
		{
			if (newItem == null)
			{
				throw new ArgumentNullException("outline");
			}

			// The base insert runs first, so Count and Items already include the new item when
			// EstablishOutlineItemLinks builds the sibling links.
			base.InsertItem(index, newItem);

			newItem.Parent = m_parent;

			// With no parent item, the Parent setter leaves /Parent empty, so the /Outlines
			// dictionary is written in its place when the catalog has one.
			if (m_parent == null)
			{
				PdfCosDictionary dictionary = m_document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;

				if (dictionary != null)
				{
					newItem.Dictionary[PdfNames.Parent] = dictionary;
				}
			}

			EstablishOutlineItemLinks(index, newItem);

			PdfCosDictionary dstDictionary = null;
			if (m_parent != null)
			{
				dstDictionary = m_parent.Dictionary;
			}
			else
			{
				dstDictionary = m_document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
			}

			// The sign of /Count is kept while its size grows by one: 3 becomes 4, -2 becomes -3,
			// and 0 becomes -1.
			if (!m_disableEvents)
			{
				int vcount = dstDictionary.GetInt("/Count", 0);

				if (vcount > 0)
				{
					vcount++;
				}
				else
				{
					vcount--;
				}

				dstDictionary[PdfNames.Count] = new PdfCosNumber(vcount);
			}
		}

		protected override void SetItem(int index, PdfOutlineItem newItem)
		{
			if (newItem == null)
			{
				throw new ArgumentNullException("outline");
			}

			// The replaced item loses its links and parent here; EstablishOutlineItemLinks then
			// points the neighbours at the new item.
			PdfOutlineItem item = base.Items[index];

			item.Dictionary[PdfNames.Prev] = null;
			item.Dictionary[PdfNames.Next] = null;
			item.Parent = null;

			base.SetItem(index, newItem);

			// As on insert, a top-level item's /Parent is the /Outlines dictionary.
			newItem.Parent = m_parent;

			if (m_parent == null)
			{
				PdfCosDictionary dictionary = m_document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;

				if (dictionary != null)
				{
					newItem.Dictionary[PdfNames.Parent] = dictionary;
				}
			}

			EstablishOutlineItemLinks(index, newItem);
		}

		protected override void RemoveItem(int index)
		{
			PdfOutlineItem item = base.Items[index];

			base.RemoveItem(index);

			// The links are read from the removed item's own dictionary, which still holds them
			// after the base removal.
			PdfCosDictionary prev = item.Dictionary[PdfNames.Prev] as PdfCosDictionary;
			if (prev != null)
			{
				prev[PdfNames.Next] = null;
			}

			PdfCosDictionary next = item.Dictionary[PdfNames.Next] as PdfCosDictionary;
			if (next != null)
			{
				next[PdfNames.Prev] = null;
			}

			// Removing B from A, B, C first clears A's /Next and C's /Prev, then joins A and C to
			// each other. Removing an end item leaves its one neighbour with no link on that side.
			if (prev != null && next != null)
			{
				prev[PdfNames.Next] = item.Dictionary[PdfNames.Next];
				next[PdfNames.Prev] = item.Dictionary[PdfNames.Prev];
			}

			item.Dictionary[PdfNames.Prev] = null;
			item.Dictionary[PdfNames.Next] = null;

			PdfCosDictionary dstDictionary = null;
			if (m_parent != null)
			{
				dstDictionary = m_parent.Dictionary;
			}
			else
			{
				dstDictionary = m_document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
			}

			// Count is already one less here, so index == Count means the last item was removed.
			// Removing the only item empties both /First and /Last.
			if (index == 0)
			{
				dstDictionary[PdfNames.First] = null;
				if (Count > 0)
				{
					dstDictionary[PdfNames.First] = Items[0].Dictionary;
				}
			}

			if (index == Count)
			{
				dstDictionary[PdfNames.Last] = null;
				if (Count > 0)
				{
					dstDictionary[PdfNames.Last] = Items[Count - 1].Dictionary;
				}
			}

			// /Count moves one step toward zero and keeps its sign: 4 becomes 3 and -3 becomes -2.
			// A value of 0 becomes 1.
			int vcount = dstDictionary.GetInt("/Count", 0);

			if (vcount > 0)
			{
				vcount--;
			}
			else
			{
				vcount++;
			}

			dstDictionary[PdfNames.Count] = new PdfCosNumber(vcount);

			item.Parent = null;
		}

		protected override void ClearItems()
		{
			PdfCosDictionary dstDictionary = null;
			if (m_parent != null)
			{
				dstDictionary = m_parent.Dictionary;
			}
			else
			{
				dstDictionary = m_document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
			}

			dstDictionary[PdfNames.First] = null;
			dstDictionary[PdfNames.Last] = null;
			dstDictionary[PdfNames.Count] = new PdfCosNumber(0);

			// Children are cleared first, so each nested owner's /First, /Last and /Count are
			// reset as well.
			foreach (PdfOutlineItem item in this.Items)
			{
				item.Items.Clear();
			}

			base.ClearItems();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// With index 0 and Count 1, both the first and last branches run: /Prev and /Next end up
		/// empty and the item becomes both /First and /Last of the owner. A middle index links to
		/// both neighbours and leaves /First and /Last unchanged.
		/// </summary>
		private void EstablishOutlineItemLinks(int index, PdfOutlineItem pdfOutlineItem)
		{
			if (index == 0)
			{
				pdfOutlineItem.Dictionary[PdfNames.Prev] = null;

				if (Count > 1)
				{
					pdfOutlineItem.Dictionary[PdfNames.Next] = Items[1].Dictionary;
					Items[1].Dictionary[PdfNames.Prev] = pdfOutlineItem.Dictionary;

					// While items are loaded the neighbour's link is the one in the file, so it is
					// marked unchanged again; a caller's insert leaves it changed, to be saved.
					Items[1].Dictionary.IsModified = !m_disableEvents;
				}
				else
				{
					pdfOutlineItem.Dictionary[PdfNames.Next] = null;
				}

				PdfCosDictionary dstDictionary = null;
				if (m_parent != null)
				{
					dstDictionary = m_parent.Dictionary;
				}
				else
				{
					dstDictionary = m_document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
				}

				dstDictionary[PdfNames.First] = pdfOutlineItem.Dictionary;
			}

			// At index 0 with more items, only the branch above runs. At the last index, only this
			// branch runs.
			if (index == Count - 1)
			{
				pdfOutlineItem.Dictionary[PdfNames.Next] = null;

				if (Count > 1)
				{
					pdfOutlineItem.Dictionary[PdfNames.Prev] = Items[index - 1].Dictionary;
					Items[index - 1].Dictionary[PdfNames.Next] = pdfOutlineItem.Dictionary;

					Items[index - 1].Dictionary.IsModified = !m_disableEvents;
				}
				else
				{
					pdfOutlineItem.Dictionary[PdfNames.Prev] = null;
				}

				PdfCosDictionary dstDictionary = null;
				if (m_parent != null)
				{
					dstDictionary = m_parent.Dictionary;
				}
				else
				{
					dstDictionary = m_document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
				}

				dstDictionary[PdfNames.Last] = pdfOutlineItem.Dictionary;
			}

			if (index > 0 && index < Count - 1)
			{
				pdfOutlineItem.Dictionary[PdfNames.Prev] = Items[index - 1].Dictionary;
				Items[index - 1].Dictionary[PdfNames.Next] = pdfOutlineItem.Dictionary;

				Items[index - 1].Dictionary.IsModified = !m_disableEvents;

				pdfOutlineItem.Dictionary[PdfNames.Next] = Items[index + 1].Dictionary;
				Items[index + 1].Dictionary[PdfNames.Prev] = pdfOutlineItem.Dictionary;

				Items[index + 1].Dictionary.IsModified = !m_disableEvents;
			}
		}

		#endregion

		#region Variables

		private PdfOutlineItem m_parent = null;
		private PdfFixedDocument m_document = null;
		private bool m_disableEvents = false;

		#endregion
	}
}
