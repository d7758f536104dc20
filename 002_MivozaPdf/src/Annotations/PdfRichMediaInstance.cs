/*
 * Wraps a RichMediaInstance dictionary: a media type, a parameters object and a link to one asset.
 * The Parameters and Asset setters write the wrapped dictionary into /Params or /Asset, so each
 * object and its dictionary entry change together. When parsed, the /Asset dictionary is looked up
 * in the content's asset collection so the instance refers to the same PdfRichMediaAsset object
 * the collection holds.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Provides access to PdfRichMediaInstance data.
	/// </summary>
    public class PdfRichMediaInstance
	{
		private PdfCosDictionary _innerDictionary;
		private PdfRichMediaParameters _mediaParameters;
		private PdfRichMediaAsset _asset;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRichMediaInstance"/> class.
		/// </summary>
		public PdfRichMediaInstance()
		{
			_innerDictionary = new PdfCosDictionaryContainer();
			_innerDictionary[PdfNames.Type] = PdfNames.RichMediaInstance;
			_innerDictionary[PdfNames.Subtype] = PdfNames.Flash;

			// The setter stores the default parameters under /Params; no asset is set, so Asset
			// stays null until assigned.
			Parameters = new PdfRichMediaParameters();
			
		}

		internal PdfRichMediaInstance(PdfCosDictionary richMediaInstance, PdfRichMediaAssetCollection assets)
		{
			this._innerDictionary = richMediaInstance;
			PdfCosDictionary parameters = _innerDictionary[PdfNames.Params] as PdfCosDictionary;
			
			// If /Params is missing or not a dictionary, Parameters stays null.
			if (parameters != null)
			{
				_mediaParameters = new PdfRichMediaParameters(parameters);
			}

			PdfCosDictionary assetDictionary = _innerDictionary[PdfNames.Asset] as PdfCosDictionary;

			// Each asset's file-spec dictionary is compared with == against /Asset; the loop
			// doesn't stop at a match, so the last matching asset is kept.
			for (int i = 0; i < assets.Count; i++)
			{
				if (assets[i].CoreObject.CosDictionary == assetDictionary)
				{
					_asset = assets[i];
				}
			}

			// An /Asset dictionary with no match still gets a wrapper, named "RichMediaAsset", and
			// that wrapper is not added to the collection.
			if (_asset == null && assetDictionary != null)
			{
				_asset = new PdfRichMediaAsset("RichMediaAsset", assetDictionary);
			}
		}

		internal PdfCosDictionary CoreObject
		{
			get { return _innerDictionary; }
			set { _innerDictionary = value; }
		}

		/// <summary>
		/// Gets or sets the media type of the RichMediaInstance.
		/// </summary>
		public PdfRichMediaType MediaType
		{
			get
			{
				PdfRichMediaType type = PdfRichMediaType.Unknown;
				PdfCosName subtype = _innerDictionary[PdfNames.Subtype] as PdfCosName;
				
				if (subtype != null)
				{
					// Same mapping as the configuration: names carry their leading slash, and
					// unlisted names read as Unknown.
					switch (subtype.Value)
					{
						case "/3D":
							type = PdfRichMediaType.ThreeD;
							break;
						case "/Flash":
							type = PdfRichMediaType.Flash;
							break;
						case "/Sound":
							type = PdfRichMediaType.Sound;
							break;
						case "/Video":
							type = PdfRichMediaType.Video;
							break;
					}
				}

				return type;
			}
			set
			{
				// Unknown clears /Subtype; an enum value not listed below leaves it unchanged.
				if (value == PdfRichMediaType.Unknown)
				{
					_innerDictionary[PdfNames.Subtype] = null;
					return;
				}

				switch (value)
				{
					case PdfRichMediaType.ThreeD:
						_innerDictionary[PdfNames.Subtype] = PdfNames._3D;
						break;
					case PdfRichMediaType.Flash:
						_innerDictionary[PdfNames.Subtype] = PdfNames.Flash;
						break;
					case PdfRichMediaType.Sound:
						_innerDictionary[PdfNames.Subtype] = PdfNames.Sound;
						break;
					case PdfRichMediaType.Video:
						_innerDictionary[PdfNames.Subtype] = PdfNames.Video;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets RichMedia parameters.
		/// </summary>
		public PdfRichMediaParameters Parameters
		{
			get
			{
				return _mediaParameters;
			}
			set
			{
				_mediaParameters = value;
                // Null clears /Params, so getter and dictionary keep agreeing.
                if (_mediaParameters != null)
					_innerDictionary[PdfNames.Params] = _mediaParameters.CoreObject;
				else
					_innerDictionary[PdfNames.Params] = null;
			}
		}

		/// <summary>
		/// Gets or sets asset for current instance of embedded media content.
		/// </summary>
		public PdfRichMediaAsset Asset
		{
			get { return _asset; }
			set 
			{
				_asset = value;
                
                // The asset's file-spec dictionary object is stored in /Asset; assigning an asset
                // here doesn't add it to any asset collection.
                if (_asset != null)
                    _innerDictionary[PdfNames.Asset] = _asset.CoreObject.CosDictionary;
				else
					_innerDictionary[PdfNames.Asset] = null;
			}
		}
	}
}
