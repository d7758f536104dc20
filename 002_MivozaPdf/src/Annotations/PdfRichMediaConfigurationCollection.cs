using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The configurations of a rich media content (/Configurations array); changes are written to
	/// the array.
	/// </summary>
	public class PdfRichMediaConfigurationCollection : Collection<PdfRichMediaConfiguration>
	{
		private PdfCosArray _configurations;

		internal PdfRichMediaConfigurationCollection(PdfRichMediaContent content, PdfRichMediaAssetCollection assets)
		{
			_configurations = content.CoreObject["/Configurations"] as PdfCosArray;
			if (_configurations == null)
			{
				_configurations = new PdfCosArray();
				content.CoreObject["/Configurations"] = _configurations;
			}

			for (int i = 0; i < _configurations.Length; i++)
			{
				PdfCosDictionary configuration = _configurations[i] as PdfCosDictionary;
				if (configuration != null)
				{
					// The base method is called so the entries already in the array are not added again.
					base.InsertItem(Count, new PdfRichMediaConfiguration(configuration, assets));
				}
			}
		}

		protected override void InsertItem(int index, PdfRichMediaConfiguration item)
		{
			_configurations.Insert(index, item.CoreObject);
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, PdfRichMediaConfiguration item)
		{
			_configurations[index] = item.CoreObject;
			base.SetItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			_configurations.RemoveAt(index);
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			_configurations.Clear();
			base.ClearItems();
		}
	}

	/// <summary>
	/// The instances of a rich media configuration (/Instances array); changes are written to the
	/// array.
	/// </summary>
	public class PdfRichMediaInstanceCollection : Collection<PdfRichMediaInstance>
	{
		private PdfCosArray _instances;

		internal PdfRichMediaInstanceCollection(PdfRichMediaConfiguration configuration, PdfRichMediaAssetCollection assets)
		{
			_instances = configuration.CoreObject["/Instances"] as PdfCosArray;
			if (_instances == null)
			{
				_instances = new PdfCosArray();
				configuration.CoreObject["/Instances"] = _instances;
			}

			for (int i = 0; i < _instances.Length; i++)
			{
				PdfCosDictionary instance = _instances[i] as PdfCosDictionary;
				if (instance != null)
				{
					base.InsertItem(Count, new PdfRichMediaInstance(instance, assets));
				}
			}
		}

		protected override void InsertItem(int index, PdfRichMediaInstance item)
		{
			_instances.Insert(index, item.CoreObject);
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, PdfRichMediaInstance item)
		{
			_instances[index] = item.CoreObject;
			base.SetItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			_instances.RemoveAt(index);
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			_instances.Clear();
			base.ClearItems();
		}
	}
}
