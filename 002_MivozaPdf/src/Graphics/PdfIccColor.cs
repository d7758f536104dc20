/*
 * Holds a colour in an ICC-based colour space as an array of components whose length must match
 * the space's /N count. Equality requires an equal colour space and an element-by-element match of
 * the components. The hash folds the components into one weighted sum. GetComponents writes the
 * components into a caller's buffer, and Copy gives the copy its own array.
 */
using Mivoza.Pdf.Core;
using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Describes a color with ICC colorspace.
    /// </summary>
    public class PdfIccColor : PdfColor
    {
        /// <summary>
        /// Creates new instance of PdfIccColor
        /// </summary>
        /// <param name="colorSpace"><see cref="PdfIccColorSpace"/> of the color.</param>
        public PdfIccColor(PdfIccColorSpace colorSpace) : base(colorSpace)
        {
            if (colorSpace == null)
            {
                throw new ArgumentNullException("colorSpace", "colorSpace cannot be null");
            }
        }

        /// <summary>
        /// Gets or Sets the color components.
        /// </summary>
        public double[] ColorComponents
        {
            get
            {
                return this.color;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorComponents", "ColorComponents cannot be null.");
                }

                var colorSpace = this.ColorSpace as PdfIccColorSpace;

                // The length is checked against /N as read from the profile at set time. The array
                // itself is stored by reference, so later edits to it show through this colour.
                if (value.Length != colorSpace.ColorComponents)
                {
                    throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents length must be equal to number of color components defined on the ICC colorspace.");
                }

                this.color = value;
            }
        }

        public override bool Equals(object obj)
        {
            var color = obj as PdfIccColor;
            if (color == null)
            {
                return false;
            }
            // Colours in unequal spaces never compare equal, even when their components match.
            if (!this.ColorSpace.Equals(color.ColorSpace))
            {
                return false;
            }
            // The lengths are compared first so the loop below can index both arrays.
            if (this.color.Length != color.ColorComponents.Length)
            {
                return false;
            }

            bool result = true;

            for (int i = 0; i < this.color.Length; i++)
            {
                if (this.color[i] != color.ColorComponents[i])
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        public override int GetHashCode()
        {
            // Each component is weighted by a power of ten for its position. For example,
            // components 0.2, 0.5 and 1 give 0.2 + 5 + 100 = 105.2 before hashing.
            int offset = 1;
            double num = 0;

            for (int i = 0; i < this.color.Length; i++)
            {
                num += this.color[i] * offset;
                offset *= 10;
            }

            return num.GetHashCode();
        }

        internal override int GetComponents(double[] output, int offset)
        {
            int length = this.color.Length;
            // Returns the count written, so callers can advance their buffer position by it.
            Array.Copy(this.color, 0, output, offset, length);
            return length;
        }

        public override PdfColor Copy()
        {
            var color = new PdfIccColor(this.ColorSpace as PdfIccColorSpace);
            // The setter checks the new array's length against the space. The copy loop then fills
            // that same stored array, so the two colours don't share components.
            color.ColorComponents = new double[this.color.Length];
            Array.Copy(this.color, color.ColorComponents, this.color.Length);
            return color;
        }

        double[] color;
    }
}
