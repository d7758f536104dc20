/*
 * Wraps a RichMediaSettings dictionary with activation and deactivation sub-objects. Both
 * constructors make sure each one exists. Existing /Activation and /Deactivation dictionaries are
 * wrapped as they are, and missing ones are replaced with new defaults through the setters, which
 * also write them into the dictionary.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the RichMediaSettings dictionary with activation and deactivation options.
	/// </summary>
	public class PdfRichMediaSettings
	{
		private PdfCosDictionary _innerDictionary;
		private PdfRichMediaActivation _activation;
		private PdfRichMediaDeactivation _deactivation;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRichMediaSettings"/> class.
		/// </summary>
		public PdfRichMediaSettings()
		{
			_innerDictionary = new PdfCosDictionaryContainer();
			_innerDictionary[PdfNames.Type] = PdfNames.RichMediaSettings;
			
			MediaActivation = new PdfRichMediaActivation();
			MediaDeactivation = new PdfRichMediaDeactivation();
		}

		internal PdfRichMediaSettings(PdfCosDictionary settings)
		{
			this._innerDictionary = settings;
			// An /Activation entry that isn't a dictionary counts as missing and is overwritten
			// below.
			PdfCosDictionary activation = _innerDictionary[PdfNames.Activation] as PdfCosDictionary;
			
			if (activation != null)
			{
				_activation = new PdfRichMediaActivation(activation);
			}
			else
			{
				// Going through the setter writes the new default into the parsed dictionary, so
				// reading settings can change the document.
				MediaActivation = new PdfRichMediaActivation();
			}

			PdfCosDictionary deactivation = _innerDictionary[PdfNames.Deactivation] as PdfCosDictionary;
			
			if (deactivation != null)
			{
				_deactivation = new PdfRichMediaDeactivation(deactivation);
			}
			else
			{
				MediaDeactivation = new PdfRichMediaDeactivation();
			}
		}

		internal PdfCosDictionary CoreObject
		{
			get { return _innerDictionary; }
			set { _innerDictionary = value; }
		}

		/// <summary>
		/// Gets or sets the RichMediaActivation dictionary.
		/// </summary>
		public PdfRichMediaActivation MediaActivation
		{
			get { return _activation; }
			internal set
			{
				_activation = value;
				// A null value clears the /Activation entry, so the field and the dictionary stay
				// matched.
				_innerDictionary[PdfNames.Activation] = _activation != null ? _activation.CoreObject : null;
			}
		}

		/// <summary>
		/// Gets or sets the RichMediaDeactivation dictionary.
		/// </summary>
		public PdfRichMediaDeactivation MediaDeactivation
		{
			get { return _deactivation; }
			internal set 
			{
				_deactivation = value;
				// Same rule for /Deactivation: the wrapped dictionary is stored, or the key is
				// cleared on null.
				_innerDictionary[PdfNames.Deactivation] = _deactivation != null ? _deactivation.CoreObject : null;
			}
		}
	}
}
