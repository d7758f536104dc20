using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Provides parameters for PdfRichMediaInstance.
	/// </summary>
	public class PdfRichMediaParameters
	{
		private PdfCosDictionary _innerDictionary;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRichMediaParameters"/> class.
		/// </summary>
		public PdfRichMediaParameters()
		{
			_innerDictionary = new PdfCosDictionaryContainer();
			_innerDictionary[PdfNames.Type] = PdfNames.RichMediaParams;
			_innerDictionary[PdfNames.Binding] = PdfNames.Background;
            // FlashVars starts as an empty string, so Variables reads empty instead of missing.
            _innerDictionary[PdfNames.FlashVars] = new PdfCosString("");
		}

		internal PdfRichMediaParameters(PdfCosDictionary richMediaParams)
		{
			this._innerDictionary = richMediaParams;
		}

		internal PdfCosDictionary CoreObject
		{
			get { return _innerDictionary; }
			set { _innerDictionary = value; }
		}

		/// <summary>
		/// Gets or sets RichMedia Variables;
		/// </summary>
		public string Variables
		{
			// A missing FlashVars entry reads as an empty string.
			get { return _innerDictionary.GetString("/FlashVars", ""); }
			// Null is stored as an empty string, so the entry is never removed through this
			// property.
			set { _innerDictionary[PdfNames.FlashVars] = new PdfCosString(value != null ? value : ""); }
		}
	}
}
