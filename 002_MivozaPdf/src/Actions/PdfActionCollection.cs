/*
 * Keeps a list of actions in step with a Cos array that holds their dictionaries. Each insert,
 * replace, remove or clear made through the collection is repeated on that array. A collection
 * built from an existing array wraps the same array object. Changes made to that array elsewhere
 * do not reach the list.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Represents action collection.
	/// </summary>
	public class PdfActionCollection : Collection<PdfAction>
	{
		#region private members
        
		/// <summary>
		/// The backing array that the overrides below keep in step with the list.
		/// </summary>
		private PdfCosArray m_actions;
		
		#endregion
		#region public members
		
		/// <summary>
		/// Creates a new instance of the Mivoza.Pdf.Actions.PdfActionCollection class.
		/// </summary>
		public PdfActionCollection()
		{
			m_actions = new PdfCosArray();
		}
		
		#endregion
		#region internal members

		/// <summary>
		/// Wraps the given array itself rather than a copy, and fills the list from its dictionary
		/// elements. Elements that are not dictionaries are skipped, so the list can be shorter
		/// than the array.
		/// </summary>
		internal PdfActionCollection(PdfCosArray cosActions)
		{
			m_actions = cosActions;

			for (int i = 0; i < cosActions.Length; i++)
			{
				PdfCosDictionary cosAction = cosActions[i] as PdfCosDictionary;
				if (cosAction != null)
				{
					PdfAction action = PdfAction.CreateAction(cosAction);
					// Calls the base method so the overridden InsertItem does not add the
					// dictionary back into the array it was read from.
					base.InsertItem(Count, action);
				}
			}
		}

		internal PdfCosArray CosActions
		{
			get { return m_actions; }
		}

		#endregion
		#region protected members

		protected override void InsertItem(int index, PdfAction newAction)
		{
			base.InsertItem(index, newAction);
			// The dictionary is inserted into the array only when it is not already there, so it
			// cannot be listed twice.
			if (m_actions.IndexOf(newAction.CosAction) == -1)
			{
				m_actions.Insert(index, newAction.CosAction);
			}
		}

		/// <summary>
		/// The replaced action's dictionary is swapped for the new one in the backing array.
		/// </summary>
		protected override void SetItem(int index, PdfAction action)
		{
			PdfAction oldAction = base[index];
			base.SetItem(index, action);
			if (oldAction != null)
			{
				// The new dictionary goes into the slot where the old one was found. When the old
				// dictionary is not in the array, the array is left unchanged.
				int pos = m_actions.IndexOf(oldAction.CosAction);
				if (pos != -1)
				{
					m_actions.Remove(oldAction.CosAction);
					m_actions.Insert(pos, action.CosAction);
				}
			}
		}

		protected override void RemoveItem(int index)
		{
			PdfAction action = base[index];
			base.RemoveItem(index);
			if (action != null)
			{
				m_actions.Remove(action.CosAction);
			}
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			m_actions.Clear();
		}

		#endregion
	}
}
