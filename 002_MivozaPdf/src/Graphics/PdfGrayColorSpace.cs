/*
 * Represents the single-component device gray colour space. One tint maps to RGB by repeating it
 * across all three channels, and normalizing copies the tint through unchanged. It builds
 * PdfGrayColor values from component arrays. Any two PdfGrayColorSpace instances compare equal,
 * since the space has no parameters.
 */
using Mivoza.Pdf.Core;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Describes a gray colorspace.
    /// </summary>
    public class PdfGrayColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Creates new instance of PdfGrayColorSpace.
        /// </summary>
        public PdfGrayColorSpace() : base(PdfNames.DeviceGray)
        {
            this.type = PdfColorSpaceType.Gray;
        }

        public override bool Equals(object obj)
        {
            return (obj as PdfGrayColorSpace) != null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override string ResourceName
        {
            get
            {
                return @"/DeviceGray";
            }
        }

        /// <summary>
        /// Gets the number of color components.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                return 1;
            }
        }

        internal override PdfColorSpaceType BaseType
        {
            get
            {
                return PdfColorSpaceType.Gray;
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // The tint is scaled to 0..255 and rounded by adding 0.5 before the truncating cast.
            // For example, 0.5 gives 127.5 + 0.5 = 128, and 0.2 gives 51 + 0.5 = 51.5, which
            // becomes 51.
            rgb[rgbOffset] = rgb[rgbOffset + 1] = rgb[rgbOffset + 2] = (byte)(color[colorOffset] * 255d + 0.5);
        }

        internal override void NormalizeComponents(double[] input, int inputOffset, double[] output, int outputOffset)
        {
            output[outputOffset] = input[inputOffset];
        }

        internal override PdfColor CreateColor(double[] components)
        {
            // A null or empty array falls back to a single zero component, so the result is a gray
            // colour with G = 0.
            if (components == null || components.Length == 0)
            {
                components = new double[1];
            }

            var color = new PdfGrayColor(components[0]);
            return color;
        }
    }
}
