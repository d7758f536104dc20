/*
 * Stores a PDF dictionary as a map from name objects to values. String-key access goes through
 * PdfNames.GetMatchingName and then to the name-keyed indexer. Typed getters fall back to the
 * caller's default when the key is missing or holds a value of another type. Every set or removal
 * raises a modified flag, and IsModified also looks for changes in nested plain dictionaries and
 * arrays. Writing emits the entries between << and >>, turning numbered values into references
 * instead of writing them inline.
 */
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
		private bool modified;

		/// <summary>
		/// Dictionaries built from this map through ToContainer, ToStream or the internal
		/// constructor hold the same object, not a copy, so an edit through one shows in the
		/// others.
		/// </summary>
		protected Dictionary<PdfCosName, PdfCosObject> items;

		public PdfCosObject this[string key]
		{
			get
			{
				PdfCosName key2 = PdfNames.GetMatchingName(key);
				return this[key2];
			}
			set
			{
				// A key is validated only when no value is stored under it yet, so replacing an
				// existing entry skips CheckKey; adding a new key such as "Type" without the slash
				// throws.
				if (this[key] == null)
				{
					CheckKey(key);
				}
				PdfCosName key2 = PdfNames.GetMatchingName(key);
				this[key2] = value;
			}
		}

		/// <summary>
		/// A key passes only when it has at least two characters and starts with a slash: "/" and
		/// "Type" are rejected, "/Type" passes.
		/// </summary>
		private void CheckKey(string key)
		{
			if (key == null || key.Length == 0)
			{
				throw new ArgumentNullException("Dictionary key cannot be null or empty.");
			}
			if (!key.StartsWith("/") || key.Length == 1)
			{
				throw new ArgumentException("Dictionary key must start with /.");
			}
		}

		internal byte[] GetBytes(string key, byte[] defaultValue)
		{
			PdfCosString pdfCosString = this[key] as PdfCosString;
			if (pdfCosString != null)
			{
				return pdfCosString.BinaryValue;
			}
			return defaultValue;
		}

		internal byte[] GetKeyValueAsBytes(PdfCosName key, byte[] defaultValue)
		{
			PdfCosString pdfCosString = this[key] as PdfCosString;
			if (pdfCosString != null)
			{
				return pdfCosString.BinaryValue;
			}
			return defaultValue;
		}

		internal PdfCosArray GetArray(string key, PdfCosArray defaultValue)
		{
			PdfCosArray pdfCosArray = this[key] as PdfCosArray;
			if (pdfCosArray != null)
			{
				return pdfCosArray;
			}
			return defaultValue;
		}

		internal PdfCosDictionaryContainer GetContainer(string key, PdfCosDictionaryContainer defaultValue)
		{
			PdfCosDictionaryContainer pdfCosDictionaryContainer = this[key] as PdfCosDictionaryContainer;
			if (pdfCosDictionaryContainer != null)
			{
				return pdfCosDictionaryContainer;
			}
			return defaultValue;
		}

		internal double GetNumber(string key, double defaultValue)
		{
			PdfCosNumber pdfCosNumber = this[key] as PdfCosNumber;
			if (pdfCosNumber != null)
			{
				return pdfCosNumber.Value;
			}
			return defaultValue;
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

		/// <summary>
		/// The cast truncates toward zero, so a stored 3.9 gives 3 and -2.5 gives -2.
		/// </summary>
		internal int GetInt(string key, int defaultValue)
		{
			PdfCosNumber pdfCosNumber = this[key] as PdfCosNumber;
			if (pdfCosNumber != null)
			{
				return (int)pdfCosNumber.Value;
			}
			return defaultValue;
		}

		/// <summary>
		/// The integer value of a key, or 0 when the key holds no number.
		/// </summary>
		internal int GetIntOrZero(string key)
		{
			return GetInt(key, 0);
		}

		internal int GetKeyValueAsInt(PdfCosName key, int defaultValue)
		{
			PdfCosNumber pdfCosNumber = this[key] as PdfCosNumber;
			if (pdfCosNumber != null)
			{
				return (int)pdfCosNumber.Value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Any stored object counts, not only strings, and its ToString text is returned; a nested
		/// dictionary gives its "&lt;&lt;...&gt;&gt;" form.
		/// </summary>
		internal string GetString(string key, string defaultValue)
		{
			PdfCosObject pdfCosObject = this[key];
			if (pdfCosObject != null)
			{
				return pdfCosObject.ToString();
			}
			return defaultValue;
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

		internal bool GetBool(string key, bool defaultValue)
		{
			PdfCosBoolean pdfCosBoolean = this[key] as PdfCosBoolean;
			if (pdfCosBoolean != null)
			{
				return pdfCosBoolean.Value;
			}
			return defaultValue;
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
		/// Unlike the string setter, this always validates the key, and it raises the flag even
		/// when the key was not present.
		/// </summary>
		internal void RemoveKey(string keyName)
		{
			CheckKey(keyName);
			PdfCosName key = PdfNames.GetMatchingName(keyName);
			this[key] = null;
			modified = true;
		}

		/// <summary>
		/// Both conversions wrap the same items map rather than a copy, and the result starts
		/// unmodified because the internal constructor clears the flag.
		/// </summary>
		internal PdfCosDictionaryContainer ToContainer()
		{
			return new PdfCosDictionaryContainer(items);
		}

		internal PdfCosStream ToStream()
		{
			return new PdfCosStream(items);
		}

		/// <summary>
		/// Only nested values whose Type is Dictionary are searched, so numbered containers and
		/// streams, which have Type Cos, are left to report their own state. The search stops at
		/// the first changed child, and the setter touches only this object's flag.
		/// </summary>
		internal bool IsModified
		{
			get
			{
				if (modified)
				{
					return modified;
				}
				foreach (KeyValuePair<PdfCosName, PdfCosObject> item in items)
				{
					PdfCosDictionary pdfCosDictionary = item.Value as PdfCosDictionary;
					if (pdfCosDictionary != null && pdfCosDictionary.Type == PdfCosObjectType.Dictionary)
					{
						if (!pdfCosDictionary.IsModified)
						{
							continue;
						}
						return pdfCosDictionary.IsModified;
					}
					PdfCosArray pdfCosArray = item.Value as PdfCosArray;
					if (pdfCosArray != null && pdfCosArray.IsModified)
					{
						return pdfCosArray.IsModified;
					}
				}
				return false;
			}
			set
			{
				modified = value;
			}
		}

		internal Dictionary<PdfCosName, PdfCosObject> Items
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

		/// <summary>
		/// A missing key reads as null rather than throwing. Assigning null removes the entry, and
		/// any non-null assignment raises the flag even when the same object is stored again.
		/// </summary>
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
				if (value != null)
				{
					items[key] = value;
					modified = true;
				}
				else if (items.ContainsKey(key))
				{
					items.Remove(key);
					modified = true;
				}
			}
		}

		/// <summary>
		/// A new empty dictionary counts as modified, so containers and streams built this way are
		/// written even on an incremental save; the internal constructor below starts unmodified.
		/// </summary>
		public PdfCosDictionary()
		{
			items = new Dictionary<PdfCosName, PdfCosObject>();
			modified = true;
			objectType = PdfCosObjectType.Dictionary;
		}

		internal PdfCosDictionary(Dictionary<PdfCosName, PdfCosObject> items)
		{
			this.items = items ?? new Dictionary<PdfCosName, PdfCosObject>();
			modified = false;
			this.objectType = PdfCosObjectType.Dictionary;
		}

		/// <summary>
		/// Produces a readable dump rather than the written syntax: one entry per line, with
		/// numbered containers shown as references.
		/// </summary>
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
					// LoadedObjectNumber.
					stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} 0 R\n", item.Key, (pdfCosDictionaryContainer.ObjectNumber != 0L) ? pdfCosDictionaryContainer.ObjectNumber : pdfCosDictionaryContainer.LoadedObjectNumber);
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
		internal void SetModified(bool isModified)
		{
			modified = isModified;
			foreach (KeyValuePair<PdfCosName, PdfCosObject> item in items)
			{
				if (item.Value is PdfCosDictionary && ((PdfCosDictionary)item.Value).Type == PdfCosObjectType.Dictionary)
				{
					(item.Value as PdfCosDictionary).SetModified(isModified);
					continue;
				}
				PdfCosArray pdfCosArray = item.Value as PdfCosArray;
				if (pdfCosArray != null)
				{
					pdfCosArray.SetModified(isModified);
				}
			}
		}

		internal override void WriteTo(PdfWriteContext context, long objectNumber)
		{
			WriteDictionary(context, objectNumber);
		}

		internal void WriteDictionary(PdfWriteContext context, long objectNumber)
		{
			PdfTokenWriter.WriteText(context.OutputStream, "<<");
			WriteEntries(context, objectNumber);
			PdfTokenWriter.WriteText(context.OutputStream, ">>");
		}

		/// <summary>
		/// Each entry is written as its escaped name, a space, and then either a reference built
		/// from the number of any IPdfNumberedObject or the value itself inline. A referenced
		/// object is not written here, so it has to be written on its own in the same save.
		/// </summary>
		internal void WriteEntries(PdfWriteContext context, long objectNumber)
		{
			foreach (KeyValuePair<PdfCosName, PdfCosObject> item in items)
			{
				PdfTokenWriter.WriteText(context.OutputStream, PdfByteUtility.EscapeName(item.Key.Value, true));
				context.OutputStream.WriteByte(32);
				IPdfNumberedObject methodHelper = item.Value as IPdfNumberedObject;
				if (methodHelper != null)
				{
					PdfTokenWriter.WriteInteger(context.OutputStream, methodHelper.Number);
					PdfTokenWriter.WriteText(context.OutputStream, "0 R");
				}
				else
				{
					// The enclosing object number is passed down unchanged, so nested values are
					// written as part of that object.
					item.Value.WriteTo(context, objectNumber);
				}
			}
		}
	}
}
