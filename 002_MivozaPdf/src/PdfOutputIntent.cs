using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Defined document output profile for PdfA and PdfX compliant documents.
	/// </summary>
	/// <remarks>
	/// This class defines output profile that is used document "destination output intent"
	/// to determine color space and ICC profile to be used when device independent colors are used
	/// within the document. 
	/// </remarks>
	public class PdfOutputIntent
	{
		#region Public constructors

		/// <summary>
		/// Initializes a new instance of the PdfOutputIntent class.
		/// </summary>
		public PdfOutputIntent() : this(new PdfCosDictionaryContainer())
		{
			// A new intent is given a placeholder identifier because the setter rejects null or
			// empty values.
			m_dictionary[PdfNames.Type] = PdfNames.OutputIntent;
			this.OutputConditionIdentifier = "Custom";
		}

		#endregion

		#region Internal constructors

		internal PdfOutputIntent(PdfCosDictionary dictionary)
		{
			m_dictionary = dictionary;

			// A stored profile stream is wrapped as an [/ICCBased stream] colour space so it can
			// be exposed as PdfIccColorSpace.
			PdfCosDictionary icc = dictionary[PdfNames.DestOutputProfile] as PdfCosDictionary;

			if (icc != null)
			{
				PdfCosArray cs = new PdfCosArray();
				cs.Add(PdfNames.ICCBased);
				cs.Add(icc);
				m_iccProfile = new PdfIccColorSpace(cs);
			}
		}

		#endregion

		#region Internal properties

		internal PdfCosDictionary Dictionary
		{
			get
			{
				return m_dictionary;
			}
			set
			{
				m_dictionary = value;
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets document destination output intent type.
		/// </summary>
		public PdfOutputIntentType Type
		{
			get
			{
				// Any /S value other than the two recognised subtypes reads back as Unknown.
				PdfOutputIntentType type = PdfOutputIntentType.Unknown;

				string s = m_dictionary.GetString("/S", "");
				switch (s)
				{
					case "/GTS_PDFX":
						type = PdfOutputIntentType.PdfX;
						break;

					case "/GTS_PDFA1":
						type = PdfOutputIntentType.PdfA1;
						break;
				}

				return type;
			}
			set
			{
				switch (value)
				{
					case PdfOutputIntentType.Unknown:
						// Unknown cannot be written, so /S always holds a recognised subtype once
						// it is set.
						throw new ArgumentOutOfRangeException("Type", "Output intent type cannot be unknown.");
					case PdfOutputIntentType.PdfA1:
						m_dictionary[PdfNames.S] = PdfNames.GTS_PDFA1;
						break;
					case PdfOutputIntentType.PdfX:
						m_dictionary[PdfNames.S] = PdfNames.GTS_PDFX;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets information that identifies the output characteristics such as printing conditions.
		/// </summary>
		public string OutputCondition
		{
			get
			{
				return m_dictionary.GetString("/OutputCondition", null);
			}
			set
			{
				if (value == null)
				{
					m_dictionary[PdfNames.OutputCondition] = null;
				}
				else
				{
					m_dictionary[PdfNames.OutputCondition] = new PdfCosString(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets identifier from the registry.
		/// </summary>
		public string OutputConditionIdentifier
		{
			get
			{
				return m_dictionary.GetString("/OutputConditionIdentifier", null);
			}
			set
			{
				// The identifier is required, so clearing it with null or an empty string throws
				// instead of removing the entry.
				if (String.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("OutputConditionIdentified");
				}
				m_dictionary[PdfNames.OutputConditionIdentifier] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets the registry where standard characteristics are registered.
		/// </summary>
		public string RegistryName
		{
			get
			{
				return m_dictionary.GetString("/RegistryName", null);
			}
			set
			{
				if (value == null)
				{
					m_dictionary[PdfNames.RegistryName] = null;
				}
				else
				{
					m_dictionary[PdfNames.RegistryName] = new PdfCosString(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets human readable information that describes the characteristics of the conforming reader.
		/// </summary>
		public string Info
		{
			get
			{
				return m_dictionary.GetString("/Info", null);
			}
			set
			{
				if (value == null)
				{
					m_dictionary[PdfNames.Info] = null;
				}
				else
				{
					m_dictionary[PdfNames.Info] = new PdfCosString(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets destination output profile of the document.
		/// </summary>
		public PdfIccColorSpace DestinationOutputProfile
		{
			get
			{
				return m_iccProfile;
			}
			set
			{
				m_iccProfile = value;

				if (m_iccProfile == null)
				{
					m_dictionary[PdfNames.DestOutputProfile] = null;
				}
				else
				{
					// Element 1 of an ICCBased colour space array is the profile stream; only that
					// stream is stored, not the array.
					m_dictionary[PdfNames.DestOutputProfile] = m_iccProfile.CosArray[1];
				}
			}
		}

		#endregion

		#region Variables

		private PdfCosDictionary m_dictionary = null;
		private PdfIccColorSpace m_iccProfile = null;

		#endregion
	}
}
