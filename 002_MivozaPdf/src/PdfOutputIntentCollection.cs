using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Defins collection of document destination output intents.
	/// </summary>
	/// <remarks>
	/// This class defines output profiles that is used document "destination output intent"
	/// to determine color space and ICC profile to be used when device independent colors are used
	/// within the document. Usually document defines only one destination output intent but according
	/// to PdfA and PdfX specifications more that one output intent can be used to determine device independent colors.
	/// </remarks>
	public class PdfOutputIntentCollection : Collection<PdfOutputIntent>
	{
		public PdfOutputIntentCollection()
		{
			m_cosCollection = new PdfCosArray();
		}

		/// <summary>
		/// Wraps an existing array; entries that are not dictionaries are skipped, so list and
		/// array indices can differ when such entries exist.
		/// </summary>
		internal PdfOutputIntentCollection(PdfCosArray cosCollection)
		{
			m_cosCollection = cosCollection;

			for (int i = 0; i < cosCollection.Length; i++)
			{
				PdfCosDictionary dictionary = cosCollection[i] as PdfCosDictionary;
				if (dictionary != null)
				{
					PdfOutputIntent pp = new PdfOutputIntent(dictionary);
					// base.InsertItem bypasses the override so loaded entries are not inserted
					// into the array a second time.
					base.InsertItem(base.Count, pp);
				}
			}
		}

		#region Internal properties

		internal PdfCosArray CosArray
		{
			get
			{
				return m_cosCollection;
			}
			set
			{
				m_cosCollection = value;
			}
		}

		#endregion

		#region Protected overridden methods

		protected override void InsertItem(int index, PdfOutputIntent newItem)
		{
			// An intent already in the collection is silently ignored, so Add never creates
			// duplicates.
			if (this.IndexOf(newItem) == -1)
			{
				base.InsertItem(index, newItem);
				m_cosCollection.Insert(index, newItem.Dictionary);
			}
		}

		protected override void SetItem(int index, PdfOutputIntent newItem)
		{
			// The wrapped array is kept in step by index, which assumes the two stay aligned.
			base.SetItem(index, newItem);
			m_cosCollection[index] = newItem.Dictionary;
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			m_cosCollection.RemoveAt(index);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			m_cosCollection.Clear();
		}

		#endregion

		#region Variables

		private PdfCosArray m_cosCollection = null;

		#endregion
	}
}
