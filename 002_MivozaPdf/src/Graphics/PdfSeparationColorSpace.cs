using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF Separation color space.
    /// </summary>
    public class PdfSeparationColorSpace : PdfColorSpace
    {
		#region fields
		/// <summary>
		/// Holds the function that maps one tint value to components of the alternate color space.
		/// </summary>
		PdfFunction tintTransform; // required
		PdfColorSpace alternateColorSpace; // required
		Dictionary<double, byte[]> cache;
		#endregion

		internal PdfSeparationColorSpace(PdfCosArray cosArray) : base(cosArray)
		{
			// The Separation array has the form [name, colorant, alternate space, tint transform].
			// Element 2 is the alternate space and element 3 is the function.
			PdfCosObject cosAltColorSpace = CosArray.GetElement(2);
			alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(cosAltColorSpace);

			PdfCosDictionary cosTintTransform = CosArray[3] as PdfCosDictionary;

			// When element 3 is not a dictionary, tintTransform stays null until the TintTransform
			// setter assigns it.
			if (cosTintTransform != null)
			{
				tintTransform = PdfFunction.CreateFromCosFunction(cosTintTransform);
			}

			type = PdfColorSpaceType.Separation;
			strokeOperator = "SCN";
			fillOperator = "scn";
			// Maps a tint value to its converted RGB bytes, so repeated tints skip evaluating the
			// function.
			cache = new Dictionary<double, byte[]>();
		}

		/// <summary>
		/// Initializes a new instance of the PdfSeparationColorSpace class.      
		/// </summary>
		public PdfSeparationColorSpace() : base(new PdfCosArray())
		{
			// The order of these Add calls fixes the indices 0..3 that the Colorant,
			// AlternateColorSpace and TintTransform setters overwrite.
			CosArray.Add(PdfNames.Separation);
			CosArray.Add(PdfNames.All);

			alternateColorSpace = new PdfCmykColorSpace();
			CosArray.Add(alternateColorSpace.CosColorSpace);

			PdfPostScriptFunction pdfPostScriptFunction = new PdfPostScriptFunction();

			pdfPostScriptFunction.Domain = new Double[] { 0, 1 };
			// Eight range values give four output components, each in 0..1, matching the four
			// components of the CMYK alternate space.
			pdfPostScriptFunction.Range = new Double[] { 0, 1, 0, 1, 0, 1, 0, 1 };
			(pdfPostScriptFunction as PdfPostScriptFunction).PostScript = Mivoza.Pdf.Pcl.PdfWinAnsiEncoding.Instance.Encode("{dup dup dup}"); //Конвертация в CMYK

			CosArray.Add(pdfPostScriptFunction.CosDictionary);

			tintTransform = pdfPostScriptFunction;
			type = PdfColorSpaceType.Separation;
			strokeOperator = "SCN";
			fillOperator = "scn";
			cache = new Dictionary<double, byte[]>();
		}

		internal PdfCosArray CosArray
		{
			get
			{
				return CosColorSpace as PdfCosArray;
			}
		}

		/// <summary>
		/// Gets or sets a PDF function describing the transformation.
		/// </summary>
		public PdfFunction TintTransform
		{
			get { return tintTransform; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("TintTransform", "TintTransform cannot be null");
				}
				tintTransform = value;
				CosArray[3] = tintTransform.CosDictionary;
				// Cached RGB values were computed with the old function, so they must be dropped.
				cache.Clear();
			}
		}

		/// <summary>
		/// Gets or sets a name of the colorant associated with the colorants of the colors defined by a color space.
		/// </summary>
		public string Colorant
		{
			get 
			{
				// Substring(1) removes the leading slash of the stored name before it is returned.
				string colorant = CosArray.GetElementAsString(1).Substring(1);
				return PdfByteUtility.UnescapeName(colorant);
			}
			set 
			{
				if (value == null || value.Length == 0)
				{
					throw new ArgumentNullException("Colorant", "Colorant cannot be null or empty.");
				}
				// The slash is added back so element 1 is stored as a name object.
				CosArray[1] = new PdfCosName("/" + PdfByteUtility.EscapeName(value));
			}
		}

		/// <summary>
		/// Gets or sets an alternate color space in which color values shall be represented. 
		/// </summary>
		/// <exception cref="System.ArgumentNullException">When AlternateColorSpace set to null.</exception>
		public PdfColorSpace AlternateColorSpace
		{
			get { return alternateColorSpace; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null");
				}

				alternateColorSpace = value;
				CosArray[2] = alternateColorSpace.CosColorSpace;
				// Cached RGB values depend on the alternate space, so they are dropped whenever it
				// changes.
				cache.Clear();
			}
		}

		public override int ColorComponentCount
		{
			get { return 1; }
		}

		internal override PdfColorSpaceType BaseType
		{
			// Reports the type of the alternate space, because Separation colors are rendered
			// through it.
			get { return alternateColorSpace.BaseType; }
		}

		/// <summary>
		/// This method is not intended to be used directly from your code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// The cache is keyed only by the tint, which is read from color[colorOffset].
			double tint = color[colorOffset];
			if (cache.ContainsKey(tint))
			{
				byte[] rgbvalues = cache[tint];
				rgb[rgbOffset] = rgbvalues[0];
				rgb[rgbOffset + 1] = rgbvalues[1];
				rgb[rgbOffset + 2] = rgbvalues[2];
				return;
			}

			byte[] values = new byte[3];
			double[] pvalues = tintTransform.Calculate(new double[] { tint });
			// The alternate space writes the RGB result directly into the caller's buffer. The
			// result is then copied into a separate array so later changes to that buffer do not
			// alter the cache.
			alternateColorSpace.ConvertToRgb(pvalues, 0, rgb, rgbOffset);

			values[0] = rgb[rgbOffset];
			values[1] = rgb[rgbOffset + 1];
			values[2] = rgb[rgbOffset + 2];

			cache[tint] = values;
		}

		internal override void NormalizeComponents(double[] syncObjectAvailable, int outputLength, double[] namesEnabled, int parentFilter)
		{
			// The tint is mapped through the function first, and the resulting alternate
			// components are written from index 0 of the function output.
			double[] pdaColors = tintTransform.Calculate(syncObjectAvailable);
			alternateColorSpace.NormalizeComponents(pdaColors, 0, namesEnabled, parentFilter);
		}

		internal override PdfColor CreateColor(double[] syncObjectAvailable)
		{
			PdfSeparationColor pdfColor = new PdfSeparationColor(this);
			// A Separation color has one component, so only the first element is read.
			pdfColor.Tint = syncObjectAvailable[0];
			return pdfColor;
		}
    }
}
