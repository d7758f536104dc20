using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the PdfCalRgb color space.
    /// </summary>
    public class PdfCalRgbColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Scratch space reused by each conversion; because it is shared, conversions on one
        /// instance must not run concurrently.
        /// </summary>
        private double[] buffer;

        internal PdfCalRgbColorSpace(PdfCosArray array)
            : base(array)
        {
            this.type = PdfColorSpaceType.CalRgb;
            // Only the first three slots of the 32-element buffer are used by the code here.
            this.buffer = new double[32];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCalRgbColorSpace"/> class.
        /// </summary>
        public PdfCalRgbColorSpace()
            : base(new PdfCosArray())
        {
            this.CosArray.Add(PdfNames.CalRGB);
            this.CosArray.Add(new PdfCosDictionary());

            // Writes the required white point; Gamma and Matrix stay absent and take their
            // defaults at conversion time.
            this.WhitePoint = new double[] { 0.9505, 1.0, 1.0890 };

            this.type = PdfColorSpaceType.CalRgb;
            this.buffer = new double[32];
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
        /// <para>Gets or sets an array of three numbers [GA, GB, GC] giving the
        /// gamma for each component of the color space. Default value: [1.0 1.0 1.0].
        /// </para>
        /// <para>
        /// If all three values of Gamma are 1.0, the color values in CalRGB are related to CIE 1931 XYZ
        /// by a pair of linear matrix transformations, as specified below. If one or more  gamma values is not 1.0,
        /// the color space is non-linear: Each A, B, or C component must first be
        /// modified based on its gamma value, as follows:
        /// </para>
        /// <para>
        ///  A′ = A^GA , B′ = B^GB , C′ = C^GC
        /// </para>
        /// Then form the intermediate (L, M, S) quantities:
        /// <para>
        ///  L = A′Ma + L^M + C′Mc
        /// M = A′Na + B′Nb + C′Nc
        /// S = A′Oa + B′Ob + C′Oc
        /// </para>
        ///
        /// </summary>
        /// <remarks>This entry is optional. Default value: [1.0 1.0 1.0].</remarks>
        public double[] Gamma
        {
            get
            {
                double[] result = null;
                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;
                PdfCosArray array = dic[PdfNames.Gamma] as PdfCosArray;
                if (array != null)
                {
                    result = array.ToDoubleArray();
                }
                return result;
            }
            set
            {
                // Null removes the entry so the default of [1 1 1] applies.
                if (value != null && value.Length != 3)
                    throw new ArgumentOutOfRangeException("Gamma", "Gamma array must have 3 elements.");

                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;

                if (value != null)
                {
                    PdfCosArray array = new PdfCosArray(value);
                    dic[PdfNames.Gamma] = array;
                }
                else
                {
                    dic[PdfNames.Gamma] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets an array of nine numbers [XA, YA, ZA, XB, YB, ZB, XC, YC, ZC ] specifying the linear interpretation of the A, B, and C components,
        /// as described below.
        /// </summary>
        /// <remarks>This entry is optional. Default value: [1 0 0 0 1 0 0 0 1].</remarks>
        /// <remarks>
        /// The linear interpretation includes any relevant chromatic adaptation to the white point
        /// of the color space. XA, YA, ZA form the CIE XYZ chromaticities of the A component, and similarly for
        /// the B and C components
        /// </remarks>
        public double[] Matrix
        {
            get
            {
                double[] result = null;
                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;
                PdfCosArray array = dic[PdfNames.Matrix] as PdfCosArray;
                if (array != null)
                {
                    result = array.ToDoubleArray();
                }
                return result;
            }
            set
            {
                // Nine numbers in column order: XA YA ZA for A, then B, then C.
                if (value != null && value.Length != 9)
                    throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 9 elements.");

                PdfCosDictionary dic = this.CosArray[1] as PdfCosDictionary;
                if (value != null)
                {
                    PdfCosArray array = new PdfCosArray(value);
                    dic[PdfNames.Matrix] = array;
                }
                else
                {
                    dic[PdfNames.Matrix] = null;
                }
            }
        }

        /// <summary>
        /// Gets the number of color components.
        /// </summary>
        public override int ColorComponentCount
        {
            get { return 3; }
        }

        internal override PdfColorSpaceType BaseType
        {
            get { return PdfColorSpaceType.Rgb; }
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
            // A missing Gamma entry means [1.0 1.0 1.0], which leaves components unchanged.
            double[] gamma = this.Gamma; //computed
            if (gamma == null) //default
            {
                gamma = new double[] { 1.0, 1.0, 1.0 };
            }

            //convert to 0-255 range
            Array.Copy(color, colorOffset, this.buffer, 0, 3);

            int i;
            for (i = 0; i < 3; i++)
            {
                // Each component is quantized to 0..255 before the gamma power; for example 0.5
                // becomes 128, and with gamma 2.2 becomes 56, then 56/255 is about 0.22.
                this.buffer[i] = (int)(255 * this.buffer[i] + 0.5);
                this.buffer[i] = (int)(255 * Math.Pow(this.buffer[i] / 255, gamma[i]) + 0.5);
                this.buffer[i] = this.buffer[i] / 255;
            }

            double[] matrix = this.Matrix;
            if (matrix == null) //default
            {
                matrix = new double[] { 1.000, 0.000, 0.000, 0.000, 1.000, 0.000, 0.000, 0.000, 1.000 };
            }

            // Matrix is read column-wise: element 0, 3 and 6 are the X weights for A, B and C.
            double x = matrix[0] * this.buffer[0] + matrix[3] * this.buffer[1] + matrix[6] * this.buffer[2];
            double y = matrix[1] * this.buffer[0] + matrix[4] * this.buffer[1] + matrix[7] * this.buffer[2];
            double z = matrix[2] * this.buffer[0] + matrix[5] * this.buffer[1] + matrix[8] * this.buffer[2];

            double[] rgbCalor = new double[3];
            rgbCalor[0] = x * +3.2404790 - y * 1.5371500 - z * 0.4985350;
            // The green row adds 0.0415560*z, unlike the gray space which subtracts its Z term;
            // changing the sign changes the output green.
            rgbCalor[1] = -x * 0.9692560 + y * 1.8759920 + z * 0.0415560;
            rgbCalor[2] = x * 0.0556480 - y * 0.2040430 + z * 1.0573110;

            for (i = 0; i < 3; i++)
            {
                rgbCalor[i] = rgbCalor[i] <= 0.0031308 ?
                    12.92 * rgbCalor[i] :
                    1.055 * Math.Pow(rgbCalor[i], 1 / 2.4) - 0.055;
                rgbCalor[i] = rgbCalor[i] > 1 ? 1 : rgbCalor[i] < 0 ? 0 : rgbCalor[i];
            }

            rgb[rgbOffset] = (byte)((255 * rgbCalor[0]) + 0.5);
            rgb[rgbOffset + 1] = (byte)((255 * rgbCalor[1]) + 0.5);
            rgb[rgbOffset + 2] = (byte)((255 * rgbCalor[2]) + 0.5);
        }

        /// <summary>
        /// Same as ConvertToRgb but leaves clamped 0..1 doubles in output instead of bytes; output
        /// needs room for three values from outputOffset.
        /// </summary>
        internal override void NormalizeComponents(double[] values, int valuesOffset, double[] output, int outputOffset)
        {
            double[] gamma = this.Gamma; //computed
            if (gamma == null) //default
            {
                gamma = new double[] { 1.0, 1.0, 1.0 };
            }

            //convert to 0-255 range
            Array.Copy(values, valuesOffset, this.buffer, 0, 3);

            int i;
            for (i = 0; i < 3; i++)
            {
                this.buffer[i] = (int)(255 * this.buffer[i] + 0.5);
                this.buffer[i] = (int)(255 * Math.Pow(this.buffer[i] / 255, gamma[i]) + 0.5);
                this.buffer[i] = this.buffer[i] / 255;
            }

            double[] matrix = this.Matrix;
            if (matrix == null) //default
            {
                matrix = new double[] { 1.000, 0.000, 0.000, 0.000, 1.000, 0.000, 0.000, 0.000, 1.000 };
            }

            double x = matrix[0] * this.buffer[0] + matrix[3] * this.buffer[1] + matrix[6] * this.buffer[2];
            double y = matrix[1] * this.buffer[0] + matrix[4] * this.buffer[1] + matrix[7] * this.buffer[2];
            double z = matrix[2] * this.buffer[0] + matrix[5] * this.buffer[1] + matrix[8] * this.buffer[2];

            output[outputOffset] = x * +3.2404790 - y * 1.5371500 - z * 0.4985350;
            output[outputOffset + 1] = -x * 0.9692560 + y * 1.8759920 + z * 0.0415560;
            output[outputOffset + 2] = x * 0.0556480 - y * 0.2040430 + z * 1.0573110;

            for (i = 0; i < 3; i++)
            {
                output[outputOffset + i] = output[outputOffset + i] <= 0.0031308 ?
                    12.92 * output[outputOffset + i] :
                    1.055 * Math.Pow(output[outputOffset + i], 1 / 2.4) - 0.055;
                output[outputOffset + i] = output[outputOffset + i] > 1 ? 1 : output[outputOffset + i] < 0 ? 0 : output[outputOffset + i];
            }
        }

        /// <summary>
        /// The setters throw if any of the first three values lie outside 0..1.
        /// </summary>
        internal override PdfColor CreateColor(double[] values)
        {
            PdfCalRgbColor result = new PdfCalRgbColor(this);

            result.Red = values[0];
            result.Green = values[1];
            result.Blue = values[2];

            return result;
        }
    }
}
