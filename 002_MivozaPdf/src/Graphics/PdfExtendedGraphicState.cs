/*
 * Wraps a COS dictionary of extended graphics state entries and reads and writes overprint,
 * overprint mode, blend mode and alpha keys directly in it. Getters return a default when a key is
 * absent: false, 0, None or 1. The public constructor builds a new dictionary tagged with the
 * ExtGState type, while the internal one adopts a given dictionary unchanged.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	public class PdfExtendedGraphicState
	{
		public PdfExtendedGraphicState()
			: this(new PdfCosDictionaryContainer())
		{
			dictionary[PdfNames.Type] = PdfNames.ExtGState;
		}

		internal PdfExtendedGraphicState(PdfCosDictionaryContainer dictionary)
		{
			this.dictionary = dictionary;
		}

		private PdfCosDictionaryContainer dictionary;
		/// <summary>
		/// Replacing the backing dictionary redirects every later read and write, including what
		/// CosDictionary returns.
		/// </summary>
		internal PdfCosDictionaryContainer DictionaryContainer { get { return dictionary; } set { dictionary = value; } }

		public PdfCosDictionary CosDictionary { get { return dictionary; } }

		public bool StrokeOverprint
		{
			get { return dictionary.GetBool("/OP", false); }
			set
			{
				dictionary[PdfNames.OP] = new PdfCosBoolean(value);
			}
		}

		public bool FillOverprint
		{
			get { return dictionary.GetBool("/op", false); }
			set
			{
				dictionary[PdfNames.op] = new PdfCosBoolean(value);
			}
		}

		public int OverprintMode
		{
			get { return dictionary.GetInt("/OPM", 0); }
			set
			{
				dictionary[PdfNames.OPM] = new PdfCosNumber(value);
			}
		}

		public PdfBlendMode BlendMode
		{
			get
			{
				PdfBlendMode blendMode = PdfBlendMode.None;

				// An absent /BM falls back to "/None", which matches no branch and yields None, as
				// does any name not listed below.
				string cosValue = dictionary.GetString("/BM", "/None");

				if (cosValue == "/Normal")
					blendMode = PdfBlendMode.Normal;
				else if (cosValue == "/Multiply")
					blendMode = PdfBlendMode.Multiply;
				else if (cosValue == "/Screen")
					blendMode = PdfBlendMode.Screen;
				else if (cosValue == "/Overlay")
					blendMode = PdfBlendMode.Overlay;
				else if (cosValue == "/Darken")
					blendMode = PdfBlendMode.Darken;
				else if (cosValue == "/Lighten")
					blendMode = PdfBlendMode.Lighten;
				else if (cosValue == "/ColorBurn")
					blendMode = PdfBlendMode.ColorBurn;
				else if (cosValue == "/ColorDodge")
					blendMode = PdfBlendMode.ColorDodge;
				else if (cosValue == "/HardLight")
					blendMode = PdfBlendMode.HardLight;
				else if (cosValue == "/SoftLight")
					blendMode = PdfBlendMode.SoftLight;
				else if (cosValue == "/Difference")
					blendMode = PdfBlendMode.Difference;
				else if (cosValue == "/Exclusion")
					blendMode = PdfBlendMode.Exclusion;
				else if (cosValue == "/Hue")
					blendMode = PdfBlendMode.Hue;
				else if (cosValue == "/Saturation")
					blendMode = PdfBlendMode.Saturation;
				else if (cosValue == "/Color")
					blendMode = PdfBlendMode.Color;
				else if (cosValue == "/Luminosity")
					blendMode = PdfBlendMode.Luminosity;

				return blendMode;
			}
			set
			{
				if (value == PdfBlendMode.None)
				{
					dictionary[PdfNames.BM] = null;
					return;
				}

				// The stored name comes from the enum member name, so Multiply becomes
				// "/Multiply"; enum names must match the spellings the getter compares against.
				dictionary[PdfNames.BM] = new PdfCosName("/" + value.ToString()); 
			}
		}

		public double StrokeAlpha
		{
			get { return dictionary.GetNumber("/CA", 1); }
			set 
			{
				// -1 assigns null to /CA, after which the getter reports 1; other values are
				// clamped, so 1.5 stores 1 and -0.2 stores 0.
				if (value == -1)
				{
					dictionary[PdfNames.CA] = null;
					return;
				}
				if (value < 0)
					value = 0;
				if (value > 1)
					value = 1;

				dictionary[PdfNames.CA] = new PdfCosNumber(value); 				
			}

		}

		public double FillAlpha
		{
			get { return dictionary.GetNumber("/ca", 1); }
			set 
			{
				// Same rule as StrokeAlpha, applied to the /ca key.
				if (value == -1)
				{
					dictionary[PdfNames.ca] = null;
					return;
				}
				if (value < 0)
					value = 0;
				if (value > 1)
					value = 1;

				dictionary[PdfNames.ca] = new PdfCosNumber(value); 				
			}

		}

	}

}
