/*
 * Presents the document-level JavaScript name tree as a list of PdfJavaScriptBlock items backed by
 * a flat array of alternating name strings and action dictionaries. The constructor flattens
 * /Names /JavaScript into that array and builds one block per pair, and each list override edits
 * the array at positions 2*index and 2*index+1. UncheckDirectory sorts blocks by name, with the
 * swaps passing through SetItem so the array follows.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Provides access to the JavaScript names and inner objects.
	/// </summary>
	public class PdfJavaScriptBlockCollection :
		Collection<PdfJavaScriptBlock>
	{
		private PdfCosArray m_names;

		#region constructors

		/// <summary>
		/// Creates new instance of the PdfJavaScriptBlockCollection class.
		/// </summary>
		internal PdfJavaScriptBlockCollection(PdfCosDictionary catalog)
		{
			PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;

			if (names != null)
			{
				PdfCosDictionary javaScript = names[PdfNames.JavaScript] as PdfCosDictionary;

				if (javaScript != null)
				{
					m_names = CreateNamesArray(javaScript);
				}
			}

			if (m_names == null)
			{
				m_names = new PdfCosArray();
			}

			for (int i = 0; i < m_names.Length; i += 2)
			{
				PdfCosDictionary javaScriptBlockDictionary = m_names[i + 1] as PdfCosDictionary;
				PdfJavaScriptBlock javaScriptBlock = new PdfJavaScriptBlock(javaScriptBlockDictionary);
				javaScriptBlock.CosName = m_names[i] as PdfCosString;
				// base.InsertItem bypasses the override so the pairs already in m_names are not
				// added again; the block takes the array's name string as its CosName.
				base.InsertItem(i / 2, javaScriptBlock);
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

		#region private methods

		private PdfCosArray CreateNamesArray(PdfCosDictionary javaScriptDictionary)
		{
			PdfCosArray names = new PdfCosArray();
			CreateNamesArray(names, javaScriptDictionary);
			return names;
		}

		private void CreateNamesArray(PdfCosArray seedNames, PdfCosDictionary sourceNames)
		{
			PdfCosArray names = sourceNames[PdfNames.Names] as PdfCosArray;

			if (names != null)
			{
				// Pairs are counted as half the length, so a trailing unpaired entry is ignored,
				// e.g. length 5 gives 2 pairs; pairs with a non-string key or non-dictionary value
				// are skipped.
				int length = names.Length / 2;

				for (int i = 0; i < length; i++)
				{
					PdfCosString key = names[2 * i] as PdfCosString;
					PdfCosDictionary javaScriptBlockDictionary = names[(2 * i) + 1] as PdfCosDictionary;

					if ((key != null) && (javaScriptBlockDictionary != null))
					{
						seedNames.Add(key);
						seedNames.Add(javaScriptBlockDictionary);
					}
				}
			}

			// Kids are visited in order after the node's own names, so the flat array follows leaf
			// order.
			PdfCosArray kids = sourceNames[PdfNames.Kids] as PdfCosArray;

			if (kids != null)
			{
				for (int i = 0; i < kids.Length; i++)
				{
					PdfCosDictionary kid = kids[i] as PdfCosDictionary;
					CreateNamesArray(seedNames, kid);
				}
			}
		}

		#endregion

		#region list implementation

		protected override void InsertItem(int index, PdfJavaScriptBlock newItem)
		{
			// Inserting a block already present does nothing.
			if (IndexOf(newItem) == -1)
			{
				base.InsertItem(index, newItem);

				// A block without a name is given a generated name, which also goes into m_names.
				if (string.IsNullOrEmpty(newItem.Name) == true)
				{
					// The generated name is the tick count text followed by the new Count.
					newItem.CosName = new PdfCosString(DateTime.Now.Ticks.ToString() + this.Count.ToString());
					m_names.Insert(index * 2, newItem.CosName);
				}
				else
				{
					m_names.Insert(index * 2, newItem.CosName);
				}

				m_names.Insert((index * 2) + 1, newItem.CosDictionary);
			}
		}

		protected override void SetItem(int index, PdfJavaScriptBlock newItem)
		{
			base.SetItem(index, newItem);
			m_names[2 * index] = newItem.CosName;
			m_names[(2 * index) + 1] = newItem.CosDictionary;
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			// The dictionary at 2*index+1 is removed first so the name's position at 2*index is
			// still valid.
			m_names.RemoveAt((index * 2) + 1);
			m_names.RemoveAt(index * 2);
		}

		protected override void ClearItems()
		{
			m_names.Clear();
			base.ClearItems();
		}

	    #endregion
        internal void UncheckDirectory()
        {
            bool sorted = false;

            while (sorted == false)
            {
                sorted = true;
                for (int i = 0; i < this.Count - 1; i++)
                {
                    // Bubble sort using string.CompareTo, which compares by the current culture,
                    // repeated until a pass swaps nothing; each swap goes through SetItem so
                    // m_names is reordered in step.
                    if (this[i].Name.CompareTo(this[i + 1].Name) > 0)
                    {
                        PdfJavaScriptBlock tmp = this[i];
                        this[i] = this[i + 1];
                        this[i + 1] = tmp;
                        sorted = false;
                    }
                }
            }
        }

        public void Add(string javaScript)
        {
            // The new block goes through InsertItem at the end, so it receives a generated name.
            PdfJavaScriptBlock javaScriptEntry = new PdfJavaScriptBlock();
            javaScriptEntry.SourceCode = javaScript;

            base.Add(javaScriptEntry);
        }

        public PdfJavaScriptBlock this[string name]
        {
            get
            {
                PdfJavaScriptBlock javaScript = null;

                for (int i = 0; i < this.Count; i++)
                {
                    // Returns the first block whose name matches exactly, or null if none matches.
                    if (this[i].Name == name)
                    {
                        javaScript = this[i];
                        break;
                    }
                }

                return javaScript;
            }
        }
    }
}
