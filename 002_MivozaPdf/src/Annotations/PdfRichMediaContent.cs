/*
 * Wraps a RichMediaContent dictionary, holding its asset collection and the configuration
 * collection built over it. In both constructors the asset collection is set up first, because the
 * configuration collection is given that same collection when it is created.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents RichMediaContent of PdfRichMediaAnnotation.RichMediaContent.
	/// </summary>
    public class PdfRichMediaContent
	{
		private PdfCosDictionary _innerDictionary;
        private PdfRichMediaConfigurationCollection _configs;
        private PdfRichMediaAssetCollection _richMediaAssets;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRichMediaContent"/> class.
		/// </summary>
		public PdfRichMediaContent()
		{
			_innerDictionary = new PdfCosDictionaryContainer();

			_innerDictionary[PdfNames.Type] = PdfNames.RichMediaContent;

			// Assigning through the setter, not the field, also stores the new collection's
			// dictionary under /Assets.
			Assets = new PdfRichMediaAssetCollection();

            _configs = new PdfRichMediaConfigurationCollection(this, _richMediaAssets);
		}

		internal PdfRichMediaContent(PdfCosDictionary content)
		{
			this._innerDictionary = content;

			PdfCosDictionary assets = _innerDictionary[PdfNames.Assets] as PdfCosDictionary;
			
			if (assets != null)
			{
				// An existing /Assets dictionary is wrapped through the field, so the entry in the
				// content dictionary is left as it is.
				_richMediaAssets = new PdfRichMediaAssetCollection(assets);
			}
			else
			{
				// A missing /Assets entry, or one that isn't a dictionary, is replaced with a new
				// empty name tree.
				Assets = new PdfRichMediaAssetCollection();
			}

            _configs = new PdfRichMediaConfigurationCollection(this, _richMediaAssets);
		}

		internal PdfCosDictionary CoreObject
		{
			get { return _innerDictionary; }
			set { _innerDictionary = value; }
		}

        /// <summary>
        /// Gets collection of PdfRichMediaConfigurations.
        /// </summary>
        public PdfRichMediaConfigurationCollection Configurations
        {
            get { return _configs; }
        }

        /// <summary>
        /// Represents collection of PdfRichMediaAsset embedded into current PdfRichMediaContent.
        /// </summary>
        public PdfRichMediaAssetCollection Assets
        {
            get { return _richMediaAssets; }
            internal set 
            { 
                _richMediaAssets = value;
                // Assigning null clears the /Assets entry instead of leaving a stale dictionary
                // behind.
                if (_richMediaAssets != null)
                    _innerDictionary[PdfNames.Assets] = _richMediaAssets.CoreObject;
                else 
                    _innerDictionary[PdfNames.Assets] = null;
            }
        }
	}
}
