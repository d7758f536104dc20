using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color that paints with a pattern. Only pattern pens and pattern brushes accept it.
    /// </summary>
    public class PdfPatternColor : PdfColor
    {
        /// <summary>
        /// Initializes a new instance of the PdfPatternColor class.
        /// </summary>
        /// <param name="colorSpace">The pattern color space holding the pattern.</param>
        public PdfPatternColor(PdfPatternColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        public override PdfColor Copy()
        {
            // The copy shares the color space, and so the pattern.
            return new PdfPatternColor(ColorSpace as PdfPatternColorSpace);
        }

        internal override int GetComponents(double[] result, int resultOffset)
        {
            return 0;
        }
    }
}
