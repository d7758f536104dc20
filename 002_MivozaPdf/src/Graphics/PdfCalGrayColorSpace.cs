using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the PdfCalGray color space.
    /// </summary>
    public class PdfCalGrayColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Wraps an array read from a document; the type is set here because the base constructor
        /// only receives the array.
        /// </summary>
        internal PdfCalGrayColorSpace(PdfCosArray array)
            : base(array)
        {
            this.type = PdfColorSpaceType.CalGray;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCalGrayColorSpace"/> class.
        /// </summary>
        public PdfCalGrayColorSpace()
            : base(new PdfCosArray())
        {
            // Element 0 is the family name and element 1 the parameter dictionary; every property
            // reads CosArray[1], so this order must hold.
            this.CosArray.Add(PdfNames.CalGray);
            this.CosArray.Add(new PdfCosDictionary());

            // The white point must be written before any conversion, since ConvertToRgb indexes it
            // without a null check.
            this.WhitePoint = new double[] { 0.9505, 1.0, 1.0890 };
            this.Gamma = 1.0;

            this.type = PdfColorSpaceType.CalGray;
        }

        internal PdfCosArray CosArray
        {
            get { return this.CosColorSpace as PdfCosArray; }
        }

        /// <summary>
        /// Gets or sets an array of 3 numbers [XW, YW, ZW ] that specifies the CIE 1931 XYZ coordinates of the  white point
        /// </summary>
        /// <remarks>This entry is required.</remarks>
        public double[] WhitePoint
        {
            get
            {
                double[] result = null;
                // Assumes element 1 is a dictionary; a malformed array makes dic null and the
                // indexer throws.
                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;
                PdfCosArray array = dic[PdfNames.WhitePoint] as PdfCosArray;
                if (array != null)
                {
                    result = array.ToDoubleArray();
                }
                return result;
            }
            set
            {
                // Null is rejected because the white point is required; BlackPoint below accepts
                // null to remove the entry.
                if (value == null || value.Length != 3)
                    throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");

                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;
                PdfCosArray array = new PdfCosArray(value);
                dic[PdfNames.WhitePoint] = array;
            }
        }

        /// <summary>
        /// Gets or sets an array of 3 numbers [XB, YB, ZB ] that specifies the CIE 1931 XYZ coordinates of the  black point
        /// </summary>
        /// <remarks>This entry is optional.</remarks>
        public double[] BlackPoint
        {
            get
            {
                double[] result = null;
                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;
                PdfCosArray array = dic[PdfNames.BlackPoint] as PdfCosArray;
                if (array != null)
                {
                    result = array.ToDoubleArray();
                }
                return result;
            }
            set
            {
                if (value != null && value.Length != 3)
                    throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");

                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;
                if (value != null)
                {
                    PdfCosArray array = new PdfCosArray(value);
                    dic[PdfNames.BlackPoint] = array;
                }
                else
                {
                    dic[PdfNames.BlackPoint] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a number G giving the gamma for the A component of the colour space.
        /// </summary>
        /// <remarks>This entry is optional. Default value: 1.0</remarks>
        public double Gamma
        {
            get
            {
                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;
                // Falls back to 1.0 when the dictionary has no Gamma entry.
                return dic.GetNumber("/Gamma", 1.0);
            }
            set
            {
                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;
                dic[PdfNames.Gamma] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets the number of color components.
        /// </summary>
        public override int ColorComponentCount
        {
            get { return 1; }
        }

        internal override PdfColorSpaceType BaseType
        {
            get { return PdfColorSpaceType.Gray; }
        }

        /// <summary>
        /// Converts a color from device color space to RGB color space.
        /// </summary>
        /// <param name="color">Device color components.</param>
        /// <param name="colorOffset">Offset at which first color component value is located.</param>
        /// <param name="rgb">RGB color value representation.</param>
        /// <param name="rgbOffset">Offset at which resulting rgb representation will start.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // BlackPoint is not applied here; the gray value raised to Gamma scales the white point
            // directly into XYZ.
            double[] whitePoint = this.WhitePoint;

            double a = Math.Pow(color[colorOffset], this.Gamma);
            double x = whitePoint[0] * a;
            double y = whitePoint[1] * a;
            double z = whitePoint[2] * a;

            double[] rgbCalor = new double[3];
            // Linear XYZ to linear RGB matrix; with the default white point and gray 1.0, red
            // comes out near 3.241*0.9505 - 1.5374 - 0.4986*1.089, about 0.99.
            rgbCalor[0] = x * +3.24100 - y * 1.53740 - z * 0.49860;
            rgbCalor[1] = -x * 0.96920 + y * 1.87600 - z * 0.04160;
            rgbCalor[2] = x * 0.0556 - y * 0.20400 + z * 1.05700;

            for (int i = 0; i < 3; i++)
            {
                // sRGB transfer curve: linear below 0.0031308, otherwise a 1/2.4 power with
                // offset, then clamped to 0..1.
                rgbCalor[i] = rgbCalor[i] <= 0.0031308 ?
                    12.92 * rgbCalor[i] :
                    1.055 * Math.Pow(rgbCalor[i], 1 / 2.4) - 0.055;
                rgbCalor[i] = rgbCalor[i] > 1 ? 1 : rgbCalor[i] < 0 ? 0 : rgbCalor[i];
            }

            // Adding 0.5 before the byte cast rounds to nearest; the clamp above keeps the result
            // within 0..255.
            rgb[rgbOffset] = (byte)((255 * rgbCalor[0]) + 0.5);
            rgb[rgbOffset + 1] = (byte)((255 * rgbCalor[1]) + 0.5);
            rgb[rgbOffset + 2] = (byte)((255 * rgbCalor[2]) + 0.5);
        }

        /// <summary>
        /// Same path as ConvertToRgb but reduces the clamped RGB to one gray value with weights
        /// 0.21, 0.72 and 0.07, which sum to 1.
        /// </summary>
        internal override void NormalizeComponents(double[] values, int valuesOffset, double[] output, int outputOffset)
        {
            double[] whitePoint = this.WhitePoint;

            double a = Math.Pow(values[valuesOffset], this.Gamma);
            double x = whitePoint[0] * a;
            double y = whitePoint[1] * a;
            double z = whitePoint[2] * a;

            double[] rgbCalor = new double[3];
            rgbCalor[0] = x * +3.24100 - y * 1.53740 - z * 0.49860;
            rgbCalor[1] = -x * 0.96920 + y * 1.87600 - z * 0.04160;
            rgbCalor[2] = x * 0.0556 - y * 0.20400 + z * 1.05700;

            for (int i = 0; i < 3; i++)
            {
                rgbCalor[i] = rgbCalor[i] <= 0.0031308 ?
                    12.92 * rgbCalor[i] :
                    1.055 * Math.Pow(rgbCalor[i], 1 / 2.4) - 0.055;
                rgbCalor[i] = rgbCalor[i] > 1 ? 1 : rgbCalor[i] < 0 ? 0 : rgbCalor[i];
            }

            output[outputOffset] = (0.210 * rgbCalor[0]) + (0.720 * rgbCalor[1]) + (0.070 * rgbCalor[2]);
        }

        internal override PdfColor CreateColor(double[] values)
        {
            PdfCalGrayColor result = new PdfCalGrayColor(this);

            // Only values[0] is read; a caller must pass at least one component.
            result.Gray = values[0];

            return result;
        }
    }
}
