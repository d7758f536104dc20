/*
 * Wraps a RichMediaConfiguration dictionary, maps its /Subtype name to and from PdfRichMediaType,
 * and exposes a collection of instances. A new configuration starts as Flash and gets its own
 * empty asset collection. The parsing constructor instead receives the asset collection of the
 * enclosing content, so the instance collection built here can work against the assets that
 * content holds.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents RichMediaConfiguration of the PdfRichMediaInstance.
	/// </summary>
    public class PdfRichMediaConfiguration
	{
		private PdfCosDictionary _innerDictionary;
        private PdfRichMediaInstanceCollection _instances;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRichMediaConfiguration"/> class.
		/// </summary>
		public PdfRichMediaConfiguration()
		{
			_innerDictionary = new PdfCosDictionaryContainer();
			_innerDictionary[PdfNames.Type] = PdfNames.RichMediaConfiguration;
			_innerDictionary[PdfNames.Subtype] = PdfNames.Flash;

            // This empty asset collection's dictionary is stored under no /Assets key here.
            _instances = new PdfRichMediaInstanceCollection(this, new PdfRichMediaAssetCollection());
		}

		internal PdfRichMediaConfiguration(PdfCosDictionary richMediaConfig, PdfRichMediaAssetCollection assets)
		{
			this._innerDictionary = richMediaConfig;
            _instances = new PdfRichMediaInstanceCollection(this, assets);
		}

		internal PdfCosDictionary CoreObject
		{
			get { return _innerDictionary; }
			set { _innerDictionary = value; }
		}

		/// <summary>
		/// Gets or sets RichMediaType of the RichMedia Configuration dictionary.
		/// </summary>
		public PdfRichMediaType MediaType
		{
			get
			{
				PdfRichMediaType type = PdfRichMediaType.Unknown;
				PdfCosName subtype = _innerDictionary[PdfNames.Subtype] as PdfCosName;
				
				if (subtype != null)
				{
					// Names are matched with their leading slash; any other subtype name reads
					// back as Unknown.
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
				// Unknown clears the /Subtype entry rather than writing a name, so a later read
				// also gives Unknown.
				if (value == PdfRichMediaType.Unknown)
				{
					_innerDictionary[PdfNames.Subtype] = null;
					return;
				}

				// An enum value not listed here leaves the current /Subtype untouched.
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
        /// Gets collection of PdfRichMediaInstances of this configuration.
        /// </summary>
        public PdfRichMediaInstanceCollection Instances
        {
            get { return _instances; }
        }
	}
}
