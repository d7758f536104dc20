namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a CalGray color object in the Adobe PDF file format. CalGray color object is device independent color object and must be converted to rgb color using color marching algorithm.
    /// </summary>
    public class PdfCalGrayColor : PdfColor
    {
        private double _gray;

        /// <summary>
        /// Creates a new instance of CalGray color.
        /// </summary>
        /// <param name="colorSpace">CalGray color space.</param>
        public PdfCalGrayColor(PdfCalGrayColorSpace colorSpace) : base(colorSpace)
        {
        }

        /// <summary>
        /// Gets a double value from 0 to 1 that represents gray component of color.
        /// </summary>
        /// <value>A double value from 0 to 1.</value>
        public double Gray
        {
            get { return _gray; }
            set
            {
                // Values outside the closed range [0, 1] throw, so only valid components are
                // stored.
                if (value < 0d || value > 1d)
                {
                    throw new System.ArgumentOutOfRangeException("Gray", "Gray cannot be less than 0 or greater than 1");
                }

                _gray = value;
            }
        }

        /// <summary>
        /// Determines whether this color and specified color are equals.
        /// </summary>
        /// <param name="obj">The color to compare with.</param>
        /// <returns>true if colors are equal; false otherwise.</returns>
        public override bool Equals(object obj)
        {
            var color = obj as PdfCalGrayColor;

            if (color == null)
            {
                return false;
            }
            else
            {
                // Colours from different CalGray spaces are unequal even when their gray values
                // match.
                if (!this.ColorSpace.Equals(color.ColorSpace))
                {
                    return false;
                }

                return color.Gray == this.Gray;
            }
        }

        /// <summary>
        /// The hash uses only the gray value. That is consistent with Equals, since equal colours
        /// have equal gray values.
        /// </summary>
        public override int GetHashCode()
        {
            return _gray.GetHashCode();
        }

        /// <summary>
        /// Creates a copy of PdfColor.
        /// </summary>
        /// <returns></returns>
        public override PdfColor Copy()
        {
            // The colour space is shared with the copy, not duplicated.
            var copy = new PdfCalGrayColor(this.ColorSpace as PdfCalGrayColorSpace);
            copy.Gray = this.Gray;
            return copy;
        }

        /// <summary>
        /// Exactly one component is written at the given offset, and the return value tells the
        /// caller to advance by 1.
        /// </summary>
        internal override int GetComponents(double[] color, int offset)
        {
            color[offset] = _gray;
            return 1;
        }
    }
}
