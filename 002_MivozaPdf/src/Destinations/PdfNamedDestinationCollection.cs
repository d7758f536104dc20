/*
 * Keeps named destinations as a list and, in step with it, a flat array of name/target pairs, with
 * item k at positions 2k and 2k+1. The constructor reads either the catalog's Dests dictionary or
 * the Dests name tree under Names and flattens it into that array. It then wraps each entry, and
 * the overridden insert, set, remove and clear methods edit both sides together. An optional name
 * table speeds lookup by name.
 */
namespace Mivoza.Pdf.Destinations
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	/// <summary>
	/// Represents collection of PdfNamedDestination objects.
	/// </summary>
	public class PdfNamedDestinationCollection : Collection<PdfNamedDestination>
	{
		private Dictionary<string, PdfNamedDestination> nameDictionary;
		private PdfCosArray cosNames;

		internal PdfNamedDestinationCollection(PdfCosDictionary cosObject, bool useNameDictionary)
		{
			PdfCosDictionary dictionary = cosObject[PdfNames.Dests] as PdfCosDictionary;
			if (dictionary != null)
			{
				// Each key/value of the Dests dictionary becomes a string/value pair, the same
				// layout as name-tree leaves.
				this.cosNames = new PdfCosArray();
				foreach (KeyValuePair<PdfCosName, PdfCosObject> item in dictionary.Items)
				{
					this.cosNames.Add(new PdfCosString(item.Key.Value));
					this.cosNames.Add(item.Value);
				}
			}
			else
			{
				PdfCosDictionary names = cosObject[PdfNames.Names] as PdfCosDictionary;
				if (names != null)
				{
					dictionary = names[PdfNames.Dests] as PdfCosDictionary;
					if (dictionary != null)
					{
						this.cosNames = GetNames(dictionary);
					}
				}
			}

			if (this.cosNames == null)
			{
				this.cosNames = new PdfCosArray();
			}

			int index = 0;
			for (int i = 0; i < this.cosNames.Length; i += 2)
			{
				PdfCosDictionary dest = this.cosNames[i + 1] as PdfCosDictionary;
				if (dest == null)
				{
					PdfCosArray destArray = this.cosNames[i + 1] as PdfCosArray;
					if (destArray != null)
					{
						// A bare array value is wrapped in a new dictionary under D so that it can
						// be parsed like a dictionary value.
						dest = new PdfCosDictionary();
						dest[PdfNames.D] = destArray;
					}
				}

				if (dest != null)
				{
					PdfNamedDestination namedDest = new PdfNamedDestination(dest);
					namedDest.CosName = this.cosNames[i] as PdfCosString;
					// The base insert is called directly because the pair is already in the array;
					// the override would add it a second time.
					base.InsertItem(index, namedDest);
					index++;
				}
			}

			if (useNameDictionary)
			{
				this.nameDictionary = new Dictionary<string, PdfNamedDestination>();
				for (int i = 0; i < this.Count; i++)
				{
					// With duplicate names, the later entry wins.
					this.nameDictionary[this[i].Name] = this[i];
				}
			}
		}

		internal PdfCosArray CosArray
		{
			get
			{
				return this.cosNames;
			}
		}

		private PdfCosArray GetNames(PdfCosDictionary cosObject)
		{
			PdfCosArray names = new PdfCosArray();
			GetNames(names, cosObject);
			return names;
		}

		private void GetNames(PdfCosArray names, PdfCosDictionary cosObject)
		{
			PdfCosArray namesArray = cosObject[PdfNames.Names] as PdfCosArray;
			if (namesArray != null)
			{
				// Pairs are read two at a time, so a trailing odd element is ignored; pairs whose
				// key is not a string, or whose value is neither dictionary nor array, are
				// dropped.
				int count = namesArray.Length / 2;
				for (int i = 0; i < count; i++)
				{
					PdfCosString name = namesArray[2 * i] as PdfCosString;
					PdfCosObject dest = namesArray[2 * i + 1] as PdfCosDictionary;
					if (dest == null)
					{
						dest = namesArray[2 * i + 1] as PdfCosArray;
					}

					if (name != null && dest != null)
					{
						names.Add(name);
						names.Add(dest);
					}
				}
			}

			// Kids are walked depth first, so leaves add their pairs in tree order.
			PdfCosArray kids = cosObject[PdfNames.Kids] as PdfCosArray;
			if (kids != null)
			{
				for (int i = 0; i < kids.Length; i++)
				{
					PdfCosDictionary kid = kids[i] as PdfCosDictionary;
					this.GetNames(names, kid);
				}
			}
		}

		/// <summary>
		/// Inserts PdfNamedDestination into collection at specified index.
		/// </summary>
		/// <param name="index">Zero-based index. If index equals 0, item is prepended to collection. If index equals collection Count, item is appended to collection.</param>
		/// <param name="newItem">PdfNamedDestination to be inserted into collection.</param>
		protected override void InsertItem(int index, PdfNamedDestination newItem)
		{
			// An item already in the collection is ignored; a nameless item is named from the
			// clock ticks plus the new count.
			if (base.IndexOf(newItem) == -1)
			{
				base.InsertItem(index, newItem);
				if (String.IsNullOrEmpty(newItem.Name))
				{
					newItem.CosName = new PdfCosString(DateTime.Now.Ticks.ToString() + this.Count.ToString());
				}
				// Inserting at index*2 and then index*2+1 keeps pairs aligned: inserting at 1 into
				// [n0,d0,n1,d1] gives [n0,d0,nX,dX,n1,d1].
				this.cosNames.Insert(index * 2, newItem.CosName);

				this.cosNames.Insert(index * 2 + 1, newItem.CosDictionary);
				if (this.nameDictionary != null && newItem.Name != null)
				{
					this.nameDictionary[newItem.Name] = newItem;
				}
			}
		}

		private void ForgetName(PdfNamedDestination item)
		{
			PdfNamedDestination found;
			// Nothing is forgotten while the item still sits in another slot; otherwise its name
			// is unmapped only if it maps to this item, then re-pointed at a remaining same-named
			// item, the last one found.
			if (this.nameDictionary == null || item == null || item.Name == null || base.IndexOf(item) != -1)
			{
				return;
			}

			if (this.nameDictionary.TryGetValue(item.Name, out found) && found == item)
			{
				this.nameDictionary.Remove(item.Name);
				for (int i = 0; i < base.Count; i++)
				{
					if (this[i].Name == item.Name)
					{
						this.nameDictionary[item.Name] = this[i];
					}
				}
			}
		}

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		/// <param name="newItem">PdfNamedDestination to replace the item at the specified index.</param>
		protected override void SetItem(int index, PdfNamedDestination newItem)
		{
			PdfNamedDestination oldItem = this[index];
			base.SetItem(index, newItem);
			this.cosNames[index * 2] = newItem.CosName;
			this.cosNames[index * 2 + 1] = newItem.CosDictionary;
			// ForgetName runs after the base replacement so that its presence check sees the old
			// item gone from this slot.
			this.ForgetName(oldItem);
			if (this.nameDictionary != null && newItem != null && newItem.Name != null)
			{
				this.nameDictionary[newItem.Name] = newItem;
			}
		}

		/// <summary>
		/// Removes collection element at specified index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		protected override void RemoveItem(int index)
		{
			PdfNamedDestination oldItem = this[index];
			base.RemoveItem(index);
			// The target goes before the name, because removing index*2 first would shift the
			// target into that slot and the second call would take the next pair's name.
			this.cosNames.RemoveAt(index * 2 + 1);
			this.cosNames.RemoveAt(index * 2);
			this.ForgetName(oldItem);
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			this.cosNames.Clear();
			if (this.nameDictionary != null)
			{
				this.nameDictionary.Clear();
			}

			base.ClearItems();
		}

		/// <summary>
		/// Bubble-sorts entries by name with string CompareTo; each swap goes through the indexer
		/// and therefore SetItem, so the pair array and the name table are reordered together with
		/// the list.
		/// </summary>
		internal void CopyMemory()
		{
			bool b = false;
			while (!b)
			{
				b = true;
				for (int i = 0; i < this.Count - 1; i++)
				{
					if (this[i].Name.CompareTo(this[i + 1].Name) > 0)
					{
						PdfNamedDestination named = this[i];
						this[i] = this[i + 1];
						this[i + 1] = named;
						b = false;
					}
				}
			}
		}

		/// <summary>
		/// Gets item in collection by destination name.
		/// </summary>
		/// <param name="name">Named destination name.</param>
		/// <returns>PdfNamedDestination or null, if name not found.</returns>
		public PdfNamedDestination this[string name]
		{
			get
			{
				PdfNamedDestination namedDest = null;
				// Without the table, the list is scanned and the first match is returned; the
				// result is null when no name matches.
				if (this.nameDictionary != null)
				{
					if (this.nameDictionary.ContainsKey(name))
					{
						namedDest = this.nameDictionary[name];
					}
				}
				else
				{
					for (int i = 0; i < base.Count; i++)
					{
						if (this[i].Name == name)
						{
							namedDest = this[i];
							break;
						}
					}
				}

				return namedDest;
			}
		}
	}
}
