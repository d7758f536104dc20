namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Describes a color with indexed colorspace.
    /// </summary>
    public class PdfIndexedColor : PdfColor
    {
        /// <summary>
        /// Creates new instance of PdfIndexedColor.
        /// </summary>
        /// <param name="colorSpace"><see cref="PdfIndexedColorSpace"/> of the color.</param>
        public PdfIndexedColor(PdfIndexedColorSpace colorSpace) : base(colorSpace)
        {
            if (colorSpace == null)
            {
                throw new System.ArgumentNullException("colorSpace", "colorSpace cannot be null");
            }
        }

        /// <summary>
        /// Gets or sets the color index.
        /// </summary>
        public int ColorIndex
        {
            get
            {
                return this.color;
            }
            set
            {
                var colorSpace = this.ColorSpace as PdfIndexedColorSpace;
                // The new value is range-checked against ColorCount.
                if (value < 0 || value >= colorSpace.ColorCount)
                {
                    throw new System.ArgumentOutOfRangeException("ColorIndex", "ColorIndex cannot be less than 0 or greater than number of colors defined in the colorspace.");
                }
                this.color = value;
            }
        }

        public override bool Equals(object obj)
        {
            var color = obj as PdfIndexedColor;
            if (color == null)
            {
                return false;
            }
            // Two colours are equal only when they share a colour space and an index.
            if (!color.ColorSpace.Equals(this.ColorSpace))
            {
                return false;
            }

            return color.ColorIndex == this.color;
        }

        public override int GetHashCode()
        {
            return this.color.GetHashCode();
        }

        public override PdfColor Copy()
        {
            var color = new PdfIndexedColor(this.ColorSpace as PdfIndexedColorSpace);
            // Goes through the setter, which checks the index against the colorspace.
            color.ColorIndex = this.ColorIndex;
            return color;
        }

        internal override int GetComponents(double[] output, int offset)
        {
            // The index is written as the single component. Lookup happens in the colour space.
            output[offset] = color;
            return 1;
        }

        private int color;
    }
}
