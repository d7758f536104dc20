namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Describes a color with gray color space.
    /// </summary>
    public class PdfGrayColor : PdfColor
    {
        /// <summary>
        /// Creates new instance of PdfGrayColor.
        /// </summary>
        public PdfGrayColor() : base(new PdfGrayColorSpace())
        {
            // A new gray colour starts at 0.
            this.color = 0;
        }

        /// <summary>
        /// Creates new instance of PdfGrayColor.
        /// </summary>
        /// <param name="g">Gray component.</param>
        public PdfGrayColor(double g) : this()
        {
            // This constructor assigns the field directly, so a value outside 0..1 is accepted
            // here even though the G setter would reject it.
            this.color = g;
        }

        /// <summary>
        /// Gets or sets the gray component.
        /// </summary>
        public double G
        {
            get
            {
                return this.color;
            }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new System.ArgumentOutOfRangeException("G", "G cannot be less than 0 or greater than 1");
                }
                this.color = value;
            }
        }

        public override bool Equals(object obj)
        {
            var color = obj as PdfGrayColor;
            if (color == null)
            {
                return false;
            }
            // Exact double comparison, so two colours that differ only by rounding are not equal.
            return color.G == this.color;
        }

        public override int GetHashCode()
        {
            return this.color.GetHashCode();
        }

        public override PdfColor Copy()
        {
            var color = new PdfGrayColor(this.color);
            return color;
        }

        internal override int GetComponents(double[] output, int offset)
        {
            output[offset] = color;
            // One component is written and the return value tells the caller how far to advance
            // the offset.
            return 1;
        }

        private double color;
    }
}
