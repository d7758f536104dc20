/*
 * Carries the font metrics that AfmParser fills and that PdfType1Font turns into a font descriptor
 * and a Widths array. The constructor seeds defaults that remain whenever the parser finds no
 * matching key. Widths maps a character code to its width and is filled in place through the
 * getter. Flags is computed on each read from IsFixedPitch, EncodingScheme, ItalicAngle, FontName
 * and Weight.
 */
using System.Collections.Generic;
namespace Mivoza.Pdf.Pcl
{
	internal class AfmFontMetrics
	{
		private string fontName;
		private string fullName;
		private string familyName;
		private string weight;
		private double italicAngle;
		private bool isFixedPitch;
		private string characterSet;
		private double[] fontBBox;
		private double underlinePosition;
		private double underlineThickness;
		private double capHeight;
		private double xHeight;
		private double ascender;
		private double descender;
		private double stdHW;
		private double stdVW;
		private Dictionary<int, double> widths;
		private double spaceWidth;
		private double maxWidth;
		private int firstChar;
		private int lastChar;
		/// <summary>
		/// Starts as FontSpecific, which Flags treats as a non-standard encoding.
		/// </summary>
		private string encodingScheme = "FontSpecific";
		internal string FontName
		{
			get
			{
				return fontName;
			}
			set
			{
				fontName = value;
			}
		}
		internal string FullName
		{
			get
			{
				return fullName;
			}
			set
			{
				fullName = value;
			}
		}
		internal string FamilyName
		{
			get
			{
				return familyName;
			}
			set
			{
				familyName = value;
			}
		}
		internal string Weight
		{
			get
			{
				return weight;
			}
			set
			{
				weight = value;
			}
		}
		internal double ItalicAngle
		{
			get
			{
				return italicAngle;
			}
			set
			{
				italicAngle = value;
			}
		}
		internal bool IsFixedPitch
		{
			get
			{
				return isFixedPitch;
			}
			set
			{
				isFixedPitch = value;
			}
		}
		internal string CharacterSet
		{
			get
			{
				return characterSet;
			}
			set
			{
				characterSet = value;
			}
		}
		internal double[] FontBBox
		{
			get
			{
				return fontBBox;
			}
			set
			{
				fontBBox = value;
			}
		}
		internal double UnderlinePosition
		{
			get
			{
				return underlinePosition;
			}
			set
			{
				underlinePosition = value;
			}
		}
		internal double UnderlineThickness
		{
			get
			{
				return underlineThickness;
			}
			set
			{
				underlineThickness = value;
			}
		}
		internal string EncodingScheme
		{
			get
			{
				return encodingScheme;
			}
			set
			{
				encodingScheme = value;
			}
		}
		internal double CapHeight
		{
			get
			{
				return capHeight;
			}
			set
			{
				capHeight = value;
			}
		}
		internal double XHeight
		{
			get
			{
				return xHeight;
			}
			set
			{
				xHeight = value;
			}
		}
		internal double Ascender
		{
			get
			{
				return ascender;
			}
			set
			{
				ascender = value;
			}
		}
		internal double Descender
		{
			get
			{
				return descender;
			}
			set
			{
				descender = value;
			}
		}
		internal double StdHW
		{
			get
			{
				return stdHW;
			}
			set
			{
				stdHW = value;
			}
		}
		internal double StdVW
		{
			get
			{
				return stdVW;
			}
			set
			{
				stdVW = value;
			}
		}
		/// <summary>
		/// There is no setter; callers add entries to the dictionary the constructor creates, and
		/// AfmParser writes widths through this getter.
		/// </summary>
		internal Dictionary<int, double> Widths
		{
			get
			{
				return widths;
			}
		}
		/// <summary>
		/// Each condition ORs in its own value. For example, a fixed-pitch FontSpecific font with
		/// ItalicAngle -12 and Weight Bold gives 1 | 4 | 64 | 262144 = 262213.
		/// </summary>
		internal int Flags
		{
			get
			{
				int flags = 0;
				if (IsFixedPitch)
				{
					flags |= 1;
				}
				// Exactly one of 32 or 4 is always set. The two standard scheme names select 32,
				// and any other scheme selects 4.
				if (EncodingScheme == "AdobeStandardEncoding" || EncodingScheme == "StandardEncoding")
				{
					flags |= 32;
				}
				else
				{
					flags |= 4;
				}
				if (ItalicAngle < 0.0)
				{
					flags |= 64;
				}
				// Name checks are case-sensitive: "Caps" anywhere in FontName or a trailing "SC"
				// sets 131072. Weight must equal "Bold" exactly for 262144 to be set.
				if (FontName.IndexOf("Caps") >= 0 || FontName.EndsWith("SC"))
				{
					flags |= 131072;
				}
				if (Weight == "Bold")
				{
					flags |= 262144;
				}
				return flags;
			}
		}
		internal double SpaceWidth
		{
			get
			{
				return spaceWidth;
			}
			set
			{
				spaceWidth = value;
			}
		}
		internal double MaxWidth
		{
			get
			{
				return maxWidth;
			}
			set
			{
				maxWidth = value;
			}
		}
		internal int FirstChar
		{
			get
			{
				return firstChar;
			}
			set
			{
				firstChar = value;
			}
		}
		internal int LastChar
		{
			get
			{
				return lastChar;
			}
			set
			{
				lastChar = value;
			}
		}
		/// <summary>
		/// These defaults survive for any key the metrics source never supplies. The string fields
		/// start as non-null empty strings, so Flags can call IndexOf on FontName without a null
		/// check.
		/// </summary>
		internal AfmFontMetrics()
		{
			fontName = "";
			fullName = "";
			familyName = "";
			weight = "";
			italicAngle = 0.0;
			isFixedPitch = false;
			characterSet = "";
			fontBBox = new double[]
			{
				-50.0,
				-200.0,
				1000.0,
				900.0
			};
			underlinePosition = -100.0;
			underlineThickness = 50.0;
			encodingScheme = "FontSpecific";
			capHeight = 700.0;
			xHeight = 480.0;
			ascender = 800.0;
			descender = -200.0;
			stdHW = 0.0;
			stdVW = 80.0;
			widths = new Dictionary<int, double>();
		}
	}
}
