/*
 * Ordered list of flow contents. Its insert, set, remove and clear overrides only forward to
 * Collection<T>, so it behaves like a plain Collection; only this assembly can create one.
 */
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
	public class PdfFlowContentCollection : Collection<PdfFlowContent>
	{
		#region Constructors

		internal PdfFlowContentCollection()
		{
		}
		#endregion

		#region Protected Methods

		protected override void InsertItem(int index, PdfFlowContent newItem)
		{
			base.InsertItem(index, newItem);
		}

		protected override void SetItem(int index, PdfFlowContent newItem)
		{
			base.SetItem(index, newItem);
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
		}

		#endregion
	}
}
