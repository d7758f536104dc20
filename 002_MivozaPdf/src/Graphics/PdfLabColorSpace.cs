using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents an CIE based L*a*b* color space.
	/// </summary>
	public class PdfLabColorSpace : PdfColorSpace
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfLabColorSpace" /> class.
		/// </summary>
		internal PdfLabColorSpace(PdfCosArray array)
			: base(array)
		{
			type = PdfColorSpaceType.Lab;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfLabColorSpace" /> class.
		/// </summary>
		public PdfLabColorSpace()
			: base(new PdfCosArray())
		{
			ColorSpaceArray.Add(PdfNames.Lab);
			ColorSpaceArray.Add(new PdfCosDictionary());

			// WhitePoint is required, so a default is written at once. That keeps the getter from
			// returning null on a newly built space.
			WhitePoint = new double[] { 0.9505, 1.0, 1.0890 };

			type = PdfColorSpaceType.Lab;
		}
		#endregion

		#region Properties

		internal PdfCosArray ColorSpaceArray
		{
			get {return CosColorSpace as PdfCosArray;}
		}

		/// <summary>
		/// Gets or sets an array of three numbers [Xw Yw Zw].
		/// </summary>
		/// <value>
		/// Required white point.
		/// </value>
		public double[] WhitePoint
		{
			get
			{
				double[] value = null;

				// Index 1 is always the attribute dictionary that the public constructor adds
				// after the Lab name. An array passed to the internal constructor is assumed to
				// have the same layout.
				PdfCosDictionary dictionary = ColorSpaceArray[1] as PdfCosDictionary;
				PdfCosArray array = dictionary[PdfNames.WhitePoint] as PdfCosArray;
				if (array != null)
				{
					value = array.ToDoubleArray();
				}

				return value;
			}
			set
			{
				// Null is rejected because the entry is required. The optional BlackPoint and
				// Range accept null instead and remove their entries.
				if (value == null || value.Length != 3)
				{
					throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
				}

				PdfCosDictionary dictionary = ColorSpaceArray[1] as PdfCosDictionary;
				dictionary[PdfNames.WhitePoint] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Gets or sets an array of three numbers [Xb Yb Zb].
		/// </summary>
		/// <value>
		/// Optional black point.
		/// </value>
		public double[] BlackPoint
		{
			get
			{
				double[] value = null;

				PdfCosDictionary dictionary = ColorSpaceArray[1] as PdfCosDictionary;
				PdfCosArray array = dictionary[PdfNames.BlackPoint] as PdfCosArray;
				if (array != null)
				{
					value = array.ToDoubleArray();
				}

				return value;
			}
			set
			{
				if ((value != null) &&  (value.Length != 3))
				{
					throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
				}

				PdfCosDictionary dictionary = ColorSpaceArray[1] as PdfCosDictionary;
				if (value != null)
				{
					dictionary[PdfNames.BlackPoint] = new PdfCosArray(value);
				}
				else
				{
					// Setting null writes null for the key rather than an empty array, so the
					// optional entry is left out.
					dictionary[PdfNames.BlackPoint] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets an array of four numbers [min max] specifying the range of legal values for each component.
		/// </summary>
		/// <value>
		/// Optional additional attributes of the color space.
		/// </value>
		public double[] Range
		{
			get
			{
				double[] value = null;

				PdfCosDictionary dictionary = ColorSpaceArray[1] as PdfCosDictionary;
				PdfCosArray array = dictionary[PdfNames.Range] as PdfCosArray;
				if (array != null)
				{
					value = array.ToDoubleArray();
				}

				return value;
			}
			set
			{
				// Four numbers are a [min max] pair for each of the a and b components. L has no
				// entry here.
				if ((value != null) && (value.Length != 4))
				{
					throw new ArgumentOutOfRangeException("Range", "Range array must have 4 elements.");
				}

				PdfCosDictionary dictionary = ColorSpaceArray[1] as PdfCosDictionary;
				if (value != null)
				{
					dictionary[PdfNames.Range] = new PdfCosArray(value);
				}
				else
				{
					dictionary[PdfNames.Range] = null;
				}
			}
		}

		/// <summary>
		/// Gets number of color components.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return 3; }
		}

		/// <summary>
		/// Lab values are converted into the RGB space, which matches the three-component output of
		/// ConvertToRgb.
		/// </summary>
		internal override PdfColorSpaceType BaseType
		{
			get { return PdfColorSpaceType.Rgb; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Converts color to RGB representation.
		/// </summary>
		/// <param name="color">The color to convert.</param>
		/// <param name="colorOffset">The starting position of color.</param>
		/// <param name="rgb">The rgb representation.</param>
		/// <param name="rgbOffset">The starting position of RGB.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// Only three values from colorOffset are read. The Range entry is not applied here, so
			// values outside it are converted as given.
			double L = color[colorOffset + 0];
			double A = color[colorOffset + 1];
			double B = color[colorOffset + 2];

			// Lab is turned back into XYZ scaled by the white point. For example, L=100, A=0, B=0
			// gives var_Y = var_X = var_Z = 1, and all three cubes are 1.
			double var_Y = (L + 16) / 116;
			double var_X = var_Y + A / 500;
			double var_Z = var_Y - B / 200;

			double var_X3 = var_X * var_X * var_X;
			double var_Y3 = var_Y * var_Y * var_Y;
			double var_Z3 = var_Z * var_Z * var_Z;

			// Below 0.20689655 (6/29) the cube is replaced by a straight line that meets it at
			// that point, so small and negative values still map smoothly instead of being cubed.
			double var_X6 = (var_X >= 0.20689655172413793) ? var_X3 : 0.12841854934601665 * (var_X - (16.0 / 116));
			double var_Y6 = (var_Y >= 0.20689655172413793) ? var_Y3 : 0.12841854934601665 * (var_Y - (16.0 / 116));
			double var_Z6 = (var_Z >= 0.20689655172413793) ? var_Z3 : 0.12841854934601665 * (var_Z - (16.0 / 116));


			///////////////////////////////////////////////////////////////////////
			// Converting XYZ to modified RGB color space.
			///////////////////////////////////////////////////////////////////////
			double tmpR = (3.240449 * var_X6 + -1.537136 * var_Y6 + -0.498531 * var_Z6) * 0.830026;
			double tmpG = (-0.969265 * var_X6 + 1.876011 * var_Y6 + 0.04155600070953369 * var_Z6) * 1.05452;
			double tmpB = (0.055643 * var_X6 + -0.204026 * var_Y6 + 1.057229 * var_Z6) * 1.10030;
			///////////////////////////////////////////////////////////////////////
			rgb[rgbOffset + 0] = (byte)(Math.Sqrt((tmpR < 0) ? 0 : ((tmpR > 1) ? 1 : tmpR)) * 255 + 0.5);
			rgb[rgbOffset + 1] = (byte)(Math.Sqrt((tmpG < 0) ? 0 : ((tmpG > 1) ? 1 : tmpG)) * 255 + 0.5);
			rgb[rgbOffset + 2] = (byte)(Math.Sqrt((tmpB < 0) ? 0 : ((tmpB > 1) ? 1 : tmpB)) * 255 + 0.5);
		}

		internal override void NormalizeComponents(double[] color, int colorOffset, double[] rgb, int rgbOffset)
		{
			double L = color[colorOffset + 0];
			double A = color[colorOffset + 1];
			double B = color[colorOffset + 2];
			double var_Y = (L + 16) / 116;
			double var_X = var_Y + A / 500;
			double var_Z = var_Y - B / 200;
			double var_X3 = var_X * var_X * var_X;
			double var_Y3 = var_Y * var_Y * var_Y;
			double var_Z3 = var_Z * var_Z * var_Z;
			double var_X6 = (var_X >= 0.20689655172413793) ? var_X3 : 0.12841854934601665 * (var_X - (16.0 / 116));
			double var_Y6 = (var_Y >= 0.20689655172413793) ? var_Y3 : 0.12841854934601665 * (var_Y - (16.0 / 116));
			double var_Z6 = (var_Z >= 0.20689655172413793) ? var_Z3 : 0.12841854934601665 * (var_Z - (16.0 / 116));
			double tmpR = (3.240449 * var_X6 + -1.537136 * var_Y6 + -0.498531 * var_Z6) * 0.830026;
			double tmpG = (-0.969265 * var_X6 + 1.876011 * var_Y6 + 0.04155600070953369 * var_Z6) * 1.05452;
			double tmpB = (0.055643 * var_X6 + -0.204026 * var_Y6 + 1.057229 * var_Z6) * 1.10030;
			// This repeats the byte overload step for step but keeps doubles in [0,1]. A change to
			// the formula must be made in both places, or the two outputs will drift apart.
			rgb[rgbOffset + 0] = Math.Sqrt((tmpR < 0) ? 0 : ((tmpR > 1) ? 1 : tmpR));
			rgb[rgbOffset + 1] = Math.Sqrt((tmpG < 0) ? 0 : ((tmpG > 1) ? 1 : tmpG));
			rgb[rgbOffset + 2] = Math.Sqrt((tmpB < 0) ? 0 : ((tmpB > 1) ? 1 : tmpB));
		}

		internal override PdfColor CreateColor(double[] components)
		{
			// The caller must pass at least three components, in L, A, B order. Extra values are
			// ignored.
			PdfLabColor color = new PdfLabColor(this);

			color.L = components[0];
			color.A = components[1];
			color.B = components[2];

			return color;
		}
		#endregion
	}
}
