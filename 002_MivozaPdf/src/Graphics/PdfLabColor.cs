/*
 * Holds a colour in a Lab colour space as three components. L is limited to 0..100. The a and b
 * components are limited by the space's Range when it is set, using Range[0..1] for a and
 * Range[2..3] for b. Equality needs an equal colour space and equal components. GetComponents
 * writes L, a and b in that order and reports three. Copy goes through the setters, so the values
 * are checked again against the copy's space.
 */
namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Describes a color with lab colorspace.
    /// </summary>
    public class PdfLabColor : PdfColor
    {
        /// <summary>
        /// Creates new instance of PdfLabColor.
        /// </summary>
        /// <param name="colorSpace"><see cref="PdfLabColorSpace"/> of the color.</param>
        public PdfLabColor(PdfLabColorSpace colorSpace) : base(colorSpace)
        {
        }

        /// <summary>
        /// Gets or sets the L component.
        /// </summary>
        public double L
        {
            get
            {
                return this.lValue;
            }
            set
            {
                // L has a fixed range that doesn't depend on the space's Range.
                if (value < 0 || value > 100)
                {
                    throw new System.ArgumentOutOfRangeException("L", "L cannot be less than 0 or greater than 100");
                }
                this.lValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the A component.
        /// </summary>
        public double A
        {
            get
            {
                return this.aValue;
            }
            set
            {
                // The range is read from the space on every set. With Range -100, 100, -50, 50, an
                // a of 120 throws, while a b of -50 is accepted because the bounds are inclusive.
                var colorSpace = this.ColorSpace as PdfLabColorSpace;
                if (colorSpace.Range != null)
                {
                    if (value < colorSpace.Range[0] || value > colorSpace.Range[1])
                    {
                        throw new System.ArgumentOutOfRangeException("A", "A cannot be outside the Lab colorspace range.");
                    }
                }
                this.aValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the B component.
        /// </summary>
        public double B
        {
            get
            {
                return this.bValue;
            }
            set
            {
                var colorSpace = this.ColorSpace as PdfLabColorSpace;
                // Without a Range on the space, any b value is accepted.
                if (colorSpace.Range != null)
                {
                    if (value < colorSpace.Range[2] || value > colorSpace.Range[3])
                    {
                        throw new System.ArgumentOutOfRangeException("B", "B cannot be outside the Lab colorspace range.");
                    }
                }
                this.bValue = value;
            }
        }

        public override bool Equals(object obj)
        {
            var color = obj as PdfLabColor;

            if (color == null)
            {
                return false;
            }

            // Colours from unequal spaces aren't equal even when all three components match.
            if (!this.ColorSpace.Equals(color.ColorSpace))
            {
                return false;
            }

            return color.L == this.lValue && color.A == this.aValue && color.B == this.bValue;
        }

        public override int GetHashCode()
        {
            // The components are weighted 100, 10 and 1 before hashing, so L 50, a 2 and b 3 give
            // 5023. Equal colours always produce the same sum.
            double num = this.lValue * 100 + this.aValue * 10 + this.bValue;
            return num.GetHashCode();
        }

        public override PdfColor Copy()
        {
            var color = new PdfLabColor(this.ColorSpace as PdfLabColorSpace);
            // L is set first, and then a and b are checked against the space's Range.
            color.L = this.lValue;
            color.A = this.aValue;
            color.B = this.bValue;
            return color;
        }

        internal override int GetComponents(double[] output, int offset)
        {
            // Slots offset to offset + 2 must exist in the output buffer.
            output[offset] = lValue;
            output[offset + 1] = aValue;
            output[offset + 2] = bValue;
            return 3;
        }

        /// <summary>
        /// The fields start at 0, so a new colour is L 0, a 0 and b 0 until set, and these defaults
        /// are not checked against the Range.
        /// </summary>
        private double lValue;
        private double aValue;
        private double bValue;
    }
}
