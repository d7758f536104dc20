using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The configurations of a rich media content (/Configurations array); changes are written to
	/// the array.
	/// </summary>
	public class PdfRichMediaConfigurationCollection : PdfRichMediaArrayCollection<PdfRichMediaConfiguration>
	{
		internal PdfRichMediaConfigurationCollection(PdfRichMediaContent content, PdfRichMediaAssetCollection assets)
			: base(content.CoreObject, "/Configurations", configuration => new PdfRichMediaConfiguration(configuration, assets), item => item.CoreObject)
		{
		}
	}

	/// <summary>
	/// The instances of a rich media configuration (/Instances array); changes are written to the
	/// array.
	/// </summary>
	public class PdfRichMediaInstanceCollection : PdfRichMediaArrayCollection<PdfRichMediaInstance>
	{
		internal PdfRichMediaInstanceCollection(PdfRichMediaConfiguration configuration, PdfRichMediaAssetCollection assets)
			: base(configuration.CoreObject, "/Instances", instance => new PdfRichMediaInstance(instance, assets), item => item.CoreObject)
		{
		}
	}

	/// <summary>
	/// A list of rich media dictionaries kept in step with the array under a key of its owner (made
	/// when missing); changes are written to the array.
	/// </summary>
	public abstract class PdfRichMediaArrayCollection<T> : Collection<T>
	{
		private PdfCosArray _array;
		private Func<T, PdfCosDictionary> _coreObject;

		internal PdfRichMediaArrayCollection(PdfCosDictionary owner, string key, Func<PdfCosDictionary, T> load, Func<T, PdfCosDictionary> coreObject)
		{
			_coreObject = coreObject;
			_array = owner[key] as PdfCosArray;
			if (_array == null)
			{
				_array = new PdfCosArray();
				owner[key] = _array;
			}

			for (int i = 0; i < _array.Length; i++)
			{
				PdfCosDictionary entry = _array[i] as PdfCosDictionary;
				if (entry != null)
				{
					// The base method is called so the entries already in the array are not added again.
					base.InsertItem(Count, load(entry));
				}
			}
		}

		protected override void InsertItem(int index, T item)
		{
			_array.Insert(index, _coreObject(item));
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, T item)
		{
			_array[index] = _coreObject(item);
			base.SetItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			_array.RemoveAt(index);
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			_array.Clear();
			base.ClearItems();
		}
	}
}
