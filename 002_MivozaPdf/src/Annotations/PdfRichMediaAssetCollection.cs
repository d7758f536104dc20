/*
 * Keeps a list of PdfRichMediaAsset objects in step with a COS dictionary whose /Names array holds
 * flat name/value pairs, so item i lives at array slots 2*i and 2*i+1. The parsing constructor
 * builds items from the pairs already in the array. The insert, set, remove and clear overrides
 * then change the array and the list together, one pair per item.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents collection of PdfRichMediaAsset objects.
	/// </summary>
	public class PdfRichMediaAssetCollection : Collection<PdfRichMediaAsset>
	{
		private PdfCosDictionary _innerDictionary;

		internal PdfRichMediaAssetCollection()
		{
			_innerDictionary = new PdfCosDictionaryContainer();
			_innerDictionary[PdfNames.Names] = new PdfCosArray();
		}

		internal PdfRichMediaAssetCollection(PdfCosDictionary embeddedFilesNameTree)
		{
			this._innerDictionary = embeddedFilesNameTree;
			PdfCosArray namesArray = embeddedFilesNameTree[PdfNames.Names] as PdfCosArray;

			if (namesArray == null)
			{
				namesArray = new PdfCosArray();
				embeddedFilesNameTree[PdfNames.Names] = namesArray;
			}

			int itemsCount = 0;
			// Only whole pairs are read, so an odd Length drops the trailing entry: Length 5 gives
			// two iterations, reading slots 0-1 and 2-3.
			for (int i = 0; i < namesArray.Length / 2; i++)
			{
				PdfCosString assetName = namesArray[2 * i] as PdfCosString;

				// A pair whose key isn't a string or whose value isn't a dictionary is skipped
				// without an item; itemsCount counts only kept pairs.
				if (assetName != null)
				{
					PdfCosDictionary assetItem = namesArray[2 * i + 1] as PdfCosDictionary;

					if (assetItem != null)
					{
						PdfRichMediaAsset asset = new PdfRichMediaAsset(assetName.Value, assetItem);
						// The base method is called directly so the override below doesn't write
						// the pair into the array a second time.
						base.InsertItem(itemsCount++, asset);
					}
				}
			}
		}

		internal PdfCosDictionary CoreObject
		{
			get { return _innerDictionary; }
		}

		protected override void InsertItem(int index, PdfRichMediaAsset newItem)
		{
			PdfCosArray namesArray = _innerDictionary[PdfNames.Names] as PdfCosArray;

			// An asset whose file-spec dictionary is already in the array is not added at all, so
			// adding the same asset twice leaves Count unchanged.
			if (namesArray.IndexOf(newItem.CoreObject.CosDictionary) == -1)
			{
				namesArray.Insert(2 * index, new PdfCosString(newItem.AssetName));
				namesArray.Insert(2 * index + 1, newItem.CoreObject.CosDictionary);
				base.InsertItem(index, newItem);	
			}
		}

		protected override void SetItem(int index, PdfRichMediaAsset newItem)
		{
			PdfCosArray namesArray = _innerDictionary[PdfNames.Names] as PdfCosArray;

			// Same check: if the new asset's dictionary is already in the array, nothing is
			// replaced.
			if (namesArray.IndexOf(newItem.CoreObject.CosDictionary) == -1)
			{
				namesArray[2 * index] = new PdfCosString(newItem.AssetName);
				namesArray[2 * index + 1] = newItem.CoreObject.CosDictionary;
				base.SetItem(index, newItem);	
			}
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			PdfCosArray namesArray = _innerDictionary[PdfNames.Names] as PdfCosArray;
			// Slot 2*index+1 goes before 2*index so the first removal doesn't shift the second:
			// index 1 removes slot 3, then slot 2.
			namesArray.RemoveAt(2 * index + 1);
			namesArray.RemoveAt(2 * index);
		}

		protected override void ClearItems()
		{
			PdfCosArray namesArray = _innerDictionary[PdfNames.Names] as PdfCosArray;
			// The whole /Names array is emptied, including any pairs the parsing constructor
			// skipped.
			namesArray.Clear();
			base.ClearItems();
		}
	}
}
