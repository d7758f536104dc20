using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the PdfCmykColorSpace color space.
    /// </summary>
    public class PdfCmykColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCmykColorSpace"/> class.
        /// </summary>
        public PdfCmykColorSpace()
           : base(PdfNames.DeviceCMYK)
        {
            this.type = PdfColorSpaceType.Cmyk;
        }

        /// <summary> Determines whether the specified Object is equal to the current Object.</summary>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PdfCmykColorSpace other = obj as PdfCmykColorSpace;
            if (other == null)
            {
                return false;
            }

            // Any two CMYK color spaces are equal; there are no parameters to compare.
            return true;
        }

        internal override string ResourceName
        {
            get { return "/DeviceCMYK"; }
        }

        /// <summary>Serves as a hash function for a particular type. GetHashCode is suitable for use in hashing
        /// algorithms and data structures such as a hash table.</summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // Returns base.GetHashCode, so equal instances can hash differently unless the base
            // hashes by value.
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets the number of color components.
        /// </summary>
        public override int ColorComponentCount
        {
            get { return 4; }
        }

        internal override PdfColorSpaceType BaseType
        {
            get { return PdfColorSpaceType.Cmyk; }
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
            double r = 0;
            double g = 0;
            double b = 0;

            // Components are expected in 0..1; r, g and b come back in the same range.
            PdfColorUtility.ConvertCmykToRgb(color, colorOffset, ref r, ref g, ref b);

            // Adding 0.5 before the byte cast rounds to nearest.
            rgb[rgbOffset] = (byte)((r * 255) + 0.5);
            rgb[rgbOffset + 1] = (byte)((g * 255) + 0.5);
            rgb[rgbOffset + 2] = (byte)((b * 255) + 0.5);
        }

        /// <summary>
        /// The values are copied unchanged; no conversion takes place.
        /// </summary>
        internal override void NormalizeComponents(double[] values, int valuesOffset, double[] output, int outputOffset)
        {
            output[outputOffset] = values[valuesOffset];
            output[outputOffset + 1] = values[valuesOffset + 1];
            output[outputOffset + 2] = values[valuesOffset + 2];
            output[outputOffset + 3] = values[valuesOffset + 3];
        }

        internal override PdfColor CreateColor(double[] values)
        {
            // Goes through the constructor, so values outside 0..1 are accepted without a check.
            PdfCmykColor result = new PdfCmykColor(values[0], values[1], values[2], values[3]);

            return result;
        }
    }
}
