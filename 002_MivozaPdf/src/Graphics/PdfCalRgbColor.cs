using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color in the PdfCalRgb color space.
    /// </summary>
    public class PdfCalRgbColor : PdfColor
    {
        /// <summary>
        /// Components are stored in the 0..1 range enforced by the setters.
        /// </summary>
        private double red;
        private double green;
        private double blue;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCalRgbColor"/> class with the specified PdfCalRgb color space.
        /// </summary>
        /// <param name="colorSpace">PdfCalRgb color space.</param>
        public PdfCalRgbColor(PdfCalRgbColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        /// <summary>
        /// Gets or sets the A color coordinate.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="value"/> is less than 0 or greater than 1.</exception>
        public double Red
        {
            get { return this.red; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Red", "Red cannot be less than 0 or greater than 1");
                }

                this.red = value;
            }
        }

        /// <summary>
        /// Gets or sets the B color coordinate.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="value"/> is less than 0 or greater than 1.</exception>
        public double Green
        {
            get { return this.green; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Green", "Green cannot be less than 0 or greater than 1");
                }

                this.green = value;
            }
        }

        /// <summary>
        /// Gets or sets the C color coordinate.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="value"/> is less than 0 or greater than 1.</exception>
        public double Blue
        {
            get { return this.blue; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Blue", "Blue cannot be less than 0 or greater than 1");
                }

                this.blue = value;
            }
        }

        /// <summary> Determines whether the specified Object is equal to the current Object.</summary>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PdfCalRgbColor other = obj as PdfCalRgbColor;
            if (other == null)
            {
                return false;
            }

            if (!this.ColorSpace.Equals(other.ColorSpace))
            {
                return false;
            }

            // Exact double comparison; colors that differ by rounding are not equal.
            return other.Red == this.Red && other.Green == this.Green && other.Blue == this.Blue;
        }

        /// <summary>Serves as a hash function for a particular type. GetHashCode is suitable for use in hashing
        /// algorithms and data structures such as a hash table.</summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // Weights 100, 10 and 1 mix the components into one double before hashing; equal
            // colors always give equal hashes, though different colors may collide.
            return ((this.red * 100) + (this.green * 10) + this.blue).GetHashCode();
        }

        public override PdfColor Copy()
        {
            // The copy shares the same color space instance rather than cloning it.
            PdfCalRgbColor result = new PdfCalRgbColor(this.ColorSpace as PdfCalRgbColorSpace);

            result.Red = this.Red;
            result.Green = this.Green;
            result.Blue = this.Blue;

            return result;
        }

        /// <summary>
        /// Writes three components at valuesOffset and returns the count, so the caller can advance
        /// its offset.
        /// </summary>
        internal override int GetComponents(double[] values, int valuesOffset)
        {
            values[valuesOffset] = this.red;
            values[valuesOffset + 1] = this.green;
            values[valuesOffset + 2] = this.blue;

            return 3;
        }
    }
}
