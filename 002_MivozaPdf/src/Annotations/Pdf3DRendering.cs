/*
 * Wraps a 3D render-mode dictionary and exposes its entries as typed properties. Every getter
 * reads the dictionary on each call and every setter writes straight back into it, so the object
 * holds no state beyond that one dictionary. The public constructor fills in a solid mode, opacity
 * 0.5 and crease value 45, which are the same fallbacks the getters return when an entry is
 * absent. The internal constructor adopts a dictionary that already exists. Colours are stored as
 * four-element arrays whose first slot names the colour space.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Internal;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DRendering
    {
		private PdfCosDictionary dictionary;
        public Pdf3DRendering()
		{
			dictionary = new PdfCosDictionaryContainer();
			dictionary[Mivoza.Pdf.Core.PdfNames.Type] = Mivoza.Pdf.Core.PdfNames._3DRenderMode;
			dictionary[Mivoza.Pdf.Core.PdfNames.Subtype] = Mivoza.Pdf.Core.PdfNames.GetMatchingName("/Solid");
			dictionary[Mivoza.Pdf.Core.PdfNames.O] = new PdfCosNumber(0.5);
			dictionary[Mivoza.Pdf.Core.PdfNames.CV] = new PdfCosNumber(45.0);
		}

		/// <summary>
		/// Adopts the given dictionary without copying it, so later property sets change that
		/// dictionary in place.
		/// </summary>
		internal Pdf3DRendering(PdfCosDictionary dictionary)
		{
			this.dictionary = dictionary;
		}

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return dictionary;
			}
			set
			{
				dictionary = value;
			}
		}

		public PdfRgbColor AuxiliaryColor
		{
			get
			{
				PdfRgbColor result = null;
				PdfCosArray pdfCosArray = dictionary[Mivoza.Pdf.Core.PdfNames.AC] as PdfCosArray;
				// Only the length is checked. Slots 1 to 3 are read as red, green and blue in 0 to
				// 1 and scaled to bytes with rounding, e.g. 0.5 * 255 + 0.5 = 128. Any other shape
				// yields null.
				if (pdfCosArray != null && pdfCosArray.Length == 4)
				{
					byte r = (byte)(pdfCosArray.GetElementAsNumber(1) * 255.0 + 0.5);
					byte g = (byte)(pdfCosArray.GetElementAsNumber(2) * 255.0 + 0.5);
					byte b = (byte)(pdfCosArray.GetElementAsNumber(3) * 255.0 + 0.5);
					result = new PdfRgbColor(r, g, b);
				}
				return result;
			}
			set
			{
				if (value != null)
				{
					// Slot 0 holds the DeviceRGB name and slots 1 to 3 hold the components divided
					// by 255, e.g. R = 128 gives 0.50196, which the getter rounds back to 128.
					PdfCosArray pdfCosArray = new PdfCosArray();
					pdfCosArray.Add(Mivoza.Pdf.Core.PdfNames.DeviceRGB);
					pdfCosArray.Add(new PdfCosNumber((double)(int)value.R / 255.0));
					pdfCosArray.Add(new PdfCosNumber((double)(int)value.G / 255.0));
					pdfCosArray.Add(new PdfCosNumber((double)(int)value.B / 255.0));
					dictionary[Mivoza.Pdf.Core.PdfNames.AC] = pdfCosArray;
				}
				else
				{
					// Null removes the entry, so the getter then returns null.
					dictionary[Mivoza.Pdf.Core.PdfNames.AC] = null;
				}
			}
		}

		public PdfRgbColor FaceColor
		{
			get
			{
				PdfRgbColor result = null;
				PdfCosArray pdfCosArray = dictionary[Mivoza.Pdf.Core.PdfNames.FC] as PdfCosArray;
				// Same four-slot layout and rounding as AuxiliaryColor, read from FC instead of
				// AC.
				if (pdfCosArray != null && pdfCosArray.Length == 4)
				{
					byte r = (byte)(pdfCosArray.GetElementAsNumber(1) * 255.0 + 0.5);
					byte g = (byte)(pdfCosArray.GetElementAsNumber(2) * 255.0 + 0.5);
					byte b = (byte)(pdfCosArray.GetElementAsNumber(3) * 255.0 + 0.5);
					result = new PdfRgbColor(r, g, b);
				}
				return result;
			}
			set
			{
				if (value != null)
				{
					PdfCosArray pdfCosArray = new PdfCosArray();
					pdfCosArray.Add(Mivoza.Pdf.Core.PdfNames.DeviceRGB);
					pdfCosArray.Add(new PdfCosNumber((double)(int)value.R / 255.0));
					pdfCosArray.Add(new PdfCosNumber((double)(int)value.G / 255.0));
					pdfCosArray.Add(new PdfCosNumber((double)(int)value.B / 255.0));
					dictionary[Mivoza.Pdf.Core.PdfNames.FC] = pdfCosArray;
				}
				else
				{
					dictionary[Mivoza.Pdf.Core.PdfNames.FC] = null;
				}
			}
		}

		public Pdf3DRenderingMode Mode
		{
			get
			{
				// Starts at Solid, so both a missing entry and any name not listed below yield
				// Solid.
				Pdf3DRenderingMode result = Pdf3DRenderingMode.Solid;
				string subtype = dictionary.GetString("/Subtype", "/Solid");
				if (subtype == "/Solid")
				{
					result = Pdf3DRenderingMode.Solid;
				}
				else if (subtype == "/SolidWireframe")
				{
					result = Pdf3DRenderingMode.SolidWireframe;
				}
				else if (subtype == "/Transparent")
				{
					result = Pdf3DRenderingMode.Transparent;
				}
				else if (subtype == "/TransparentWireframe")
				{
					result = Pdf3DRenderingMode.TransparentWireframe;
				}
				else if (subtype == "/BoundingBox")
				{
					result = Pdf3DRenderingMode.BoundingBox;
				}
				else if (subtype == "/TransparentBoundingBox")
				{
					result = Pdf3DRenderingMode.TransparentBoundingBox;
				}
				else if (subtype == "/TransparentBoundingBoxOutline")
				{
					result = Pdf3DRenderingMode.TransparentBoundingBoxOutline;
				}
				else if (subtype == "/Wireframe")
				{
					result = Pdf3DRenderingMode.Wireframe;
				}
				else if (subtype == "/ShadedWireframe")
				{
					result = Pdf3DRenderingMode.ShadedWireframe;
				}
				else if (subtype == "/HiddenWireframe")
				{
					result = Pdf3DRenderingMode.HiddenWireframe;
				}
				else if (subtype == "/Vertices")
				{
					result = Pdf3DRenderingMode.Vertices;
				}
				else if (subtype == "/ShadedVertices")
				{
					result = Pdf3DRenderingMode.ShadedVertices;
				}
				else if (subtype == "/Illustration")
				{
					result = Pdf3DRenderingMode.Illustration;
				}
				else if (subtype == "/SolidOutline")
				{
					result = Pdf3DRenderingMode.SolidOutline;
				}
				else if (subtype == "/ShadedIllustration")
				{
					result = Pdf3DRenderingMode.ShadedIllustration;
				}
				return result;
			}
			set
			{
				// Builds the name from the enum member, e.g. SolidWireframe becomes
				// /SolidWireframe. Each member's spelling must match a name the getter compares
				// against for a value to round-trip.
				dictionary[Mivoza.Pdf.Core.PdfNames.Subtype] = Mivoza.Pdf.Core.PdfNames.GetMatchingName("/" + value.ToString());
			}
		}

		public double Opacity
		{
			get
			{
				return dictionary.GetNumber("/O", 0.5);
			}
			set
			{
				// Out-of-range values are clamped into 0 to 1 rather than rejected, e.g. 1.7 is
				// stored as 1.0 and -0.2 as 0.0.
				if (value < 0.0)
				{
					value = 0.0;
				}
				if (value > 1.0)
				{
					value = 1.0;
				}
				dictionary[Mivoza.Pdf.Core.PdfNames.O] = new PdfCosNumber(value);
			}
		}

		public double CreaseValue
		{
			get
			{
				return dictionary.GetNumber("/CV", 45.0);
			}
			set
			{
				// Clamped into 0 to 360 the same way, e.g. 400 is stored as 360. When the entry is
				// absent the getter returns 45.
				if (value < 0.0)
				{
					value = 0.0;
				}
				if (value > 360.0)
				{
					value = 360.0;
				}
				dictionary[Mivoza.Pdf.Core.PdfNames.CV] = new PdfCosNumber(value);
			}
		}
    }
}
