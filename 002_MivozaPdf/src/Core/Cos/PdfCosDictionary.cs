using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	public class PdfCosDictionary : PdfCosObject
	{
		private bool outputMap;

		protected Dictionary<PdfCosName, PdfCosObject> items;

		/// <summary>
		/// Keys are written with a leading slash, for example "/Type"; only the setter checks this,
		/// and only when the key is not already present.
		/// </summary>
		public PdfCosObject this[string key]
		{
			get
			{
				PdfCosName key2 = PdfNames.GetMatchingName(key);
				return this[key2];
			}
			set
			{
				// The check runs only for a new key, so replacing an existing entry skips it.
				if (this[key] == null)
				{
					SearchNetwork(key);
				}
				PdfCosName key2 = PdfNames.GetMatchingName(key);
				this[key2] = value;
			}
		}

		private void SearchNetwork(string syncObjectAvailable)
		{
			if (syncObjectAvailable == null || syncObjectAvailable.Length == 0)
			{
				throw new ArgumentNullException("Dictionary key cannot be null or empty.");
			}
			if (!syncObjectAvailable.StartsWith("/") || syncObjectAvailable.Length == 1)
			{
				throw new ArgumentException("Dictionary key must start with /.");
			}
		}

		/// <summary>
		/// The typed getters return the default when the key is missing or holds another kind of
		/// object, and never throw for a wrong type.
		/// </summary>
		internal byte[] UnregisterQueue(string syncObjectAvailable, byte[] outputLength)
		{
			PdfCosString pdfCosString = this[syncObjectAvailable] as PdfCosString;
			if (pdfCosString != null)
			{
				return pdfCosString.BinaryValue;
			}
			return outputLength;
		}

		internal byte[] UnregisterQueue(PdfCosName syncObjectAvailable, byte[] outputLength)
		{
			PdfCosString pdfCosString = this[syncObjectAvailable] as PdfCosString;
			if (pdfCosString != null)
			{
				return pdfCosString.BinaryValue;
			}
			return outputLength;
		}

		internal PdfCosArray SortPlugin(string syncObjectAvailable, PdfCosArray outputLength)
		{
			PdfCosArray pdfCosArray = this[syncObjectAvailable] as PdfCosArray;
			if (pdfCosArray != null)
			{
				return pdfCosArray;
			}
			return outputLength;
		}

		internal PdfCosDictionaryContainer ChangeAssembly(string syncObjectAvailable, PdfCosDictionaryContainer outputLength)
		{
			PdfCosDictionaryContainer pdfCosDictionaryContainer = this[syncObjectAvailable] as PdfCosDictionaryContainer;
			if (pdfCosDictionaryContainer != null)
			{
				return pdfCosDictionaryContainer;
			}
			return outputLength;
		}

		internal double AddDatabase(string syncObjectAvailable, double outputLength)
		{
			PdfCosNumber pdfCosNumber = this[syncObjectAvailable] as PdfCosNumber;
			if (pdfCosNumber != null)
			{
				return pdfCosNumber.Value;
			}
			return outputLength;
		}

		public double GetKeyValueAsNumber(PdfCosName key, double defaultValue)
		{
			PdfCosNumber pdfCosNumber = this[key] as PdfCosNumber;
			if (pdfCosNumber != null)
			{
				return pdfCosNumber.Value;
			}
			return defaultValue;
		}

		internal int JoinAddin(string syncObjectAvailable, int outputLength)
		{
			PdfCosNumber pdfCosNumber = this[syncObjectAvailable] as PdfCosNumber;
			if (pdfCosNumber != null)
			{
				// The stored double is cast to int, which cuts off the fraction, so 3.9 becomes 3.
				return (int)pdfCosNumber.Value;
			}
			return outputLength;
		}

		/// <summary>
		/// The integer value of a key, or 0 when the key holds no number.
		/// </summary>
		internal int JoinAddin(string syncObjectAvailable)
		{
			return JoinAddin(syncObjectAvailable, 0);
		}

		internal int JoinAddin(PdfCosName syncObjectAvailable, int outputLength)
		{
			PdfCosNumber pdfCosNumber = this[syncObjectAvailable] as PdfCosNumber;
			if (pdfCosNumber != null)
			{
				return (int)pdfCosNumber.Value;
			}
			return outputLength;
		}

		internal string DetachAction(string syncObjectAvailable, string outputLength)
		{
			PdfCosObject pdfCosObject = this[syncObjectAvailable];
			if (pdfCosObject != null)
			{
				return pdfCosObject.ToString();
			}
			return outputLength;
		}

		public string GetKeyValueAsString(PdfCosName key, string defaultValue)
		{
			PdfCosObject pdfCosObject = this[key];
			if (pdfCosObject != null)
			{
				return pdfCosObject.ToString();
			}
			return defaultValue;
		}

		internal bool SplitStub(string syncObjectAvailable, bool outputLength)
		{
			PdfCosBoolean pdfCosBoolean = this[syncObjectAvailable] as PdfCosBoolean;
			if (pdfCosBoolean != null)
			{
				return pdfCosBoolean.Value;
			}
			return outputLength;
		}

		public bool GetKeyValueAsBool(PdfCosName key, bool defaultValue)
		{
			PdfCosBoolean pdfCosBoolean = this[key] as PdfCosBoolean;
			if (pdfCosBoolean != null)
			{
				return pdfCosBoolean.Value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Removes the key and marks the dictionary changed even when the key was absent.
		/// </summary>
		internal void CopyEmulator(string syncObjectAvailable)
		{
			SearchNetwork(syncObjectAvailable);
			PdfCosName key = PdfNames.GetMatchingName(syncObjectAvailable);
			this[key] = null;
			outputMap = true;
		}

		internal PdfCosDictionaryContainer LoadTreeNode()
		{
			return new PdfCosDictionaryContainer(items);
		}

		internal PdfCosStream EditAction()
		{
			return new PdfCosStream(items);
		}

		/// <summary>
		/// True when this dictionary or any nested dictionary or array reports a change; the search
		/// stops at the first changed child.
		/// </summary>
		internal bool FindMenu
		{
			get
			{
				if (outputMap)
				{
					return outputMap;
				}
				foreach (KeyValuePair<PdfCosName, PdfCosObject> item in items)
				{
					PdfCosDictionary pdfCosDictionary = item.Value as PdfCosDictionary;
					// Only plain dictionaries are searched here; containers and streams are
					// numbered objects of their own and are skipped.
					if (pdfCosDictionary != null && pdfCosDictionary.Type == PdfCosObjectType.Dictionary)
					{
						if (!pdfCosDictionary.FindMenu)
						{
							continue;
						}
						return pdfCosDictionary.FindMenu;
					}
					PdfCosArray pdfCosArray = item.Value as PdfCosArray;
					if (pdfCosArray != null && pdfCosArray.FindMenu)
					{
						return pdfCosArray.FindMenu;
					}
				}
				return false;
			}
			set
			{
				outputMap = value;
			}
		}

		internal Dictionary<PdfCosName, PdfCosObject> HideOptions
		{
			get
			{
				return items;
			}
		}

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		public string[] Keys
		{
			get
			{
				string[] array = new string[Count];
				int num = 0;
				foreach (KeyValuePair<PdfCosName, PdfCosObject> item in items)
				{
					array[num] = item.Key.Value;
					num++;
				}
				return array;
			}
		}

		public PdfCosObject this[PdfCosName key]
		{
			get
			{
				if (items.ContainsKey(key))
				{
					return items[key];
				}
				return null;
			}
			set
			{
				// Setting null removes the key, so a null value is never stored; a write or a
				// removal marks the dictionary changed.
				if (value != null)
				{
					items[key] = value;
					outputMap = true;
				}
				else if (items.ContainsKey(key))
				{
					items.Remove(key);
					outputMap = true;
				}
			}
		}

		/// <summary>
		/// A new dictionary starts marked changed, so it is written even when only changes are
		/// saved.
		/// </summary>
		public PdfCosDictionary()
		{
			items = new Dictionary<PdfCosName, PdfCosObject>();
			outputMap = true;
			objectType = PdfCosObjectType.Dictionary;
		}

		/// <summary>
		/// Wraps the given map without copying it and starts unchanged; a null map becomes an empty
		/// one.
		/// </summary>
		internal PdfCosDictionary(Dictionary<PdfCosName, PdfCosObject> syncObjectAvailable)
		{
			items = syncObjectAvailable ?? new Dictionary<PdfCosName, PdfCosObject>();
			outputMap = false;
			this.objectType = PdfCosObjectType.Dictionary;
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("<<\n");
			foreach (KeyValuePair<PdfCosName, PdfCosObject> item in items)
			{
				if (item.Value is PdfCosDictionaryContainer)
				{
					PdfCosDictionaryContainer pdfCosDictionaryContainer = item.Value as PdfCosDictionaryContainer;
					// Indirect entries show as "N 0 R"; a zero current number falls back to
					// OrderRegistry.
					stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} 0 R\n", item.Key, (pdfCosDictionaryContainer.PrintCondition != 0L) ? pdfCosDictionaryContainer.PrintCondition : pdfCosDictionaryContainer.OrderRegistry);
				}
				else
				{
					stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}\n", item.Key, item.Value.ToString());
				}
			}
			stringBuilder.Append(">>");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Sets or clears the changed flag through nested plain dictionaries and arrays; numbered
		/// containers and streams are skipped.
		/// </summary>
		internal void CheckView(bool syncObjectAvailable)
		{
			outputMap = syncObjectAvailable;
			foreach (KeyValuePair<PdfCosName, PdfCosObject> item in items)
			{
				if (item.Value is PdfCosDictionary && ((PdfCosDictionary)item.Value).Type == PdfCosObjectType.Dictionary)
				{
					(item.Value as PdfCosDictionary).CheckView(syncObjectAvailable);
					continue;
				}
				PdfCosArray pdfCosArray = item.Value as PdfCosArray;
				if (pdfCosArray != null)
				{
					pdfCosArray.CheckView(syncObjectAvailable);
				}
			}
		}

		internal override void WriteTo(PdfWriteContext syncObjectAvailable, long outputLength)
		{
			IncreaseProject(syncObjectAvailable, outputLength);
		}

		internal void IncreaseProject(PdfWriteContext syncObjectAvailable, long outputLength)
		{
			PdfTokenWriter.InsertMethod(syncObjectAvailable.ListDirectory, "<<");
			PrintReference(syncObjectAvailable, outputLength);
			PdfTokenWriter.InsertMethod(syncObjectAvailable.ListDirectory, ">>");
		}

		/// <summary>
		/// Each entry is written as the key, a space, then either a reference for a numbered object
		/// or the value written inline.
		/// </summary>
		internal void PrintReference(PdfWriteContext syncObjectAvailable, long outputLength)
		{
			foreach (KeyValuePair<PdfCosName, PdfCosObject> item in items)
			{
				PdfTokenWriter.InsertMethod(syncObjectAvailable.ListDirectory, PdfByteUtility.UncheckDirectory(item.Key.Value, true));
				syncObjectAvailable.ListDirectory.WriteByte(32);
				IPdfNumberedObject methodHelper = item.Value as IPdfNumberedObject;
				if (methodHelper != null)
				{
					PdfTokenWriter.ListDirectory(syncObjectAvailable.ListDirectory, methodHelper.Number);
					PdfTokenWriter.InsertMethod(syncObjectAvailable.ListDirectory, "0 R");
				}
				else
				{
					item.Value.WriteTo(syncObjectAvailable, outputLength);
				}
			}
		}
	}
}
