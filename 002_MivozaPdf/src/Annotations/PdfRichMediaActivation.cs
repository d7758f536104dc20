using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The RichMediaActivation dictionary: when the rich media content starts (/Condition XA, PO or PV).
	/// </summary>
	public class PdfRichMediaActivation
	{
		private PdfCosDictionary _innerDictionary;

		public PdfRichMediaActivation()
		{
			_innerDictionary = new PdfCosDictionaryContainer();
			_innerDictionary[PdfNames.Type] = new PdfCosName("/RichMediaActivation");
		}

		internal PdfRichMediaActivation(PdfCosDictionary activation)
		{
			_innerDictionary = activation;
		}

		internal PdfCosDictionary CoreObject
		{
			get { return _innerDictionary; }
			set { _innerDictionary = value; }
		}

		/// <summary>
		/// Gets or sets the activation condition; ExplicitActivation (/XA) when not set.
		/// </summary>
		public PdfRichMediaActivationCondition ActivationCondition
		{
			get
			{
				switch (_innerDictionary.GetString("/Condition", "/XA"))
				{
					case "/PO":
						return PdfRichMediaActivationCondition.PageOpen;
					case "/PV":
						return PdfRichMediaActivationCondition.PageVisible;
					default:
						return PdfRichMediaActivationCondition.ExplicitActivation;
				}
			}
			set
			{
				string name = value == PdfRichMediaActivationCondition.PageOpen ? "/PO" : (value == PdfRichMediaActivationCondition.PageVisible ? "/PV" : "/XA");
				_innerDictionary["/Condition"] = new PdfCosName(name);
			}
		}
	}

	/// <summary>
	/// The RichMediaDeactivation dictionary: when the rich media content stops (/Condition XD, PC or PI).
	/// </summary>
	public class PdfRichMediaDeactivation
	{
		private PdfCosDictionary _innerDictionary;

		public PdfRichMediaDeactivation()
		{
			_innerDictionary = new PdfCosDictionaryContainer();
			_innerDictionary[PdfNames.Type] = new PdfCosName("/RichMediaDeactivation");
		}

		internal PdfRichMediaDeactivation(PdfCosDictionary deactivation)
		{
			_innerDictionary = deactivation;
		}

		internal PdfCosDictionary CoreObject
		{
			get { return _innerDictionary; }
			set { _innerDictionary = value; }
		}

		/// <summary>
		/// Gets or sets the deactivation condition; ExplicitDeactivation (/XD) when not set.
		/// </summary>
		public PdfRichMediaDeactivationCondition DeactivationCondition
		{
			get
			{
				switch (_innerDictionary.GetString("/Condition", "/XD"))
				{
					case "/PC":
						return PdfRichMediaDeactivationCondition.PageClose;
					case "/PI":
						return PdfRichMediaDeactivationCondition.PageInvisible;
					default:
						return PdfRichMediaDeactivationCondition.ExplicitDeactivation;
				}
			}
			set
			{
				string name = value == PdfRichMediaDeactivationCondition.PageClose ? "/PC" : (value == PdfRichMediaDeactivationCondition.PageInvisible ? "/PI" : "/XD");
				_innerDictionary["/Condition"] = new PdfCosName(name);
			}
		}
	}
}
