using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF pattern color space. Its COS form is the array [/Pattern base]; the base
    /// slot (index 1) names the space that paints an uncolored pattern.
    /// </summary>
    public class PdfPatternColorSpace : PdfColorSpace
    {
        private PdfPattern pattern;

        /// <summary>
        /// Initializes a new instance of the PdfPatternColorSpace class.
        /// </summary>
        /// <param name="pattern">The pattern painted by colors in this space; null when it is not known yet.</param>
        public PdfPatternColorSpace(PdfPattern pattern)
            : base(new PdfCosArray())
        {
            this.pattern = pattern;
            type = PdfColorSpaceType.Pattern;
            CosArray.Add(PdfNames.Pattern);
            CosArray.Add(PdfNames.DeviceRGB);
        }

        /// <summary>
        /// Gets the pattern painted by colors in this space.
        /// </summary>
        public PdfPattern Pattern
        {
            get { return pattern; }
        }

        internal PdfCosArray CosArray
        {
            get { return CosColorSpace as PdfCosArray; }
        }

        public override int ColorComponentCount
        {
            // A pattern color has no numeric components of its own; the pattern name is written
            // instead.
            get { return 0; }
        }

        internal override PdfColorSpaceType BaseType
        {
            get { return PdfColorSpaceType.Pattern; }
        }

        internal override PdfColor CreateColor(double[] components)
        {
            return new PdfPatternColor(this);
        }
    }
}
