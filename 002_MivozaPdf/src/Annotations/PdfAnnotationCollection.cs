/*
 * A page's annotation list that mirrors every insert, replace, remove, clear and move into the
 * page dictionary's /Annots array. Both lists are kept at matching indexes. Each annotation added
 * gets its Page set to the owner, and its dictionary's /P entry points back to the page
 * dictionary.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfAnnotationCollection : System.Collections.ObjectModel.Collection<PdfAnnotation>
	{
		private PdfPage owner;

		internal PdfAnnotationCollection(PdfPage owner)
		{
			this.owner = owner;
		}


		#region overrides

		protected override void InsertItem(int index, PdfAnnotation newItem)
		{
			// Adding an annotation that is already present does nothing, so duplicates never enter
			// the list.
			if (this.IndexOf(newItem) == -1)
			{
				var annots = this.owner.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
				if (annots == null)
				{
					annots = new PdfCosArray();
					this.owner.ContentStreamContainer[PdfNames.Annots] = annots;

				}
				base.InsertItem(index, newItem);
				newItem.Page = this.owner;
				// The dictionary is inserted only if /Annots does not already hold it. Otherwise
				// the two lists can drift out of index alignment.
				if (annots.IndexOf(newItem.ProcessActivity) == -1)
				{
					annots.Insert(index, newItem.ProcessActivity);
					newItem.ProcessActivity[PdfNames.P] = this.owner.ContentStreamContainer;
				}
			}
		}


		protected override void SetItem(int index, PdfAnnotation newItem)
		{
			var oldItem = this.Items[index];
			oldItem.Page = null;

			base.SetItem(index, newItem);
			newItem.Page = this.owner;

			var annots = this.owner.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			if (annots == null)
			{
				annots = new PdfCosArray();
				this.owner.ContentStreamContainer[PdfNames.Annots] = annots;

			}
			annots[index] = newItem.ProcessActivity;
			newItem.ProcessActivity[PdfNames.P] = this.owner.ContentStreamContainer;
		}

		protected override void RemoveItem(int index)
		{
			var oldItem = this.Items[index];
			oldItem.Page = null;
			base.RemoveItem(index);

			var annots = this.owner.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			// This relies on /Annots existing, which is true once any item has been inserted.
			annots.RemoveAt(index);
		}

		protected override void ClearItems()
		{
			// Each annotation's /P back reference is cleared, and then /Annots is dropped as a
			// whole rather than emptied.
			for (int i = this.Count - 1; i >= 0; i--)
			{
				(this[i]).ProcessActivity[PdfNames.P] = null;
			}

			this.owner.ContentStreamContainer[PdfNames.Annots] = null;
			base.ClearItems();
		}

		#endregion

		public bool MoveAnnotation(PdfAnnotation annotation, int step)
		{
			var oldIndex = this.IndexOf(annotation);
			// Example with Count 5 and oldIndex 3: step 2 targets index 5, which is at least 5, so
			// the move is rejected; step 1 moves the annotation to index 4.
			if (oldIndex == -1 ||
				step == 0 ||
				oldIndex + step < 0 && step < 0 ||
				oldIndex + step >= this.Count && step > 0)
			{
				// not found or step error 
				return false;	
			}
			// The base methods are called directly so the overrides do not reset Page or edit
			// /Annots. The /Annots entry is then moved by hand at the same indexes.
			base.RemoveItem(oldIndex);
			base.InsertItem(oldIndex + step, annotation);

			var annots = this.owner.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			PdfCosObject item = annots[oldIndex];
			annots.RemoveAt(oldIndex);
			annots.Insert(oldIndex + step, item);
			return true;
		}
	}
}
