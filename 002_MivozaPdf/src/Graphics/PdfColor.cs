using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents base class for all color objects in the Adobe PDF file format.
    /// </summary>
    public abstract partial class PdfColor
    {
        /// <summary>
        /// This is never null; the constructor rejects null.
        /// </summary>
        private PdfColorSpace _colorSpace;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfColor" /> class.
        /// </summary>
        /// <param name="colorSpace">The color space.</param>
        /// <exception cref="System.ArgumentNullException">colorSpace;colorSpace cannot be null.</exception>
        public PdfColor(PdfColorSpace colorSpace)
        {
            if (colorSpace == null)
            {
                throw new ArgumentNullException("colorSpace", "colorSpace cannot be null.");
            }

            _colorSpace = colorSpace;
        }

        public PdfColorSpace ColorSpace
        {
            get { return _colorSpace; }
        }

        /// <summary>
        /// The array size comes from the colour space, and each subclass's Fill writes its
        /// components into it.
        /// </summary>
        internal double[] Components
        {
            get
            {
                var components = new double[_colorSpace.ColorComponentCount];
                GetComponents(components, 0);

                return components;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Creates a new colour with the same components in the same colour space.
        /// </summary>
        public abstract PdfColor Copy();

        /// <summary>
        /// Writes the colour's components, each 0..1 where the space is so scaled, into result
        /// from resultOffset, and returns how many were written.
        /// </summary>
        internal abstract int GetComponents(double[] result, int resultOffset);

        /// <summary>
        /// Tells whether components, such as the graphics state's current colour, hold the same
        /// values as this colour.
        /// </summary>
        internal bool HasComponents(double[] components)
        {
            double[] own = Components;
            if (components == null || components.Length != own.Length)
            {
                return false;
            }

            for (int i = 0; i < own.Length; i++)
            {
                if (own[i] != components[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This always returns false and leaves the colour unchanged.
        /// </summary>
        internal bool SetColor(double[] components)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Converts this color to rgb color.
        /// </summary>
        /// <returns>rgb color.</returns>
        public virtual PdfRgbColor ToRgbColor()
        {
            // Conversion goes through the colour space, so the result depends on that space's
            // ConvertToRgb.
            return _colorSpace.GetColorAsRgb(Components);
        }
    }
}
