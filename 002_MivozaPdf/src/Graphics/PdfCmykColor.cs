using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color in Cmyk color space.
    /// </summary>
    public class PdfCmykColor : PdfColor
    {
        /// <summary>
        /// The fields hold 0..1 components; the four-value constructor writes them directly and
        /// skips the range checks in the setters.
        /// </summary>
        private double c;
        private double m;
        private double y;
        private double k;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCmykColor"/> class.
        /// </summary>
        public PdfCmykColor()
            : base(new PdfCmykColorSpace())
        {
            // The default color is black: C, M and Y are 0 and K is 1.
            this.k = 1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCmykColor"/> class with the specified cyan, magenta, yellow and black color values.
        /// </summary>
        /// <param name="c">Cyan color component.</param>
        /// <param name="m">Magenta color component.</param>
        /// <param name="y">Yellow color component.</param>
        /// <param name="k">Black color component.</param>
        public PdfCmykColor(double c, double m, double y, double k)
            : this()
        {
            this.c = c;
            this.m = m;
            this.y = y;
            this.k = k;
        }

        /// <summary>
        /// Gets or sets cyan color component.
        /// </summary>
        public double C
        {
            get { return this.c; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("C", "Value must be between 0 and 1");
                }

                this.c = value;
            }
        }

        /// <summary>
        /// Gets or sets the magenta color component.
        /// </summary>
        public double M
        {
            get { return this.m; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("M", "Value must be between 0 and 1");
                }

                this.m = value;
            }
        }

        /// <summary>
        /// Gets or sets the yellow color component.
        /// </summary>
        public double Y
        {
            get { return this.y; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Y", "Value must be between 0 and 1");
                }

                this.y = value;
            }
        }

        /// <summary>
        /// Gets or sets the black color component.
        /// </summary>
        public double K
        {
            get { return this.k; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("K", "Value must be between 0 and 1");
                }

                this.k = value;
            }
        }

        /// <summary> Determines whether the specified Object is equal to the current Object.</summary>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PdfCmykColor other = obj as PdfCmykColor;
            if (other == null)
            {
                return false;
            }

            // The color space is not compared because every CMYK color space is equal to every
            // other.
            return other.C == this.c && other.M == this.m && other.Y == this.y && other.K == this.k;
        }

        /// <summary>Serves as a hash function for a particular type. GetHashCode is suitable for use in hashing
        /// algorithms and data structures such as a hash table.</summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // Weights 1000, 100, 10 and 1 mix the four components into one double; equal colors
            // always hash alike.
            return ((this.c * 1000) + (this.m * 100) + (this.y * 10) + this.k).GetHashCode();
        }

        public override PdfColor Copy()
        {
            // The copy gets a fresh color space from the chained constructor, which compares equal
            // to the original.
            return new PdfCmykColor(this.c, this.m, this.y, this.k);
        }

        /// <summary>
        /// Writes four components and returns 4 so the caller can advance its offset.
        /// </summary>
        internal override int GetComponents(double[] values, int valuesOffset)
        {
            values[valuesOffset] = this.c;
            values[valuesOffset + 1] = this.m;
            values[valuesOffset + 2] = this.y;
            values[valuesOffset + 3] = this.k;

            return 4;
        }
    }
}
